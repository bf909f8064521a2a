// Game class missing from the source, written from its callers: the chain of stages.

using System;
using UnityEngine;

/// <summary>
/// The stages, each holding one enemy and naming the stage after it. A stage's id is its enemy's
/// id. The last stage (the final boss) names itself as the next stage, so the chain ends there.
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
		new StageEntity { id = 3, enemyId = 3, nextStage = 3 },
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
