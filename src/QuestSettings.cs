// Game class missing from the source, written from its callers: the table of quests.

using System;
using UnityEngine;

/// <summary>
/// The quests a player can be given, with their draw weights and rewards, and the waits between
/// quests finished on the same day. The first wait is 0, so the day's first quest needs no wait.
/// </summary>
public class QuestSettings : ScriptableObject {

	/// <summary>
	/// Called once for each quest with its draw weight.
	/// </summary>
	public delegate void QuestEntityEvent(QuestModel model, uint weight);

	/// <summary>
	/// One quest: what is counted (the occasion and argument), the goal (the parameter), when the
	/// count starts again (the type), the bolts it pays and its draw weight.
	/// </summary>
	[Serializable]
	protected class QuestEntity {
		public uint id;
		public QuestOccasion occasion;
		public QuestArgument argument;
		public ulong parameter;
		public QuestType type;
		public ulong bolts;
		public uint weight;
	}

	[SerializeField]
	protected QuestEntity[] quests = new QuestEntity[] {
		new QuestEntity {
			id = 1, occasion = QuestOccasion.Elimination, argument = QuestArgument.RedPlanet,
			parameter = 20, type = QuestType.Round, bolts = 10, weight = 1,
		},
		new QuestEntity {
			id = 2, occasion = QuestOccasion.Calculation, argument = QuestArgument.GreatTiming,
			parameter = 10, type = QuestType.Round, bolts = 15, weight = 1,
		},
		new QuestEntity {
			id = 3, occasion = QuestOccasion.Elimination, argument = QuestArgument.SquareBall,
			parameter = 3, type = QuestType.Round, bolts = 20, weight = 1,
		},
	};

	/// <summary>
	/// Seconds to wait for the next quest, indexed by the number of quests finished today; the
	/// last entry holds for any higher count.
	/// </summary>
	[SerializeField]
	protected long[] intervals = new long[] { 0, 1800, 3600 };

	/// <summary>
	/// Bolts paid for the quest.
	/// </summary>
	public ulong Bolts(uint id) {
		return Find(id).bolts;
	}

	/// <summary>
	/// Goal of the quest (for an order quest, the colour codes of the order, three bits a step).
	/// </summary>
	public ulong Parameter(uint id) {
		return Find(id).parameter;
	}

	/// <summary>
	/// When the quest's count starts again.
	/// </summary>
	public QuestType Type(uint id) {
		return Find(id).type;
	}

	/// <summary>
	/// The kind of event the quest counts.
	/// </summary>
	public QuestOccasion Occasion(uint id) {
		return Find(id).occasion;
	}

	/// <summary>
	/// What the quest counts.
	/// </summary>
	public QuestArgument Argument(uint id) {
		return Find(id).argument;
	}

	/// <summary>
	/// Calls the handler with a new model of each quest and its draw weight, in table order.
	/// </summary>
	public void EachEntityEvent(QuestEntityEvent handler) {
		foreach (var quest in quests) {
			handler(new QuestModel(quest.id), quest.weight);
		}
	}

	/// <summary>
	/// Seconds to wait for the next quest after the given number of quests finished today.
	/// </summary>
	public long GetNextInterval(int finishedCount) {
		return intervals[Math.Min(finishedCount, intervals.Length - 1)];
	}

	protected QuestEntity Find(uint id) {
		foreach (var quest in quests) {
			if (quest.id == id) {
				return quest;
			}
		}
		return null;
	}

}
