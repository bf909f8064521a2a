// Game class missing from the source, written from its callers: the base component of the enemy prefabs.

using UnityEngine;

/// <summary>
/// Base component of the enemy prefabs (Prefabs/Monsters/ and Prefabs/Enemies/). Holds what the
/// prefab gives about where the enemy stands and which sprites go with it; EnemyModel reads these
/// from the loaded prefab, EnemyRenderer from the placed copy.
/// </summary>
public abstract class EnemyModelObject : RuntimeModelObject<EnemyModel> {
	[SerializeField] protected GameObject shadow;
	[SerializeField] protected Vector3 farPosition;
	[SerializeField] protected Vector3 nearPosition;
	[SerializeField] protected Sprite foregroundSprite;
	[SerializeField] protected Sprite backgroundSprite;
	[SerializeField] protected Sprite flySprite;

	/// <summary>
	/// The shadow under the enemy, or null when the prefab has none.
	/// </summary>
	public GameObject Shadow { get { return shadow; } }

	/// <summary>
	/// Offset from the enemy view where the enemy appears before it jumps in.
	/// </summary>
	public Vector3 FarPosition { get { return farPosition; } }

	/// <summary>
	/// Offset from the enemy view where the enemy stands during the battle.
	/// </summary>
	public Vector3 NearPosition { get { return nearPosition; } }

	/// <summary>
	/// Foreground of the planet the enemy is met on.
	/// </summary>
	public Sprite ForegroundSprite { get { return foregroundSprite; } }

	/// <summary>
	/// Background of the planet the enemy is met on; a change of it between stages means a new
	/// planet.
	/// </summary>
	public Sprite BackgroundSprite { get { return backgroundSprite; } }

	/// <summary>
	/// Picture of the defeated enemy flying off the screen.
	/// </summary>
	public Sprite FlySprite { get { return flySprite; } }
}
