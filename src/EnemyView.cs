// Game class missing from the source, written from its callers: the enemy's view, which drives EnemyRenderer.

using System.Collections;

using Elnedor.Unity.Tween;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The enemy's view, on the EnemyController's object. EnemyRenderer on the same object places the
/// enemy's prefab and keeps its wound state; this view drives it and plays the enemy's animator,
/// whose states are named after EnemyState, together with the health bar, the surprise sign and
/// the two masks, whose animators have the MaskState states (open shows a mask, close takes it
/// away).
/// </summary>
[RequireComponent(typeof(EnemyRenderer))]
[DisallowMultipleComponent]
public class EnemyView : MonoBehaviour
{
	[SerializeField]
	protected Slider healthSlider;
	[SerializeField]
	protected GameObject surpriseObject;
	[SerializeField]
	protected Animator enemyMask;
	[SerializeField]
	protected Animator attackMask;
	[SerializeField]
	protected SpriteRenderer flyRenderer;
	[SerializeField]
	protected Vector3 flyOffset = new Vector3(4f, 8f, 0f);
	[SerializeField]
	protected float flyTime = 0.5f;

	protected EnemyRenderer enemyRenderer;
	protected GameObject enemy;

	/// <summary>
	/// The enemy's animator, the first in this object's hierarchy, as EnemyController's Anger and
	/// Shock find it; its clips send EnemyController its animation events.
	/// </summary>
	protected Animator EnemyAnimator
	{
		get
		{
			return GetComponentInChildren<Animator>();
		}
	}

	protected void Awake()
	{
		enemyRenderer = GetComponent<EnemyRenderer>();
	}

	/// <summary>
	/// Replaces the enemy shown with a copy of the model's prefab, placed by EnemyRenderer under
	/// this object, and plays its entering state. Returns the new enemy for the caller to move in.
	/// </summary>
	public GameObject CreateEnemy(EnemyModel model)
	{
		if (enemy != null)
		{
			Destroy(enemy);
		}

		enemy = enemyRenderer.Render(model);
		PlayAnimation(EnemyState.Enter, 0f);

		return enemy;
	}

	/// <summary>
	/// Shows the surprise sign anew (restarting its animation) when shown is true, else hides it.
	/// </summary>
	public void ShowSurpriseUI(bool shown)
	{
		surpriseObject.SetActive(false);
		surpriseObject.SetActive(shown);
	}

	/// <summary>
	/// Freezes the enemy's animation while paused and lets it run again once the pause is
	/// finished.
	/// </summary>
	public void Pause(bool pauseFinish)
	{
		var animator = EnemyAnimator;

		if (animator != null)
		{
			animator.speed = pauseFinish ? 1f : 0f;
		}
	}

	/// <summary>
	/// Hides the enemy and the surprise sign.
	/// </summary>
	public void Hide()
	{
		if (enemy != null)
		{
			enemy.SetActive(false);
		}

		surpriseObject.SetActive(false);
	}

	/// <summary>
	/// Shows the enemy again after Hide.
	/// </summary>
	public void Show()
	{
		if (enemy != null)
		{
			enemy.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the state of the enemy's animator named after the state, from the given normalized
	/// time. A wound first shows the boss's next wound sprite and plays the wound state that goes
	/// with it ("Wound", "Wound2", ...).
	/// </summary>
	public void PlayAnimation(EnemyState state, float time)
	{
		var animator = EnemyAnimator;

		if (animator == null)
		{
			return;
		}

		var stateName = state.ToString();

		if (state == EnemyState.Wound)
		{
			enemyRenderer.UpdateWoundSprites();
			stateName = enemyRenderer.NextWoundState(stateName);
		}

		animator.Play(stateName, 0, time);
	}

	/// <summary>
	/// Plays the enemy's emoji (shocked) state from the given normalized time.
	/// </summary>
	public void PlayEmojiAnimation(float time)
	{
		PlayAnimation(EnemyState.Emoji, time);
	}

	/// <summary>
	/// Opens the enemy mask, as the enemy attacks.
	/// </summary>
	public void PlayEnemyMask()
	{
		enemyMask.Play(MaskState.open.ToString(), 0, 0f);
	}

	/// <summary>
	/// Opens the attack mask, as the enemy reacts to the team's attack.
	/// </summary>
	public void PlayAttackMask()
	{
		attackMask.Play(MaskState.open.ToString(), 0, 0f);
	}

	/// <summary>
	/// Closes the enemy mask.
	/// </summary>
	public void OutEnemyMask()
	{
		enemyMask.Play(MaskState.close.ToString(), 0, 0f);
	}

	/// <summary>
	/// Closes the attack mask after the enemy mask, so both are closed.
	/// </summary>
	public void AfterOutEnemyMask()
	{
		attackMask.Play(MaskState.close.ToString(), 0, 0f);
	}

	/// <summary>
	/// The defeated enemy flies off: its fly sprite, on a copy of the fly renderer, leaves from
	/// where it stood by flyOffset in flyTime seconds, turning, and is removed; the enemy itself is
	/// removed at once. Nothing happens while no enemy is shown.
	/// </summary>
	public void Fly()
	{
		if (enemy == null)
		{
			return;
		}

		var flying = Instantiate(flyRenderer);
		var start = enemy.transform.position;

		flying.sprite = enemyRenderer.FlySprite;
		flying.transform.SetParent(transform, false);
		flying.transform.position = start;
		flying.gameObject.SetActive(true);

		Destroy(enemy);
		enemy = null;

		PositionTween.To(flying.gameObject, start + flyOffset, flyTime, 0f, EaseType.EaseInBack, CommonTweenCallback.Remove, flying.gameObject);
		RotateTween.Circle(flying.gameObject, flyTime, 0f, EaseType.Linear, 2, true);
	}

	/// <summary>
	/// After a chained hit: an enemy that is not the last of the chain has been beaten, so it plays
	/// its dying state and this waits for it (the caller then lets it fly); the last one survives
	/// the hit and this ends at once.
	/// </summary>
	public IEnumerator DeadEnemyFly(bool isLast)
	{
		if (isLast)
		{
			yield break;
		}

		PlayAnimation(EnemyState.Die, 0f);

		// The animator reports the new state from the next frame on.
		yield return null;

		var animator = EnemyAnimator;

		if (animator != null)
		{
			yield return StartCoroutine(Coroutine.WaitForAnimator(animator, 0));
		}
	}

	/// <summary>
	/// Sets the health bar to the percentage (0 to 100) of the enemy's health left.
	/// </summary>
	public void UpdateBlood(float percent)
	{
		healthSlider.value = healthSlider.minValue + (healthSlider.maxValue - healthSlider.minValue) * percent / 100f;
	}

	/// <summary>
	/// Clears the view when the battle is left: the enemy is removed, the surprise sign hidden and
	/// the health bar full.
	/// </summary>
	public void ResetRenderer()
	{
		if (enemy != null)
		{
			Destroy(enemy);
			enemy = null;
		}

		surpriseObject.SetActive(false);
		UpdateBlood(100f);
	}
}
