/*
 * Monster enemy whose prefab is a group loaded from Prefabs/Monsters. GetModelObject(id) searches
 * the MonsterModelObject components on the group and its children for the one matching id, and
 * returns null if none matches.
 */
using UnityEngine;

public class MonsterModel: EnemyModel
{
	public MonsterModel(uint id): base(id)
	{
	}

	public override EnemyModelObject GetModelObject()
	{
		var path = string.Format("Prefabs/Monsters/{0}", Settings<EnemySettings>.Instance.ModelPrefabFilename(id));
		var prefab = Manager<ResourceManager>.Instance.Load<MonsterModelObject>(path);
		return prefab;
	}

	public override EnemyModelObject GetModelObject(uint id)
	{
		var prefabGroup = GetModelObject().GetComponentsInChildren<MonsterModelObject>();
		foreach (var prefab in prefabGroup) {
			if (prefab.Is(id)) {
				return prefab;
			}
		}
		return null;
	}
}
