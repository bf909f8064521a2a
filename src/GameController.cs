using UnityEngine;
using Elnedor.Unity.Notifications;
using Elnedor.Unity.Advertisements;

/// <summary>Provides game initialization management functions.</summary>
public class GameController : MonoBehaviour
{
	#region Variables
	/// <summary>Denotes whether the game is loaded or not.</summary>
	protected bool isGameLoaded;
	#endregion

	#region Methods

	// Below is MonoBehaviour ------

	/// <summary>Unity callback function that is called when script is loaded.</summary>
	protected void Awake()
	{
		#region Initialize.

		// Declare variables to store game status.
		bool reminder = false;

		// Initialize to false.
		this.isGameLoaded = false;

		// Turn off Multi-Touch Setting.
		Input.multiTouchEnabled = false;

		// Initialize game.
		this.InitializeAdvertisements();
		// Each Initialize call subscribes to DataManager events, so they must run in Awake before
		// Load fires those events after the splash scene.
		this.InitializeGifts();
		this.InitializeQuests();

		// Set callbacks.
		Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) =>
		{
			// Prepare Holder.
			var recordData = Settings<GameCenterSettings>.Instance.GetRecordData();
			// Registered after InitializeAdvertisements, InitializeGifts and InitializeQuests, so
			// it runs after their holder callbacks in subscription order.
			foreach(var row in recordData)
			{
				// Every achievement key gets a zero entry. Add throws on a duplicate key, so
				// record data must not repeat an achievementKey.
				holder.gameServiceAchievements.Add(row.achievementKey, 0);
			}
			// for restart.
			if(restart)
			{
				// Prepare Manager.
				var achievements = new System.Collections.Generic.Dictionary<ulong, ulong>(recordData.Length);
				foreach(var row in recordData)
				{
					// Fills a separate dictionary with the same keys. CheckEnemyBeat and
					// CheckPlanet index this collection directly, so every key they look up must
					// be present here.
					achievements.Add(row.achievementKey, 0);
				}
				// Replaced only on restart; a loaded game keeps its stored achievement progress.
				Manager<DataManager>.Instance.GameServiceAchievements = achievements;
			}
		};

		// Set game controls.
		Manager<EventManager>.Instance.OnGameUpdated(() =>
		{
			// Update none game related functions.
			if(this.isGameLoaded)
			{
				// Update Gacha.
				{
					// Gacha state is pushed every frame once loaded, so listeners always see the
					// current lightening count without a separate change event.
					var lightenings = Manager<DataManager>.Instance.Lightenings;
					Manager<EventManager>.Instance.OnGachaAvailable
					(
						Settings<GachaSettings>.Instance.IsGachaDrawable(lightenings),
						Settings<GachaSettings>.Instance.GetAvailableTimes(lightenings)
					);
				}
				// Update Gift.
				Manager<EventManager>.Instance.OnGiftAvailable(this.GetNextGiftRemainingTicks() <= 0, new System.DateTime(this.GetNextGiftRemainingTicks()));

				// Update Reminder.
				if(reminder != Manager<DataManager>.Instance.Reminder)
				{
					// The local copy starts at false, so a saved Reminder of true triggers one
					// scheduling on the first loaded frame; after that scheduling runs only when
					// the setting flips.
					reminder = Manager<DataManager>.Instance.Reminder;
					// Runs each time the flag changes, including to false, so that
					// ScheduleGiftReminder clears pending notifications when reminders are turned
					// off.
					this.ScheduleGiftReminder();
				}
			}
		});

