// Game class missing from the source, written from its callers: the component of the character prefabs.

using UnityEngine;

/// <summary>
/// Component of a character prefab (Prefabs/Characters/). The animator on the same object has a
/// state for each CharacterState name.
/// </summary>
[RequireComponent(typeof(Animator)), DisallowMultipleComponent]
public class CharacterModelObject : RuntimeModelObject<CharacterModel> {
	[SerializeField] protected Sprite planetSprite;

	/// <summary>
	/// The planet of the character's colour, shown behind it in the character views.
	/// </summary>
	public Sprite GetPlanetSprite() {
		return planetSprite;
	}

	/// <summary>
	/// Plays the focus state; a focus already playing goes on.
	/// </summary>
	public void PlayFocusAnimation() {
		GetComponent<Animator>().Play(CharacterState.Focus.ToString());
	}

	/// <summary>
	/// Plays the idle state; an idle already playing goes on.
	/// </summary>
	public void PlayIdleAnimation() {
		GetComponent<Animator>().Play(CharacterState.Idle.ToString());
	}
}
