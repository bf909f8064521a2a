/*
 * Holds the current quest, picks a new one by weighted random draw from the quest settings, passes
 * game events to it and raises OnQuestFinished each time it reports completion. It also works out
 * when the next quest may start from the finish timestamps DataManager keeps.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using UnityEngine;

/// <summary>
/// The manager for handle the quest record
/// </summary>
public class QuestManager : Manager<QuestManager> {

	public delegate void HintFinishedHandler();

	public event HintFinishedHandler OnHintFinished;
	public delegate void QuestFinishedHandler(QuestModel model);

	public event QuestFinishedHandler OnQuestFinished;
	#region private fields

	protected QuestModel currentQuest;

	#endregion

	#region properties

	public QuestModel Quest {
		get { return currentQuest; }
	}

	public bool IsQuestStarted {
		get { return (Quest != null); }
	}

	public bool IsQuestFinished {
		get { return IsQuestStarted && Quest.IsFinished; }
	}

	public bool IsNextQuestAvailable {
		get {
			return (GetNextQuestAvailableTicks() <= DateTime.UtcNow.Ticks);
		}
	}

	/// <summary>
	/// Remaining wait clamped at zero and wrapped in a DateTime, so its time of day reads as the
	/// wait; 90 seconds left shows 00:01:30.
	/// </summary>
	public DateTime NextQuestRemaining {
		get {
			return new DateTime(Math.Max(0, GetNextQuestAvailableTicks() - DateTime.UtcNow.Ticks));
		}
	}

	#endregion

	#region constructors

	public QuestManager() {
	}

	#endregion

	#region quests
	
	/// <summary>
	/// Picks a quest with chance in proportion to its weight: with weights 2 and 3, a draw of 0 or
	/// 1 picks the first and 2 to 4 the second, in the dictionary's enumeration order. If nothing
	/// is picked, any earlier quest stays current and its Id is returned, or 0 if there is none.
	/// </summary>
	public uint Start() {
		uint randomNumber = 0;
		uint accumulation = 0;
		uint totalWeights = 0;
		Dictionary<uint, uint> drawCandidates = new Dictionary<uint, uint>();

		Settings<QuestSettings>.Instance.EachEntityEvent((QuestModel model, uint weight) => {
			totalWeights += weight;
			drawCandidates.Add(model.Id, weight);
		});

		if(drawCandidates.Count == 0 || totalWeights == 0) {
			Debug.LogError("Quest is not available");
		}

		randomNumber = (uint)UnityEngine.Random.Range(0f, (float)totalWeights);

		foreach(KeyValuePair<uint, uint> itr in drawCandidates) {
			uint candidate = itr.Key;
			uint weight = itr.Value;

			accumulation += weight;
			if(randomNumber < accumulation) {
				currentQuest = new QuestModel(candidate);
				break;
			}
		}

		if(currentQuest != null) {
			return currentQuest.Id;
		}
		return 0;
	}

	/// <summary>
	/// An id of 0 leaves the current quest as it is and is returned unchanged.
	/// </summary>
	public uint Start(uint id) {
		if(id != 0) {
			currentQuest = new QuestModel(id);
		}
		return id;
	}

	public void Finish() {
		currentQuest = null;
	}

	public void FinishQuestHint()
	{
		OnHintFinished();
	}

	public void OnGenerate(QuestArgument argument) {
		if(currentQuest != null && currentQuest.Counting(QuestOccasion.Generation, argument)) {
			OnQuestFinished(currentQuest);
		}
	}

	/// <summary>
	/// Counts the event count times, so OnQuestFinished can fire more than once in one call.
	/// </summary>
	public void OnGenerate(QuestArgument argument, ulong count) {
		for(ulong itr = 0; itr < count; ++itr) {
			OnGenerate(argument);
		}
	}

	public void OnEliminate(QuestArgument argument) {
		if(currentQuest != null && currentQuest.Counting(QuestOccasion.Elimination, argument)) {
			OnQuestFinished(currentQuest);
		}
	}

	public void OnEliminate(QuestArgument argument, ulong count) {
		for(ulong itr = 0; itr < count; ++itr) {
			OnEliminate(argument);
		}
	}

	public void OnCalculate(QuestArgument argument, ulong count) {
		for(ulong itr = 0; itr < count; ++itr) {
			if(currentQuest != null && currentQuest.Counting(QuestOccasion.Calculation, argument)) {
				OnQuestFinished(currentQuest);
			}
		}
	}

	public void OnReset(QuestType type) {
		if(currentQuest != null && type == currentQuest.Type) {
			currentQuest.Reset();
		}
	}

	#endregion

	#region public methods

	/// <summary>
	/// Each call adds Delegate.Empty to both events again, next to any handlers already there.
	/// </summary>
	public override void Reset() {
		currentQuest = null;

		OnHintFinished += Delegate.Empty;
		OnQuestFinished += Delegate.Empty;
	}

	#endregion

	#region protected methods

	/// <summary>
	/// Keeps finishes after today's UTC midnight and asks the settings for a wait in seconds based
	/// on how many there are. With none today the wait starts now; otherwise it starts at the last
	/// entry in the list, e.g. a 3600-second interval adds 36,000,000,000 ticks.
	/// </summary>
	protected long GetNextQuestAvailableTicks() {
		long today = DateTime.UtcNow.Date.Ticks;
		List<long> todayFinishedQuests = Manager<DataManager>.Instance.QuestFinishedTimestamps.FindAll(timestamp => {
			return timestamp > today;
		});
		long interval = Settings<QuestSettings>.Instance.GetNextInterval(todayFinishedQuests.Count);
		long ticksToWait = interval * TimeSpan.TicksPerSecond;
		if(todayFinishedQuests.Count == 0) {
			return DateTime.UtcNow.Ticks + ticksToWait;
		}
		return todayFinishedQuests[todayFinishedQuests.Count - 1] + ticksToWait;
	}
	

	#endregion

}
