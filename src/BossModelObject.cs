// Game class missing from the source, written from its callers: the component of the boss prefabs.

using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Component of a boss prefab (Prefabs/Enemies/). A boss can show wounds: the renderer named by
/// WoundTarget gets one of WoundSprites in turn as the boss is hit.
/// </summary>
[RequireComponent(typeof(Animator)), DisallowMultipleComponent]
public class BossModelObject : EnemyModelObject {
	[SerializeField] protected SpriteRenderer woundTarget;
	[SerializeField] protected Sprite[] woundSprites;

	/// <summary>
	/// The renderer whose sprite shows the wound, or null when the boss shows none.
	/// </summary>
	public SpriteRenderer WoundTarget { get { return woundTarget; } }

	/// <summary>
	/// The wound sprites in the order they are shown; empty when the boss shows no wounds.
	/// </summary>
	public IList<Sprite> WoundSprites { get { return woundSprites; } }
}
