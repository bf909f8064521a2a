// Game class missing from the source, written from its callers: the scene behind the character views.

using System;

using UnityEngine;

/// <summary>
/// The scene behind the character views of the UI_Character prefab: a backdrop for each unit
/// colour, the wormhole a chosen character leaves through, and the animator that plays them.
/// </summary>
[DisallowMultipleComponent]
public class CharacterSceneView : MonoBehaviour
{
	[Serializable]
	protected struct ViewColorMapping
	{
		/// <summary>The colour the backdrop is for.</summary>
		public UnitColor color;
		/// <summary>The backdrop.</summary>
		public GameObject obj;
	}

	[SerializeField]
	protected ViewColorMapping[] viewColorMappings;
	[SerializeField]
	protected GameObject wormholeObject;
	[SerializeField]
	protected Animator animator;

	/// <summary>
	/// Shows the backdrop of the colour and hides the others.
	/// </summary>
	public void SetViewColor(UnitColor color)
	{
		foreach (var mapping in viewColorMappings)
		{
			mapping.obj.SetActive(mapping.color == color);
		}
	}

	/// <summary>
	/// Shows the wormhole.
	/// </summary>
	public void ShowWormholeObject()
	{
		wormholeObject.SetActive(true);
	}

	/// <summary>
	/// Hides the wormhole.
	/// </summary>
	public void HideWormholeObject()
	{
		wormholeObject.SetActive(false);
	}

	/// <summary>
	/// Plays the named state of the scene's animator.
	/// </summary>
	public void Play(string animation)
	{
		animator.Play(animation);
	}
}
