/*
 * Builds one character cell by instantiating the character's model object under a common
 * container, and a second copy under an upgrade container when asked, setting sorting layers and
 * the planet sprite for each. A usable character outside upgrade mode also gets a hidden attack
 * effect. UpdateCharacterEffect recolors and scales the cell from a ratio and a focus flag.
 * ChangeFocusState then shows the effect and plays the focus animation only when the cell is
 * focused and the model is usable. The animation helpers return the Animator so callers can wait
 * on it.
 */
using UnityEngine;

using Holoville.HOTween;
using Elnedor.Unity.Tween;

[RequireComponent(typeof(Animator))]
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "Grid_Character")]
public class CharacterGridRenderer : GameInterfaceRenderer<CharacterGridRenderer>
{
	[SerializeField]
	protected Transform attackEffectContainer;
	[SerializeField]
	protected string attackEffectLayer;
	[SerializeField]
	protected Vector3 attackEffectOffset;

	[SerializeField]
	protected Transform characterCommonContainer;
	[SerializeField]
	protected SpriteRenderer characterCommonPlanet;
	[SerializeField]
	protected string characterCommonLayer;

	[SerializeField]
	protected Transform characterUpgradeContainer;
	[SerializeField]
	protected SpriteRenderer characterUpgradePlanet;
	[SerializeField]
	protected string characterUpgradeLayer;

	[SerializeField]
	protected string onNewAnimation;
	[SerializeField]
	protected string onSelectAnimation;
	[SerializeField]
	protected string onUpgradeAnimation;
	[SerializeField]
	protected string onUnlockAnimation;

	/// <summary>
	/// Null until Render creates an effect, and Initialize resets it. With upgrade true it stays
	/// null, so focusing shows no effect.
	/// </summary>
	protected GameObject attackEffectObject;

	public void Render(CharacterModel model, bool upgrade)
	{
		Render(model, characterCommonPlanet, characterCommonContainer, characterCommonLayer);

		if (upgrade)
		{
			Render(model, characterUpgradePlanet, characterUpgradeContainer, characterUpgradeLayer);
		}
		else if (model.Useable)
		{
			attackEffectObject = CreateAttackEffect(model);
		}
	}

	public Animator PlayNewAnimation()
	{
		return Play(onNewAnimation);
	}

	public Animator PlaySelectAnimation()
	{
		return Play(onSelectAnimation);
	}

	public Animator PlayUpgradeAnimation()
	{
		return Play(onUpgradeAnimation);
	}

	public Animator PlayUnlockAnimation()
	{
		return Play(onUnlockAnimation);
	}

	public void UpdateCharacterEffect(float ratio, Vector3 initialScale, Vector3 hotspotScale, Color initialColor, Color hotspotColor, bool focused)
	{
		// When upgrade rendering put two model copies under the cell, the first one found is used.
		var modelObject = GetComponentInChildren<CharacterModelObject>();

		// Only active renderers are returned, so a hidden attack effect keeps its colors, while
		// the planet sprites are included.
		var sprites = GetComponentsInChildren<SpriteRenderer>();

		if (modelObject.Model.Useable)
		{
			foreach (var sprite in sprites)
			{
				sprite.color = hotspotColor;
			}
		}
		else
		{
			foreach (var sprite in sprites)
			{
				sprite.color = initialColor;
			}
		}

		// Linear blend with no clamp: ratio 0.5 between scale 1 and 1.4 gives 1.2, and ratios
		// outside 0 to 1 extrapolate.
		gameObject.transform.localScale = initialScale + (hotspotScale - initialScale) * ratio;

		ChangeFocusState(focused && modelObject.Model.Useable);
	}

	protected override CharacterGridRenderer Initialize()
	{
		attackEffectObject = null;

		return this;
	}

	protected Animator Play(string animation)
	{
		var animator = GetComponent<Animator>();

		animator.Play(animation);

		return animator;
	}

	protected void ChangeFocusState(bool focused)
	{
		var modelObject = GetComponentInChildren<CharacterModelObject>();

		if (focused)
		{
			modelObject.PlayFocusAnimation();

			if (attackEffectObject != null)
			{
				attackEffectObject.SetActive(true);

				// The state name is LV plus the level, so level 3 plays LV3, and the effect's
				// Animator needs a state for each level.
				attackEffectObject.GetComponent<Animator>().Play("LV" + modelObject.Model.Level);
			}
		}
		else
		{
			modelObject.PlayIdleAnimation();

			if (attackEffectObject != null)
			{
				attackEffectObject.SetActive(false);
			}
		}
	}

	protected GameObject CreateAttackEffect(CharacterModel model)
	{
		var effect = Instantiate(model.GetAttackEffect());
		var renderers = effect.GetComponentsInChildren<SpriteRenderer>(true);

		foreach (var r in renderers)
		{
			r.sortingLayerName = attackEffectLayer;
		}

		effect.PingPongOnce(1.1f, 0.25f, 0f);

		// false keeps the local values, so attackEffectOffset is relative to the container; the
		// effect then stays inactive until focus.
		effect.transform.SetParent(attackEffectContainer, false);
		effect.transform.localPosition = attackEffectOffset;
		effect.SetActive(false);

		return effect;
	}

	protected void Render(CharacterModel model, SpriteRenderer planet, Transform parent, string layer)
	{
		var modelObject = Instantiate(model.GetModelObject());
		var renderers = modelObject.GetComponentsInChildren<SpriteRenderer>(true);

		foreach (var r in renderers)
		{
			r.sortingLayerName = layer;
		}

		planet.sprite = model.GetCharacterPlanet();
		modelObject.BindRuntimeModel(model);
		modelObject.transform.SetParent(parent, false);
	}
}
