/*
 * An enemy model that keeps serialized renderer and sprite pairs and hands each pair, in array
 * order, to a caller's handler through EachSpriteGroup.
 */
using UnityEngine;

[RequireComponent(typeof(Animator)), DisallowMultipleComponent]
public class MonsterModelObject : EnemyModelObject {
	public delegate void SpriteGroupHandler(SpriteRenderer renderer, Sprite sprite);
	[System.Serializable]
	protected class SpriteGroup {
		public SpriteRenderer renderer;
		public Sprite sprite;
	}

	[SerializeField] protected SpriteGroup[] spriteGroups;

	public void EachSpriteGroup(SpriteGroupHandler handler) {
		foreach(var group in spriteGroups) {
			handler(group.renderer, group.sprite);
		}
	}
}
