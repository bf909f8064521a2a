// Game class missing from the source, written from its callers: the view of the four team units.

using System.Collections.Generic;

using Elnedor.Unity.Tween;
using UnityEngine;

/// <summary>
/// Renders the four team units, one slot per UnitColor, and their attack effects. Each unit is a
/// copy of a character prefab whose animator has the CharacterState states; the renderer keeps the
/// state each unit plays so that SynchronizeTempo can put it back on the beat.
/// </summary>
[DisallowMultipleComponent]
public class UnitRenderer : MonoBehaviour
{
	/// <summary>
	/// Number of unit slots, one per UnitColor.
	/// </summary>
	protected const int SlotCount = 4;

	/// <summary>
	/// World positions of the slots, left to right, 1.1 apart.
	/// </summary>
	protected static readonly Vector3[] positions = {
		new Vector3(-1.65f, -1.2f, 0f),
		new Vector3(-0.55f, -1.2f, 0f),
		new Vector3(0.55f, -1.2f, 0f),
		new Vector3(1.65f, -1.2f, 0f),
	};

	[SerializeField]
	protected Transform attackTarget;
	[SerializeField]
	protected float hitEffectTime = 1f;

	protected GameObject[] units = new GameObject[SlotCount];
	protected Vector3[] scales = new Vector3[SlotCount];
	protected CharacterState[] states = new CharacterState[SlotCount];
	protected GameObject[] effects = new GameObject[SlotCount];
	protected List<GameObject> hitEffects = new List<GameObject>();

	/// <summary>
	/// World position of the slot with the index (a UnitColor cast to int).
	/// </summary>
	public static Vector3 GetPosition(int index)
	{
		return positions[index];
	}

	/// <summary>
	/// The rendered units in slot order; empty slots are left out.
	/// </summary>
	public IEnumerable<GameObject> Units
	{
		get
		{
			foreach (var unit in units)
			{
				if (unit != null)
				{
					yield return unit;
				}
			}
		}
	}

	/// <summary>
	/// The unit in the slot, or null when the slot is empty.
	/// </summary>
	public GameObject GetUnit(int index)
	{
		return units[index];
	}

	/// <summary>
	/// Puts a copy of the prefab in the slot, under this object at the slot's position, in place
	/// of any unit there, and returns it.
	/// </summary>
	public GameObject Render(GameObject prefab, int index)
	{
		if (units[index] != null)
		{
			Destroy(units[index]);
		}

		var unit = Instantiate(prefab);

		unit.transform.SetParent(transform, false);
		unit.transform.position = GetPosition(index);

		units[index] = unit;
		scales[index] = unit.transform.localScale;
		states[index] = CharacterState.Idle;

		return unit;
	}

	/// <summary>
	/// Puts every unit back in its slot at the scale it was rendered with.
	/// </summary>
	public void Reset()
	{
		for (var index = 0; index < SlotCount; ++index)
		{
			if (units[index] != null)
			{
				units[index].transform.position = GetPosition(index);
				units[index].transform.localScale = scales[index];
			}
		}
	}

	/// <summary>
	/// Removes every unit and its attack effect.
	/// </summary>
	public void ClearUnits()
	{
		for (var index = 0; index < SlotCount; ++index)
		{
			OnDestroyEffect(index);

			if (units[index] != null)
			{
				Destroy(units[index]);
				units[index] = null;
			}
		}
	}

	/// <summary>
	/// Removes every attack effect and hit effect.
	/// </summary>
	public void ClearEffects()
	{
		for (var index = 0; index < SlotCount; ++index)
		{
			OnDestroyEffect(index);
		}

		foreach (var hit in hitEffects)
		{
			Destroy(hit);
		}

		hitEffects.Clear();
	}

	/// <summary>
	/// Plays the state on every unit from the given normalized time.
	/// </summary>
	public void PlayAnimation(CharacterState state, float time)
	{
		for (var index = 0; index < SlotCount; ++index)
		{
			PlayAnimation(index, state, time);
		}
	}

	/// <summary>
	/// Plays the state on the unit in the slot from the given normalized time; an empty slot plays
	/// nothing.
	/// </summary>
	public void PlayAnimation(int index, CharacterState state, float time)
	{
		if (units[index] == null)
		{
			return;
		}

		states[index] = state;
		units[index].GetComponent<Animator>().Play(state.ToString(), 0, time);
	}

	/// <summary>
	/// Plays again the state each unit is in from the given normalized time, so all units keep the
	/// beat.
	/// </summary>
	public void SynchronizeTempo(float time)
	{
		for (var index = 0; index < SlotCount; ++index)
		{
			PlayAnimation(index, states[index], time);
		}
	}

	/// <summary>
	/// Sends the unit's attack effect to the attack target in the given seconds; a unit without an
	/// effect sends nothing.
	/// </summary>
	public void EffectAttack(int index, float time)
	{
		if (effects[index] != null)
		{
			PositionTween.To(effects[index], attackTarget.position, time);
		}
	}

	/// <summary>
	/// Shows a copy of the hit effect prefab at the attack target for hitEffectTime seconds.
	/// </summary>
	public void HitEffect(GameObject prefab)
	{
		var hit = Instantiate(prefab);

		hit.transform.SetParent(transform, false);
		hit.transform.position = attackTarget.position;

		hitEffects.RemoveAll(h => h == null);
		hitEffects.Add(hit);
		Destroy(hit, hitEffectTime);
	}

	/// <summary>
	/// Removes the unit's attack effect, if it has one.
	/// </summary>
	public void OnDestroyEffect(int index)
	{
		if (effects[index] != null)
		{
			Destroy(effects[index]);
			effects[index] = null;
		}
	}

	/// <summary>
	/// Shows the unit's attack effect at the given level: a copy of the effect prefab is placed at
	/// the unit's slot the first time, and its animator (when the effect has one) plays the level
	/// state, e.g. "LV2".
	/// </summary>
	public void UpdateEffect(int index, GameObject prefab, string level)
	{
		if (effects[index] == null)
		{
			effects[index] = Instantiate(prefab);
			effects[index].transform.SetParent(transform, false);
			effects[index].transform.position = GetPosition(index);
		}

		var animator = effects[index].GetComponent<Animator>();

		if (animator != null)
		{
			animator.Play(level, 0, 0f);
		}
	}
}