		#endregion
	}

	/// <summary>Unity callback function that is called at first frame after Awake.</summary>
	protected void Start()
	{
		#region Initialize.

		// Prepare advertisements.
		Elnedor.Unity.Advertisements.Manager.Initialize(new UnityAdsAdapter());
		// Add interstitial advertisements.
		Settings<AdvertisementSettings>.Instance.EachAdvertisementMapping((name, placement) =>
		{
			// Add advertisement.
			var ad = new InterstitialAdvertisement(name, null);
			// The shop, reward and double lookups below return only what this loop registers, so
			// those handlers attach only to placements in the mapping.
			Manager<AdvertisementManager>.Instance.Register(placement, ad);
			// Preload advertisement.
			this.StartCoroutine(ad.Load());
		});
		// Add callbacks for shop advertisements.
		var shopAdvertisement = Manager<AdvertisementManager>.Instance[Placement.Shop];
		// A placement missing from the mapping gives null here and is skipped, so no reward
		// handler is attached for it.
		if(shopAdvertisement != null) shopAdvertisement.OnFinished += this.OnShopAdvertisement;
		// Add callbacks for reward advertisements.
		var rewardAdvertisement = Manager<AdvertisementManager>.Instance[Placement.Reward];
		// Shares the grant logic with the shop handler: a random amount from Minimum to Maximum
		// inclusive, because the float upper bound gets +1 before truncation.
		if(rewardAdvertisement != null) rewardAdvertisement.OnFinished += this.OnRewardAdvertisement;
		// Add callbacks for double advertisements.
		var doubleAdvertisement = Manager<AdvertisementManager>.Instance[Placement.Double];
		// Grants the current round's lightenings again instead of a random amount.
		if(doubleAdvertisement != null) doubleAdvertisement.OnFinished += this.OnDoubleAdvertisement;

		// Set callbacks.
		Manager<DataManager>.Instance.OnLighteningChange += (lightenings) =>
		{
			// Reached on every lightening change.
			Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().Refresh(lightenings);
		};

		// Register gift callbacks.
		Manager<EventManager>.Instance.OnGiftSend(this.OnGiftSend);
		// Register quest callbacks.
		Manager<EventManager>.Instance.OnQuestFinished(this.OnQuestFinished);

		// Unmark as abandoned when user enters battle scene (not when the pause menu leaves to it).
		Manager<SceneManager>.Instance.OnEnter(Scene.Battle, entering => { if (entering) Manager<BattleManager>.Instance.UnmarkGameAbandoned(); });

		// Mark as check progress.
		Manager<SceneManager>.Instance.OnEnter(Scene.Main, _ =>
		{
			// Achievement check runs before the ally progress check so that CheckAllyProgress
			// reads the latest values, and Save afterwards persists any raised Collected counts.
			Manager<GameCenterManager>.Instance.CheckExistAchievement();
			// CheckAllyProgress indexes GameServiceAchievements by key and throws if a key is
			// absent.
			this.CheckAllyProgress();
			Manager<DataManager>.Instance.Save();
		});

		// Start game by finished to splash.
		Manager<SceneManager>.Instance.OnLeave(Scene.Splash, _ =>
		{
			// Change isGameLoaded flags.
			this.isGameLoaded = true;
			// The flag is set before Load, so the per-frame update can already run Gacha and gift
			// logic on the frame after the splash scene ends.
			this.Load();
			// Years achievements first check.
			Manager<GameCenterManager>.Instance.UpdateRecordAchievement(GameCenterAchievementMethod.ThankyouforPlaying, 1);
		});

		#endregion
	}

	/// <summary>Unity callback function that is called every frame.</summary>
	protected void Update()
	{
		// Update events.
		Manager<EventManager>.Instance.OnGameUpdated();
	}

	/// <summary>Load all game data.</summary>
	protected void Load()
	{
		// Get current timestamp.
		var now = (ulong)System.DateTime.UtcNow.Ticks;

		// Check if game data exists.
		if(Manager<DataManager>.Instance.Exists())
		{
			// Load game from file.
			Manager<DataManager>.Instance.Load();
		}
		else
		{
			// Restart game.
			Manager<DataManager>.Instance.Restart();

			// Set first play timestamp.
			Manager<DataManager>.Instance.FirstPlayTimestamp = now;

			// Record registration completion.
			Manager<AnalyticsManager>.Instance.CompletedRegistration();
		}

		// Handle debug settings.
		if(Settings<DebugSettings>.Instance.Enabled)
		{
			// Debug settings overwrite both tutorial flags after load or restart, and before the
			// Save below, so the override is persisted.
			Manager<DataManager>.Instance.ShowBattleTutorial = Settings<DebugSettings>.Instance.Tutorial;
			Manager<DataManager>.Instance.ShowCharacterTutorial = Settings<DebugSettings>.Instance.Tutorial;
			Manager<ResourceManager>.Instance.Load<GameDebuggerRenderer>().Setup();
		}

		// Set last open timestamp.
		Manager<DataManager>.Instance.LastOpenTimestamp = now;

		// Save game.
		Manager<DataManager>.Instance.Save();


		// Mute the command of BGM.
		Manager<AudioManager>.Instance.MusicMute = Manager<DataManager>.Instance.MusicMute;

		// Mute the command of SE.
		Manager<AudioManager>.Instance.SoundMute = Manager<DataManager>.Instance.SoundMute;

		// Initialize using Locale.
		Settings<LocaleSettings>.Instance.Locale = Manager<DataManager>.Instance.Language;

		// Init giphy timeout.
		Manager<RecorderManager>.Instance.GiphyUploadTimeout = Settings<GameSettings>.Instance.GiphyUploadTimeout;
	}

	/// <summary>Called when it initializes advertisements.</summary>
	protected void InitializeAdvertisements()
	{
		// Set callbacks.
		Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) =>
		{
			// Prepare Holder.
			holder.advertisementWatchedTimestamps = new System.Collections.Generic.List<ulong>();
			// Prepare Manager.
			if(restart)
			{
				// The holder list is ulong and the manager list is long. Only the manager list
				// stores real ticks; the holder stores zero placeholders.
				Manager<DataManager>.Instance.AdvertisementWatchedTimestamps = new System.Collections.Generic.List<long>();
			}
		};
		// Unlike the holder callback, this has no restart check and runs on every load.
		Manager<DataManager>.Instance.OnGameLoaded += (holder) =>
		{
			// Prepare timestamps.
			for(ulong index = 0; index < Manager<DataManager>.Instance.AdvertisementWatchedCount; ++index)
			{
				// Rebuilds one zero placeholder per recorded watch, so the holder's list length
				// matches AdvertisementWatchedCount after loading.
				holder.advertisementWatchedTimestamps.Add(0);
			}
		};
	}

	/// <summary>Called when it initializes gifts.</summary>
	protected void InitializeGifts()
	{
		// Set callbacks.
		Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) =>
		{
			// Prepare Holder.
			holder.giftReceivedTimestamps = new System.Collections.Generic.List<ulong>();
			// Prepare Manager.
			if(restart)
			{
				Manager<DataManager>.Instance.GiftReceivedTimestamps = new System.Collections.Generic.List<long>();
			}
		};
		Manager<DataManager>.Instance.OnGameLoaded += (holder) =>
		{
			// Set timestamps.
			for(ulong index = 0; index < Manager<DataManager>.Instance.GiftReceivedCount; ++index)
			{
				// One placeholder per received gift, keeping the holder length equal to
				// GiftReceivedCount.
				holder.giftReceivedTimestamps.Add(0);
			}
		};
	}

	/// <summary>Called when it initializes quests.</summary>
	protected void InitializeQuests()
	{
		// Set callbacks.
		Manager<DataManager>.Instance.OnHolderInitialization += (holder, restart) =>
		{
			// Prepare Holder.
			holder.questFinishedTimestamps = new System.Collections.Generic.List<ulong>();
			// Prepare Manager.
			if(restart)
			{
				Manager<DataManager>.Instance.QuestFinishedTimestamps = new System.Collections.Generic.List<long>();
			}
		};
		Manager<DataManager>.Instance.OnGameLoaded += (holder) =>
		{
			// Set timestamps.
			for(ulong index = 0; index < Manager<DataManager>.Instance.QuestFinishedCount; ++index)
			{
				// One placeholder per finished quest, keeping the holder length equal to
				// QuestFinishedCount.
				holder.questFinishedTimestamps.Add(0);
			}
		};
	}

	/// <summary>Triggered when gift had been sent.</summary>
	protected void OnGiftSend()
	{
		// Get gift timestamps.
		var giftReceivedTimestamps = Manager<DataManager>.Instance.GiftReceivedTimestamps;
		// Get gift bolts depending on the next gift index.
		var gotLightenings =
			(ulong)UnityEngine.Random.Range
			(
				(float)Settings<GiftSettings>.Instance.GetMinimumLightings(Settings<GiftSettings>.Instance.GetNextIndex(giftReceivedTimestamps.Count)),
				(float)(Settings<GiftSettings>.Instance.GetMaximumLightings(Settings<GiftSettings>.Instance.GetNextIndex(giftReceivedTimestamps.Count)) + 1)
			);
		// Notify gift finished.
		Manager<EventManager>.Instance.OnGiftFinished(gotLightenings, giftReceivedTimestamps.Count == 0);
		// Add timestamp.
		giftReceivedTimestamps.Add(System.DateTime.UtcNow.Ticks);


		// Update current status.
		Manager<DataManager>.Instance.Update((holder) => { holder.giftReceivedTimestamps.Add(0); });

		// Add new bolts.
		Manager<DataManager>.Instance.FreeLightenings += gotLightenings;
		// Save the timestamp.
		Manager<DataManager>.Instance.GiftReceivedTimestamps = giftReceivedTimestamps;
		// Save count.
		Manager<DataManager>.Instance.GiftReceivedCount++;
		// Save game.
		Manager<DataManager>.Instance.Save();
		// Schedule the gift reminder.
		this.ScheduleGiftReminder();
	}

	/// <summary>Triggered when shop advertisement finished.</summary>
	protected void OnShopAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement)
	{
		// Get advertisement timestamps.
		var advertisementWatchedTimestamps = Manager<DataManager>.Instance.AdvertisementWatchedTimestamps;
		// Get advertisement bolts.
		var gotLightenings =
			(ulong)UnityEngine.Random.Range((float)Settings<AdvertisementSettings>.Instance.MinimumLightings, (float)(Settings<AdvertisementSettings>.Instance.MaximumLightings + 1));
		// Only watched advertisement.
		Manager<EventManager>.Instance.OnVideoFinished(gotLightenings);


		// Add timestamp.
		advertisementWatchedTimestamps.Add(System.DateTime.UtcNow.Ticks);


		// Update current status.
		Manager<DataManager>.Instance.Update((holder) => { holder.advertisementWatchedTimestamps.Add(0); });

		// Add new bolts.
		Manager<DataManager>.Instance.FreeLightenings += gotLightenings;
		// Save the timestamp.
		Manager<DataManager>.Instance.AdvertisementWatchedTimestamps = advertisementWatchedTimestamps;
		// Save count.
		Manager<DataManager>.Instance.AdvertisementWatchedCount++;
		// Save game.
		Manager<DataManager>.Instance.Save();
	}

	/// <summary>Triggered when reward advertisement finished.</summary>
	protected void OnRewardAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement)
	{
		// Get advertisement timestamps.
		var advertisementWatchedTimestamps = Manager<DataManager>.Instance.AdvertisementWatchedTimestamps;
		// Get advertisement bolts.
		var gotLightenings =
			(ulong)UnityEngine.Random.Range((float)Settings<AdvertisementSettings>.Instance.MinimumLightings, (float)(Settings<AdvertisementSettings>.Instance.MaximumLightings + 1));
		// Only watched advertisement.
		Manager<EventManager>.Instance.OnVideoFinished(gotLightenings);


		// Add timestamp.
		advertisementWatchedTimestamps.Add(System.DateTime.UtcNow.Ticks);


		// Update current status.
		Manager<DataManager>.Instance.Update((holder) => { holder.advertisementWatchedTimestamps.Add(0); });

		// Add new bolts.
		Manager<DataManager>.Instance.FreeLightenings += gotLightenings;
		// Save the timestamp.
		Manager<DataManager>.Instance.AdvertisementWatchedTimestamps = advertisementWatchedTimestamps;
		// Save count.
		Manager<DataManager>.Instance.AdvertisementWatchedCount++;
		// Save game.
		Manager<DataManager>.Instance.Save();
	}

	/// <summary>Triggered when double advertisement finished.</summary>
	protected void OnDoubleAdvertisement(Elnedor.Unity.Advertisements.Advertisement advertisement)
	{
		// Get advertisement timestamps.
		var advertisementWatchedTimestamps = Manager<DataManager>.Instance.AdvertisementWatchedTimestamps;
		// Get advertisement bolts from the current round.
		var gotLightenings = Manager<DataManager>.Instance.RoundLightenings;
		// Only watched advertisement.
		Manager<EventManager>.Instance.OnVideoFinished(gotLightenings);


		// Add timestamp.
		advertisementWatchedTimestamps.Add(System.DateTime.UtcNow.Ticks);


		// Update current status.
		Manager<DataManager>.Instance.Update((holder) => { holder.advertisementWatchedTimestamps.Add(0); });

		// Add new bolts.
		Manager<DataManager>.Instance.FreeLightenings += gotLightenings;
		// Save the timestamp.
		Manager<DataManager>.Instance.AdvertisementWatchedTimestamps = advertisementWatchedTimestamps;
		// Save count.
		Manager<DataManager>.Instance.AdvertisementWatchedCount++;
		// Save game.
		Manager<DataManager>.Instance.Save();
	}

	/// <summary>Triggered when quest had been finished.</summary>
	protected void OnQuestFinished()
	{
		// Get quest timestamps.
		var questFinishedTimestamps = Manager<DataManager>.Instance.QuestFinishedTimestamps;
		// Get quest bolts.
		var gotLightenings = Manager<QuestManager>.Instance.Quest.Bolts;

		// Add timestamp.
		questFinishedTimestamps.Add(System.DateTime.UtcNow.Ticks);


		// Update current status.
		Manager<DataManager>.Instance.Update((holder) => { holder.questFinishedTimestamps.Add(0); });

		// Add new bolts.
		Manager<DataManager>.Instance.FreeLightenings += gotLightenings;
		// Save the timestamp.
		Manager<DataManager>.Instance.QuestFinishedTimestamps = questFinishedTimestamps;
		// Save count.
		Manager<DataManager>.Instance.QuestFinishedCount++;
		// Save game.
		Manager<DataManager>.Instance.Save();
	}

	/// <summary>Schedule the gift reminder.</summary>
	protected void ScheduleGiftReminder()
	{
		// Clear all notifications.
		Elnedor.Unity.Utilities.Singleton<LocalNotificationManager>.Instance.Clear();

		// Schedule notifications if it's enabled.
		if(Manager<DataManager>.Instance.Reminder)
		{
			// Get remaining of gift notification.
			var remaining = this.GetNextGiftRemainingTicks();
			// Schedule gift notification.
			if(remaining > 0)
			{
				// Only reached when remaining is positive; TotalSeconds is truncated by the int
				// cast, so the notification can fire up to one second early.
				var remainingTime = new System.TimeSpan(remaining);
				Elnedor.Unity.Utilities.Singleton<LocalNotificationManager>.Instance.Schedule
				(
					Settings<LocaleSettings>.Instance.GetDialogText("giftNotificationTitle"),
					Settings<LocaleSettings>.Instance.GetDialogText("giftNotificationContent"),
					(int)remainingTime.TotalSeconds
				);
			}
		}
	}

	/// <summary>Gets next gift remaining of ticks.</summary>
	/// <return>The remaining of ticks.</return>
	protected long GetNextGiftRemainingTicks()
	{
		// Clamped at zero so callers can test "<= 0" for availability and never receive a negative
		// span.
		return System.Math.Max(0, GetNextGiftAvailableTicks() - System.DateTime.UtcNow.Ticks);
	}

	/// <summary>Gets next gift available of ticks.</summary>
	/// <return>The available ticks.</return>
	protected long GetNextGiftAvailableTicks()
	{
		// Get the received timestamps of gifts.
		var receivedTimestamps = Manager<DataManager>.Instance.GiftReceivedTimestamps;
		// Calculate interval based on gift index.
		var deltaTime = Settings<GiftSettings>.Instance.GetInterval(Settings<GiftSettings>.Instance.GetNextIndex(receivedTimestamps.Count));
		// Calculate remaining tick.
		var remainingTicks = deltaTime * System.TimeSpan.TicksPerSecond;
		// Gets the remaining time since last gift is available.
		if(receivedTimestamps.Count == 0)
		{
			// With no gift received yet, the interval is measured from the first play.
			return (long)Manager<DataManager>.Instance.FirstPlayTimestamp + remainingTicks;
		}
		// Interval is measured from the most recent receive time, so the gift becomes available
		// that many seconds after the last one. Example: last received at T, interval 3600 s gives
		// T + 3600 * 10,000,000 ticks.
		return receivedTimestamps[receivedTimestamps.Count - 1] + remainingTicks;
	}

	/// <summary>Check current ally progress.</summary>
	protected void CheckAllyProgress()
	{
		// Both checks only raise Collected through Math.Max and never lower it.
		this.CheckEnemyBeat();
		this.CheckAllyPlanet();
	}

	/// <summary>Check the enemy achievement status.</summary>
	protected void CheckEnemyBeat()
	{
		// Find target data.
		ulong achievementKey = 0;
		// If several rows match, the last one wins. With no match the key stays 0, and the lookup
		// below throws unless 0 is a stored key.
		foreach(var row in Settings<GameCenterSettings>.Instance.GetRecordData())
		{
			if(row.achievementMethod == GameCenterAchievementMethod.MonsterKiller)
			{
				achievementKey = row.achievementKey;
			}
		}
		// A missing key throws KeyNotFoundException, because the indexer is used rather than
		// TryGetValue.
		var progress = Manager<DataManager>.Instance.GameServiceAchievements[achievementKey];
		// Apply character progress.
		Settings<CharacterSettings>.Instance.EachCharacterEntity((model) =>
		{
			if(model.GetAcquisitionMethod() == AcquisitionMethod.Beat)
			{
				// Progress can only raise the collected count; a lower progress value leaves it
				// unchanged.
				model.Collected = System.Math.Max(model.Collected, progress);
			}
		});
	}

	/// <summary>Check the planet status.</summary>
	protected void CheckAllyPlanet()
	{
		// The four colour achievements are handled independently; a colour absent from record data
		// is skipped without error.
		this.CheckPlanet(GameCenterAchievementMethod.RedLovers);
		this.CheckPlanet(GameCenterAchievementMethod.YellowLovers);
		this.CheckPlanet(GameCenterAchievementMethod.GreenLovers);
		this.CheckPlanet(GameCenterAchievementMethod.BlueLovers);
	}

	/// <summary>Check the planet achievement status.</summary>
	/// <param name="method">Target method.</param>
	protected void CheckPlanet(GameCenterAchievementMethod method)
	{
		// Find target data.
		GameCenterRecordAchievement achievement = null;
		// The last matching row wins if the method appears more than once.
		foreach(var row in Settings<GameCenterSettings>.Instance.GetRecordData())
		{
			if(row.achievementMethod == method)
			{
				achievement = row;
			}
		}
		// Skip if not found.
		if(achievement == null)
		{
			// Prevents the null dereference on achievement.achievementKey below.
			return;
		}
		// The key exists in record data but must also be present in the stored dictionary, or this
		// throws.
		var progress = Manager<DataManager>.Instance.GameServiceAchievements[achievement.achievementKey];
		// Apply character progress.
		Settings<CharacterSettings>.Instance.EachCharacterEntity((model) =>
		{
			// Only Planet characters whose colour matches this achievement's colour are updated.
			if(model.GetAcquisitionMethod() == AcquisitionMethod.Planet && model.Color == achievement.color)
			{
				// Never lowers an existing collected value.
				model.Collected = System.Math.Max(model.Collected, progress);
			}
		});
	}
	#endregion
}
