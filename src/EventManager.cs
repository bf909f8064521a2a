// The event manager
using System;

/// <summary>
/// Holds one delegate per game event. The overloads that take a handler add or remove listeners,
/// and the overloads that take the event's arguments invoke them.
/// </summary>
public class EventManager : Manager<EventManager> {
	// Members
	protected AchievementFinishedHandler onAchievementFinished;
	protected ComboReachedHandler onComboReached;
	protected EnemyBeatHandler onEnemyBeat;
	protected EscapeActionHandler onEscapeAction;
	protected GachaAvailableHandler onGachaAvailable;
	protected GameFinishedHandler onGameFinished;
	protected GameUpdatedHandler onGameUpdated;
	protected GiftAvailableHandler onGiftAvailable;
	protected GiftFinishedHandler onGiftFinished;
	protected GiftSendHandler onGiftSend;
	protected KeycodeEnteredHandler onKeycodeEntered;
	protected PlanetEliminatedHandler onPlanetEliminated;
	protected QuestFinishedHandler onQuestFinished;
	protected ScoreReachedHandler onScoreReached;
	protected StageReachedHandler onStageReached;
	protected VideoFinishedHandler onVideoFinished;

	// Properties
	public EscapeActionHandler CurrentEscapeAction {
		// Returns the single escape handler now set, or null after Reset, because OnEscapeAction
		// replaces the handler instead of adding to it.
		get { return onEscapeAction; }
	}
	
	// Constructor
	public EventManager() {
	}
	
	// Subscription
	public void OnAchievementFinished(AchievementFinishedHandler handler) {
		// Adding the same handler twice makes it run twice per dispatch, and this event has no
		// overload to remove it.
		onAchievementFinished += handler;
	}
	
	public void OnComboReached(ComboReachedHandler handler) {
		onComboReached += handler;
	}
	
	public void OnEnemyBeat(EnemyBeatHandler handler) {
		onEnemyBeat += handler;
	}

	public void OnEscapeAction(EscapeActionHandler handler) {
		// Plain assignment: the new handler replaces any earlier one, and passing null clears it,
		// which the escape dispatch allows.
		onEscapeAction = handler;
	}
	
	public void OnGachaAvailable(GachaAvailableHandler handler, bool include = true) {
		// With include false the handler is removed. Removing one that was never added changes
		// nothing, and if it was added twice only its last occurrence goes.
		if (include) {
			onGachaAvailable += handler;
		} else {
			onGachaAvailable -= handler;
		}
	}

	/// <summary>
	/// Same add-or-remove rule as OnGachaAvailable.
	/// </summary>
	public void OnGameFinished(GameFinishedHandler handler, bool include = true) {
		if (include) {
			onGameFinished += handler;
		} else {
			onGameFinished -= handler;
		}
	}
	
	public void OnGameUpdated(GameUpdatedHandler handler) {
		onGameUpdated += handler;
	}
	
	public void OnGiftAvailable(GiftAvailableHandler handler, bool include = true) {
		if (include) {
			onGiftAvailable += handler;
		} else {
			onGiftAvailable -= handler;
		}
	}

	public void OnGiftFinished(GiftFinishedHandler handler, bool include = true) {
		if (include) {
			onGiftFinished += handler;
		} else {
			onGiftFinished -= handler;
		}
	}
	
	public void OnGiftSend(GiftSendHandler handler) {
		onGiftSend += handler;
	}
	
	/// <summary>
	/// Like the other events without an include flag, this only adds, and listeners stay until
	/// Reset.
	/// </summary>
	public void OnQuestFinished(QuestFinishedHandler handler) {
		onQuestFinished += handler;
	}
	
	public void OnKeycodeEntered(KeycodeEnteredHandler handler) {
		onKeycodeEntered += handler;
	}
	
	public void OnPlanetEliminated(PlanetEliminatedHandler handler) {
		onPlanetEliminated += handler;
	}
	
	public void OnScoreReached(ScoreReachedHandler handler) {
		onScoreReached += handler;
	}
	
	public void OnStageReached(StageReachedHandler handler) {
		onStageReached += handler;
	}
	
	public void OnVideoFinished(VideoFinishedHandler handler, bool include = true) {
		if (include) {
			onVideoFinished += handler;
		} else {
			onVideoFinished -= handler;
		}
	}

