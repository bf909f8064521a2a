/// <summary>
/// Wraps a stage id, reading its enemy, successor and final-stage flag from StageSettings. Level
/// and GetStageOrder both give this stage's 1-based position counted from the default start stage.
/// Level walks with ForEachStage, and GetStageOrder follows Next until the id matches.
/// </summary>
public class StageModel
{
	protected uint id;

	public StageModel(uint id)
	{
		this.id = id;
	}

	public uint Id {
		get {
			return id;
		}
	}

	public uint EnemyId {
		get {
			return Settings<StageSettings>.Instance.EnemyId(id);
		}
	}

	public StageModel Next {
		get {
			return new StageModel(Settings<StageSettings>.Instance.NextStage(id));
		}
	}

	public bool IsFinalStage {
		get {
			return Settings<StageSettings>.Instance.IsFinalStage(id);
		}
	}

	public uint Level {
		get {
			uint level = 0;
			uint current = 0;
			// Counts every visited stage and records the count at the matching id. The result is 0
			// if this stage is never visited.
			Settings<StageSettings>.Instance.ForEachStage(Settings<StageSettings>.Instance.DefaultStartStage.Id, delegate (StageModel model) {
				current += 1;
				if (id == model.Id) {
					level = current;
				}
			});
			return level;
		}
	}

	public ulong GetStageOrder()
	{
		ulong order = 0U;
		StageModel model = Settings<StageSettings>.Instance.DefaultStartStage;

		// The stage must be reachable from the default start stage through Next, since a match is
		// the only exit. Example: start, A, this gives 3.
		do {
			order++;
			if (model.Id == Id) {
				break;
			}
			model = model.Next;
		} while (true);

		return order;
	}
}
