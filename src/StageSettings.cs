// Game class missing from the source, written from its callers: the chain of stages.

using System;
using UnityEngine;

/// <summary>
/// The stages, each holding one enemy and naming the stage after it: the two monsters in turn,
/// then the final boss. The last stage names itself as the next stage, so the chain ends there.
/// </summary>
public class StageSettings : ScriptableObject {

	/// <summary>
	/// Called once for each stage.
	/// </summary>
	public delegate void StageEntityIterator(StageModel model);

	/// <summary>
	/// One stage: its enemy and the stage after it.
	/// </summary>
	[Serializable]
	protected class StageEntity {
		public uint id;
		public uint enemyId;
		public uint nextStage;
	}

	[SerializeField]
	protected uint defaultStartStage = 1;

	[SerializeField]
	protected StageEntity[] stages = new StageEntity[] {
		new StageEntity { id = 1, enemyId = 1, nextStage = 2 },
		new StageEntity { id = 2, enemyId = 2, nextStage = 3 },
		new StageEntity { id = 3, enemyId = 1, nextStage = 4 },
		new StageEntity { id = 4, enemyId = 2, nextStage = 5 },
		new StageEntity { id = 5, enemyId = 1, nextStage = 6 },
		new StageEntity { id = 6, enemyId = 2, nextStage = 7 },
		new StageEntity { id = 7, enemyId = 1, nextStage = 8 },
		new StageEntity { id = 8, enemyId = 2, nextStage = 9 },
		new StageEntity { id = 9, enemyId = 1, nextStage = 10 },
		new StageEntity { id = 10, enemyId = 2, nextStage = 11 },
		new StageEntity { id = 11, enemyId = 1, nextStage = 12 },
		new StageEntity { id = 12, enemyId = 2, nextStage = 13 },
		new StageEntity { id = 13, enemyId = 1, nextStage = 14 },
		new StageEntity { id = 14, enemyId = 2, nextStage = 15 },
		new StageEntity { id = 15, enemyId = 1, nextStage = 16 },
		new StageEntity { id = 16, enemyId = 2, nextStage = 17 },
		new StageEntity { id = 17, enemyId = 1, nextStage = 18 },
		new StageEntity { id = 18, enemyId = 2, nextStage = 19 },
		new StageEntity { id = 19, enemyId = 1, nextStage = 20 },
		new StageEntity { id = 20, enemyId = 3, nextStage = 20 },
	};

	/// <summary>
	/// The stage a battle starts on.
	/// </summary>
	public StageModel DefaultStartStage {
		get {
			return new StageModel(defaultStartStage);
		}
	}

	/// <summary>
	/// Id of the enemy on the stage.
	/// </summary>
	public uint EnemyId(uint id) {
		return Find(id).enemyId;
	}

	/// <summary>
	/// Id of the stage after this one; the last stage gives its own id.
	/// </summary>
	public uint NextStage(uint id) {
		return Find(id).nextStage;
	}

	/// <summary>
	/// Whether the stage is the last one.
	/// </summary>
	public bool IsFinalStage(uint id) {
		return NextStage(id) == id;
	}

	/// <summary>
	/// Calls the iterator with a new model of each stage, in table order.
	/// </summary>
	public void EachStageEntity(StageEntityIterator iterator) {
		foreach (var stage in stages) {
			iterator(new StageModel(stage.id));
		}
	}

	/// <summary>
	/// Calls the iterator with each stage from the given one along the chain of next stages, once
	/// each, the last stage included.
	/// </summary>
	public void ForEachStage(uint id, StageEntityIterator iterator) {
		while (true) {
			iterator(new StageModel(id));
			if (IsFinalStage(id)) {
				break;
			}
			id = NextStage(id);
		}
	}

	protected StageEntity Find(uint id) {
		foreach (var stage in stages) {
			if (stage.id == id) {
				return stage;
			}
		}
		return null;
	}

}
