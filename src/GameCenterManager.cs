/*
 * Connects the game to Google Play Games through Unity's Social API for sign-in, the achievements
 * screen and achievement reports. Start must run first: it keeps the MonoBehaviour that hosts
 * every coroutine and creates a one-boolean file recording whether the last sign-in succeeded,
 * which Authenticate reads before automatic attempts. Show and Report wait on IsAuthenticated
 * before acting, and the Check methods compare counts with settings thresholds to report
 * achievements.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

// The game center manager
public class GameCenterManager : Manager<GameCenterManager> {
	// Members
	protected bool authenticated;
	protected MonoBehaviour instance;

	// Constructor
	public GameCenterManager() {
	}
	
	// Start
	public void Start(MonoBehaviour instance) {
		this.instance = instance;

		// On first run the file is created holding false, so automatic sign-in is skipped until an
		// interactive one succeeds.
		if (!ExistsGPGSState()) {
			SaveGPGSState(false);
		}

		// Enable GPGS API
		GooglePlayGames.PlayGamesPlatform.Activate();
	}
	
	// Authenticate
	public void Authenticate(bool auto, AccountAuthenticatedHandler handler = null) {
		bool hasPermission = LoadGPGSState();
		this.authenticated = false;
		// An automatic call proceeds only when the saved flag is true; otherwise nothing happens.
		// Clearing the flag first keeps IsAuthenticated false while a sign-in is pending.
		if (!auto || hasPermission) {
			(Social.localUser).Authenticate ((bool authenticated) => {
				if (authenticated) {
					// Received the success event, before the handler, which may ask for it
					this.authenticated = true;

					if (handler != null) {
						handler (true);
					}
					
					// Save permission state
					SaveGPGSState (true);
				} else {
					// A failure stores false, so later automatic attempts are skipped until the
					// player signs in by hand.
					if (handler != null) {
						handler (false);
					}

					// Save permission state
					SaveGPGSState (false);

					Debug.Log ("GameCenterManager.Start: Failed to authenticate");
				}
			});
		}
	}

	// Sign out
	public void Signout() {
		authenticated = false;
		SaveGPGSState (false);
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
	}
	
	// Show
	public void Show() {
		Show(new AchievementClosedHandler(Delegate.Empty));
	}
	
	public void Show(AchievementClosedHandler handler) {
		// If not signed in, an interactive sign-in starts, and the chained steps hold the
		// achievements screen back on IsAuthenticated.
		if (!IsAuthenticated ()) {
			Authenticate(false);
		}

		instance.StartCoroutine(Coroutine.Chain(instance,
			Coroutine.Until(() => {
				return IsAuthenticated();
			}, true),
			Coroutine.Do(() => {
				GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI((GooglePlayGames.BasicApi.UIStatus status) => {
					handler();
				});
			})
		));
	}

	// Query the current state
	public bool IsAuthenticated() {
		// True only when the local flag, the plugin and its local user all report sign-in.
		return authenticated && 
			GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() && 
				GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated;
	}
	
	// Report
	protected void Report(string achievement, double progress, AchievementReportedHandler handler = null) {
		// Any positive progress is raised to full completion, so 40 becomes 100, while zero or
		// negative values are reported as given.
		if (progress > 0) {
			progress = 100.0;
		}
		
		instance.StartCoroutine(Coroutine.Chain(instance,
			Coroutine.Until(() => {
				return IsAuthenticated();
			}, true),
			Coroutine.Do(() => {
				Social.ReportProgress(achievement, progress, (bool success) => {
					if (handler != null) {
						handler (success);
					}
				});
			}),
			Coroutine.Do(() => {
				// This step follows the report call, not its callback, so the log says nothing
				// about success.
				Debug.Log(string.Format("GameCenterManager.Report: id = {0}, progress = {1}", achievement, progress));
			})
		));
	}

	// GPGS state saving
	protected void SaveGPGSState(bool state) {
		using (BinaryWriter writer = new BinaryWriter(File.Open(string.Format("{0}/{1}", Game.persistentDataPath, "hea16.gpgs"), FileMode.Create))) {
			writer.Write(state);
		}
	}

	// GPGS state loading
	protected bool LoadGPGSState() {
		if (!ExistsGPGSState ()) {
			return false;
		}
		using (BinaryReader reader = new BinaryReader(File.Open(string.Format("{0}/{1}", Game.persistentDataPath, "hea16.gpgs"), FileMode.Open))) {
			return reader.ReadBoolean();
		}
	}

	// GPGS State exist
	protected bool ExistsGPGSState() {
		return File.Exists(string.Format("{0}/{1}", Game.persistentDataPath, "hea16.gpgs"));	
	}

	// Check achievement condition
	public void Check(GameCenterAchievementMethod method, int currentValue = 0) {
		// Example: with a threshold of 10 from settings, a value of 12 reports the achievement at
		// 100 and a value of 9 reports nothing.
		if (currentValue >= Settings<GameCenterSettings>.Instance.GetAchievementCondition (method)) {
			Report (Settings<GameCenterSettings>.Instance.GetAchievementId (method), 100, null);
		}
	}

	public void CheckStage(int stageIdx) {
		// Stage is divisible by 5
		if (Manager<BattleManager>.Instance.Stage.GetStageOrder () % 5 == 0) {
			Report (Settings<GameCenterSettings>.Instance.GetStageAchievementId (stageIdx), 100);
		}
	}

	public void CheckCharacter(uint characterId) {
		CheckTeamCollect(Settings<GameCenterSettings>.Instance.GetTeamIds(characterId));
		CheckCharactersLevel();
	}

	public void CheckExistAchievement() {
		CheckAllTeamCollect();
		CheckCharactersLevel();
	}

	// Update record achievement
	public void UpdateRecordAchievement(GameCenterAchievementMethod method, ulong change) {
		ulong recordKey = Settings<GameCenterSettings>.Instance.GetRecordKey (method);
		Dictionary<ulong, ulong> records = Manager<DataManager>.Instance.GameServiceAchievements;
		// Keys missing from the saved records are ignored. Otherwise the count grows, is checked,
		// and the dictionary is assigned back through the property so its setter runs.
		if (records.ContainsKey (recordKey)) {
			records [recordKey] += change;
			Check (method, (int)records [recordKey]);
			Manager<DataManager>.Instance.GameServiceAchievements = records;
		}
	}

	// Reset achievements
	public void ResetAllAchievements() {
		Debug.Log ("Only GameCenter is supported.");
	}

	// Types definition
	public delegate void AccountAuthenticatedHandler(bool success);
	public delegate void AchievementClosedHandler();
	public delegate void AchievementReportedHandler(bool success);
	
	// Implements
	public override void Reset() {
		authenticated = false;
		instance = null;
	}


	public void CheckAllTeamCollect() {
		GameCenterTeamAchievement[] gameCenterTeamAchievements = Settings<GameCenterSettings>.Instance.GetTeamAchievementLists();
		foreach(GameCenterTeamAchievement teamData in gameCenterTeamAchievements) {
			CheckTeamCollect(teamData);
		}
	}

	protected void CheckTeamCollect(GameCenterTeamAchievement teamData) {
		// Any listed unit at level zero or below ends the check. Check then gets 0, which reports
		// only if the threshold is at most 0.
		for (int i = 0; i < teamData.teamIds.Length; ++ i) {
			if (Manager<UnitManager>.Instance.Get(teamData.teamIds[i]).Level <= 0) {
				return;
			}
		}
		Check (teamData.achievementMethod, 0);
	}

	protected void CheckCharactersLevel() {
		int totalLevelCount = 0;
		// Sums the levels of all characters in settings; an empty id back from
		// GetTeamLevelAchievementId means no achievement matches that total.
		Settings<CharacterSettings>.Instance.EachCharacterEntity((CharacterModel model) => {
			totalLevelCount += model.Level;
		});
		string achievementId = Settings<GameCenterSettings>.Instance.GetTeamLevelAchievementId(totalLevelCount);
		if (achievementId.Length > 0) {
			Report (achievementId, 100);
		}
	}
}
