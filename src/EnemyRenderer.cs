/*
 * Instantiates an enemy's model object under this transform, taking a monster or boss path by
 * model type, and tracks a wound index for bosses. NextWoundState turns a base state name into the
 * name for the current wound stage and advances the index. UpdateWoundSprites sets the wound
 * sprite from that index. Both wound methods do nothing unless the model is a BossModel and not a
 * MonsterModel.
 */
using System.Linq;

using UnityEngine;

public class EnemyRenderer : MonoBehaviour
{
	private GameObject enemy;
	private EnemyModel model;
	private int woundIndex;

	public uint Id
	{
		get
		{
			return model.Id;
		}
	}

	public bool Shadow
	{
		set
		{
			var modelObject = enemy.GetComponentInChildren<EnemyModelObject>();

			if (modelObject.Shadow)
			{
				modelObject.Shadow.SetActive(value);
			}
		}
	}

	#region Fly Mode
	public Sprite FlySprite
	{
		get
		{
			return model.FlySprite;
		}
	}
	#endregion

	public GameObject Render(EnemyModel model)
	{
		this.model = model;

		if (model is MonsterModel)
		{
			enemy = Render(model as MonsterModel);
		}
		else
		{
			var modelObject = Instantiate(model.GetModelObject() as BossModelObject);
			modelObject.BindRuntimeModel(model);
			enemy = modelObject.gameObject;
		}

		// Set before parenting with worldPositionStays false, so NearPosition ends up as the
		// offset from this renderer.
		enemy.transform.position = model.NearPosition;
		enemy.transform.SetParent(transform, false);
		Shadow = true;

		return enemy;
	}

	private GameObject Render(MonsterModel model)
	{
		var modelObject = Instantiate(model.GetModelObject() as MonsterModelObject);
		// The search includes the instance's root and takes the first object whose Is matches the
		// model's Id.
		var monsterObject = modelObject.GetComponentsInChildren<MonsterModelObject>()
									.Where(m => m.Is(model.Id))
									.FirstOrDefault();

		if (monsterObject != null)
		{
			// Change sprites for riding monster.
			monsterObject.EachSpriteGroup((renderer, sprite) =>
			{
				renderer.sprite = sprite;
			});
		}

		modelObject.BindRuntimeModel(model);

		return modelObject.gameObject;
	}


	#region Wound Mode
	public void UpdateWoundSprites()
	{
		if (InvalidModel)
		{
			return;
		}

		var boss = (BossModel)model;

		if (boss.WoundTarget == null || !boss.WoundSprites.Any())
		{
			return;
		}

		var modelObject = enemy.GetComponentInChildren<BossModelObject>();
		var sprite = modelObject.WoundSprites[woundIndex];

		modelObject.WoundTarget.sprite = sprite;
	}

	public string NextWoundState(string stateName)
	{
		if (InvalidModel)
		{
			return stateName;
		}

		var boss = (BossModel)model;

		if (boss.WoundSprites.Any())
		{
			// Special case for 0 state.
			if (0 < woundIndex)
			{
				// With 3 wound sprites the index runs 0, 1, 2 and then wraps, so the calls return
				// the name unchanged, then with 2 appended, then with 3; the index then already
				// points at the next stage.
				stateName += (woundIndex+1).ToString();
			}

			woundIndex = (woundIndex + 1) % boss.WoundSprites.Count;
		}

		return stateName;
	}

	private bool InvalidModel
	{
		get
		{
			return model == null || model is MonsterModel || !(model is BossModel);
		}
	}
	#endregion
}