	// Dispatch
	public void OnAchievementFinished() {
		// Invoked without a null check, which relies on Reset having put a no-op handler in the
		// field; removing a subscriber does not take that no-op away. Listeners run in the order
		// they were added, after the no-op.
		onAchievementFinished();
	}
	
	public void OnComboReached(ulong amount) {
		onComboReached(amount);
	}
	
	public void OnEnemyBeat(ulong amount) {
		onEnemyBeat(amount);
	}
	
	public void OnEscapeAction() {
		// Only the escape event can be null, because Reset clears it and OnEscapeAction can set it
		// to null, so it alone is checked before the call.
		if (onEscapeAction != null) {
			onEscapeAction();
		}
	}

	/// <summary>
	/// The arguments go unchanged to each listener in turn, and an exception in one listener stops
	/// the ones after it.
	/// </summary>
	public void OnGachaAvailable(bool available, ulong times) {
		onGachaAvailable(available, times);
	}
	public void OnGameFinished() {
		onGameFinished();
	}
	
	public void OnGameUpdated() {
		onGameUpdated();
	}
	
	public void OnGiftAvailable(bool available, DateTime remaining) {
		onGiftAvailable(available, remaining);
	}

	public void OnGiftFinished(ulong amount, bool reminder) {
		onGiftFinished(amount, reminder);
	}
	
	public void OnGiftSend() {
		onGiftSend();
	}
	
	public void OnQuestFinished() {
		onQuestFinished();
	}
	
	public void OnKeycodeEntered(string keycode) {
		onKeycodeEntered(keycode);
	}
	
	public void OnPlanetEliminated(UnitColor color, ulong amount) {
		onPlanetEliminated(color, amount);
	}

	public void OnScoreReached(ulong amount) {
		onScoreReached(amount);
	}

	public void OnStageReached(ulong amount) {
		onStageReached(amount);
	}
	
	public void OnVideoFinished(ulong amount) {
		onVideoFinished(amount);
	}
	
	// Types definition
	public delegate void AchievementFinishedHandler();
	public delegate void ComboReachedHandler(ulong amount);
	public delegate void EnemyBeatHandler(ulong amount);
	public delegate void EscapeActionHandler();
	public delegate void GachaAvailableHandler(bool available, ulong times);
	public delegate void GameFinishedHandler();
	public delegate void GameUpdatedHandler();
	public delegate void GiftAvailableHandler(bool available, DateTime remaining);
	public delegate void GiftFinishedHandler(ulong amount, bool reminder);
	public delegate void GiftSendHandler();
	public delegate void KeycodeEnteredHandler(string keycode);
	public delegate void PlanetEliminatedHandler(UnitColor color, ulong amount);
	public delegate void QuestFinishedHandler();
	public delegate void ScoreReachedHandler(ulong amount);
	public delegate void StageReachedHandler(ulong amount);
	public delegate void VideoFinishedHandler(ulong amount);
	
	// Implementations
	public override void Reset() {
		// Each multicast field starts from a no-op Delegate.Empty handler matched to its
		// signature, so dispatch works with no listeners. Reset also drops every earlier
		// subscriber.
		onAchievementFinished = new AchievementFinishedHandler(Delegate.Empty);
		onComboReached = new ComboReachedHandler(Delegate.Empty<ulong>);
		onEnemyBeat = new EnemyBeatHandler(Delegate.Empty<ulong>);
		// The escape event starts with no handler instead, and its dispatch checks for null.
		onEscapeAction = null;
		onGachaAvailable = new GachaAvailableHandler(Delegate.Empty<bool, ulong>);
		onGameFinished = new GameFinishedHandler(Delegate.Empty);
		onGameUpdated = new GameUpdatedHandler(Delegate.Empty);
		onGiftAvailable = new GiftAvailableHandler(Delegate.Empty<bool, DateTime>);
		onGiftFinished = new GiftFinishedHandler(Delegate.Empty<ulong, bool>);
		onGiftSend = new GiftSendHandler(Delegate.Empty);
		onKeycodeEntered = new KeycodeEnteredHandler(Delegate.Empty<string>);
		onPlanetEliminated = new PlanetEliminatedHandler(Delegate.Empty<UnitColor, ulong>);
		onQuestFinished = new QuestFinishedHandler(Delegate.Empty);
		onScoreReached = new ScoreReachedHandler(Delegate.Empty<ulong>);
		onStageReached = new StageReachedHandler(Delegate.Empty<ulong>);
		onVideoFinished = new VideoFinishedHandler(Delegate.Empty<ulong>);
	}
}
