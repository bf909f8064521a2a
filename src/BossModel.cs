/*
 * Boss enemy whose prefab is a BossModelObject loaded from Prefabs/Enemies under the configured
 * file name. GetModelObject(id) returns that prefab only when it matches id, otherwise null. The
 * wound properties therefore need a matching prefab, or they throw a NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossModel: EnemyModel
{
	public BossModel(uint id): base(id)
	{
	}

	public SpriteRenderer WoundTarget {
		get {
			return (GetModelObject(id) as BossModelObject).WoundTarget;
		}
	}

	public IList<Sprite> WoundSprites {
		get {
			return (GetModelObject(id) as BossModelObject).WoundSprites;
		}
	}

	public override EnemyModelObject GetModelObject()
	{
		var path = string.Format("Prefabs/Enemies/{0}", Settings<EnemySettings>.Instance.ModelPrefabFilename(id));
		var prefab = Manager<ResourceManager>.Instance.Load<BossModelObject>(path);
		return prefab;
	}

	public override EnemyModelObject GetModelObject(uint id)
	{
		var prefab = GetModelObject();
		if (prefab.Is(id)) {
			return prefab;
		}
		return null;
	}
}
