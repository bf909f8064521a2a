// Game class missing from the source, written from its callers: the texts, fonts and button pictures of each language.

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in English (enUS) and Traditional Chinese (zhTW), with the fonts and the
/// sign-in button pictures of each language. The language is unknown until the game sets it from
/// the save; until then texts are given in English. Texts may hold <c>$name</c> tokens that
/// <see cref="Format"/> fills in.
/// </summary>
public class LocaleSettings : ScriptableObject {

	/// <summary>
	/// A text in both languages.
	/// </summary>
	[Serializable]
	protected class LocaleText {
		public string enUS;
		public string zhTW;
	}

	/// <summary>
	/// A dialog text in both languages, found by its key.
	/// </summary>
	[Serializable]
	protected class DialogText {
		public string key;
		public string enUS;
		public string zhTW;
	}

	/// <summary>
	/// A name or description in both languages, found by an id (a character, an enemy, a quest or
	/// a team).
	/// </summary>
	[Serializable]
	protected class IdText {
		public uint id;
		public string enUS;
		public string zhTW;
	}

	protected Locale locale = Locale.Unknown;

	[SerializeField]
	protected Font enUSDefaultFont;

	[SerializeField]
	protected Font enUSTitleFont;

	[SerializeField]
	protected Font zhTWDefaultFont;

	[SerializeField]
	protected Font zhTWTitleFont;

	[SerializeField]
	protected Sprite enUSFacebookLogin;

	[SerializeField]
	protected Sprite enUSFacebookLogout;

	[SerializeField]
	protected Sprite enUSGooglePlayGamesLogin;

	[SerializeField]
	protected Sprite enUSGooglePlayGamesLogout;

	[SerializeField]
	protected Sprite zhTWFacebookLogin;

	[SerializeField]
	protected Sprite zhTWFacebookLogout;

	[SerializeField]
	protected Sprite zhTWGooglePlayGamesLogin;

	[SerializeField]
	protected Sprite zhTWGooglePlayGamesLogout;

	[SerializeField]
	protected LocaleText localeCountdownFormat = new LocaleText { enUS = "HH:mm:ss", zhTW = "HH:mm:ss" };

	[SerializeField]
	protected LocaleText localeLevelFormat = new LocaleText { enUS = "Level $level", zhTW = "等級 $level" };

	[SerializeField]
	protected LocaleText localeLevelShortFormat = new LocaleText { enUS = "Lv.$level", zhTW = "Lv.$level" };

	[SerializeField]
	protected LocaleText localeProgressFormat = new LocaleText { enUS = "$progress/$requirement", zhTW = "$progress/$requirement" };

	[SerializeField]
	protected LocaleText elementCantBarrier = new LocaleText { enUS = "Barriers can't be tapped!", zhTW = "障礙無法點擊！" };

	[SerializeField]
	protected LocaleText elementCharacterConfirm = new LocaleText { enUS = "Choose", zhTW = "選擇" };

	[SerializeField]
	protected LocaleText elementCharacterLocked = new LocaleText { enUS = "Locked", zhTW = "未解鎖" };

	[SerializeField]
	protected LocaleText elementCharacterUse = new LocaleText { enUS = "Use", zhTW = "使用" };

	[SerializeField]
	protected LocaleText elementGachaAgain = new LocaleText { enUS = "Again", zhTW = "再抽一次" };

	[SerializeField]
	protected LocaleText elementOptionOff = new LocaleText { enUS = "OFF", zhTW = "關" };

	[SerializeField]
	protected LocaleText elementOptionOn = new LocaleText { enUS = "ON", zhTW = "開" };

	[SerializeField]
	protected LocaleText elementSingleTouch = new LocaleText { enUS = "One tap at a time!", zhTW = "一次只能點一下！" };

	[SerializeField]
	protected LocaleText elementStoreWatch = new LocaleText { enUS = "Watch", zhTW = "觀看" };

	[SerializeField]
	protected LocaleText elementWindowCancel = new LocaleText { enUS = "Cancel", zhTW = "取消" };

	[SerializeField]
	protected LocaleText elementWindowClose = new LocaleText { enUS = "Close", zhTW = "關閉" };

	[SerializeField]
	protected LocaleText elementWindowConfirm = new LocaleText { enUS = "OK", zhTW = "確定" };

	[SerializeField]
	protected LocaleText elementWindowOk = new LocaleText { enUS = "OK", zhTW = "好" };

	[SerializeField]
	protected LocaleText elementWrongTempo = new LocaleText { enUS = "Off the beat!", zhTW = "沒跟上節拍！" };

	[SerializeField]
	protected LocaleText menuAbandonText = new LocaleText { enUS = "Give Up", zhTW = "放棄" };

	[SerializeField]
	protected LocaleText menuGachaText = new LocaleText { enUS = "Gacha", zhTW = "扭蛋" };

	[SerializeField]
	protected LocaleText menuGiftText = new LocaleText { enUS = "Gift", zhTW = "禮物" };

	[SerializeField]
	protected LocaleText menuRankingText = new LocaleText { enUS = "Ranking", zhTW = "排行榜" };

	[SerializeField]
	protected LocaleText menuRestartText = new LocaleText { enUS = "Restart", zhTW = "重新開始" };

	[SerializeField]
	protected LocaleText menuSettingText = new LocaleText { enUS = "Settings", zhTW = "設定" };

	[SerializeField]
	protected LocaleText modalQuestTitle = new LocaleText { enUS = "Quest", zhTW = "任務" };

	[SerializeField]
	protected LocaleText scoreMenuBolts = new LocaleText { enUS = "Bolts", zhTW = "閃電" };

	[SerializeField]
	protected LocaleText scoreMenuCombo = new LocaleText { enUS = "Max Combo", zhTW = "最高連擊" };

	[SerializeField]
	protected LocaleText scoreMenuDouble = new LocaleText { enUS = "Double Bolts", zhTW = "閃電加倍" };

	[SerializeField]
	protected LocaleText scoreMenuGacha = new LocaleText { enUS = "Gacha", zhTW = "扭蛋" };

	[SerializeField]
	protected LocaleText scoreMenuHighest = new LocaleText { enUS = "New Best!", zhTW = "新紀錄！" };

	[SerializeField]
	protected LocaleText scoreMenuQuestChange = new LocaleText { enUS = "Change Quest", zhTW = "更換任務" };

	[SerializeField]
	protected LocaleText scoreMenuQuestCountdown = new LocaleText { enUS = "Next quest $countdown", zhTW = "下個任務 $countdown" };

	[SerializeField]
	protected LocaleText scoreMenuQuestFinish = new LocaleText { enUS = "Claim Reward", zhTW = "領取獎勵" };

	[SerializeField]
	protected LocaleText scoreMenuQuestStart = new LocaleText { enUS = "New Quest", zhTW = "新任務" };

	[SerializeField]
	protected LocaleText scoreMenuRating = new LocaleText { enUS = "Rate Us", zhTW = "給我們評分" };

	[SerializeField]
	protected LocaleText scoreMenuRetry = new LocaleText { enUS = "Continue", zhTW = "繼續挑戰" };

	[SerializeField]
	protected LocaleText scoreMenuReward = new LocaleText { enUS = "Free Bolts", zhTW = "免費閃電" };

	[SerializeField]
	protected LocaleText scoreMenuScore = new LocaleText { enUS = "Best", zhTW = "最佳" };

	[SerializeField]
	protected LocaleText settingMenuAchievement = new LocaleText { enUS = "Achievements", zhTW = "成就" };

	[SerializeField]
	protected LocaleText settingMenuBonus = new LocaleText { enUS = "Log in for free bolts!", zhTW = "登入即可獲得免費閃電！" };

	[SerializeField]
	protected LocaleText settingMenuFacebook = new LocaleText { enUS = "Play with your friends", zhTW = "和朋友一起玩" };

	[SerializeField]
	protected LocaleText settingMenuGooglePlayGames = new LocaleText { enUS = "Sign in for free bolts!", zhTW = "登入即可獲得免費閃電！" };

	[SerializeField]
	protected LocaleText settingMenuLanguage = new LocaleText { enUS = "Language", zhTW = "語言" };

	[SerializeField]
	protected LocaleText settingMenuMusic = new LocaleText { enUS = "Music", zhTW = "音樂" };

	[SerializeField]
	protected LocaleText settingMenuReminder = new LocaleText { enUS = "Gift Reminder", zhTW = "禮物提醒" };

	[SerializeField]
	protected LocaleText settingMenuRestore = new LocaleText { enUS = "Restore Purchases", zhTW = "恢復購買" };

	[SerializeField]
	protected LocaleText settingMenuSound = new LocaleText { enUS = "Sound", zhTW = "音效" };

	[SerializeField]
	protected DialogText[] dialogTexts = new DialogText[] {
		new DialogText { key = "achievementHintText", enUS = "Achievement reached!", zhTW = "達成成就！" },
		new DialogText { key = "acquisitionMethodGacha", enUS = "Draw from the gacha to level up.", zhTW = "從扭蛋抽到即可升級。" },
		new DialogText { key = "acquisitionMethodPlanet", enUS = "Clear {0} planets to level up.", zhTW = "消除{0}星球即可升級。" },
		new DialogText { key = "acquisitionMethodScore", enUS = "Reach high scores to level up.", zhTW = "取得高分即可升級。" },
		new DialogText { key = "acquisitionMethodBeat", enUS = "Beat enemies to level up.", zhTW = "擊敗敵人即可升級。" },
		new DialogText { key = "acquisitionMethodCombo", enUS = "Make long combos to level up.", zhTW = "打出高連擊即可升級。" },
		new DialogText { key = "acquisitionMethodStage", enUS = "Reach far stages to level up.", zhTW = "挑戰更遠的關卡即可升級。" },
		new DialogText { key = "acquisitionMethodKeycode", enUS = "Enter its secret code to unlock.", zhTW = "輸入密碼即可解鎖。" },
		new DialogText { key = "giftNotificationTitle", enUS = "Free gift", zhTW = "免費禮物" },
		new DialogText { key = "giftNotificationContent", enUS = "Your free gift is ready!", zhTW = "你的免費禮物準備好了！" },
		new DialogText { key = "modalFacebookTitle", enUS = "Facebook", zhTW = "Facebook" },
		new DialogText { key = "modalFacebookMessage", enUS = "Log in to see your friends' scores.", zhTW = "登入即可查看朋友的分數。" },
		new DialogText { key = "modalFacebookBonus", enUS = "Log in to see your friends' scores and get free bolts!", zhTW = "登入即可查看朋友的分數並獲得免費閃電！" },
		new DialogText { key = "modalLanguageTitle", enUS = "Language", zhTW = "語言" },
		new DialogText { key = "modalSkillTitle", enUS = "Team Skill", zhTW = "隊伍技能" },
		new DialogText { key = "questHintText", enUS = "Quest complete!", zhTW = "任務完成！" },
		new DialogText { key = "scoreLevelRookie", enUS = "Rookie", zhTW = "新手" },
		new DialogText { key = "scoreLevelPilot", enUS = "Pilot", zhTW = "駕駛員" },
		new DialogText { key = "scoreLevelHero", enUS = "Space Hero", zhTW = "太空英雄" },
		new DialogText { key = "shareScoreSubject", enUS = "My score", zhTW = "我的分數" },
		new DialogText { key = "shareScoreMessageTextOnly", enUS = "I scored $score points!", zhTW = "我得到了$score分！" },
		new DialogText { key = "shareCharacterSubject", enUS = "My new friend", zhTW = "我的新夥伴" },
		new DialogText { key = "shareCharacterMessageTextOnly", enUS = "Look, $name joined my team!", zhTW = "看，$name加入了我的隊伍！" },
		new DialogText { key = "unknownCharacterName", enUS = "???", zhTW = "???" },
		new DialogText { key = "modalAbandonTitle", enUS = "Give up", zhTW = "放棄" },
		new DialogText { key = "modalAbandonMessage", enUS = "Give up this battle?", zhTW = "要放棄這場戰鬥嗎？" },
		new DialogText { key = "modalCameraPermissionTitle", enUS = "Camera", zhTW = "相機" },
		new DialogText { key = "modalCameraPermissionMessage", enUS = "Allow the camera in the settings to take your photo.", zhTW = "請在設定中允許使用相機來拍照。" },
		new DialogText { key = "modalPurchaseTitle", enUS = "Buy", zhTW = "購買" },
		new DialogText { key = "modalPurchaseMessage", enUS = "Buy this character?", zhTW = "要購買這個角色嗎？" },
		new DialogText { key = "modalReminderTitle", enUS = "Reminder", zhTW = "提醒" },
		new DialogText { key = "modalReminderMessage", enUS = "Remind you when the next gift is ready?", zhTW = "下個禮物準備好時要提醒你嗎？" },
		new DialogText { key = "modalQuitTitle", enUS = "Quit", zhTW = "離開" },
		new DialogText { key = "modalQuitMessage", enUS = "Quit the game?", zhTW = "要離開遊戲嗎？" },
		new DialogText { key = "modelLostTeamTitle", enUS = "Team skill", zhTW = "隊伍技能" },
		new DialogText { key = "modelLostTeamMessage", enUS = "Your team will lose its skill. Change anyway?", zhTW = "你的隊伍將失去技能，仍要更換嗎？" },
		new DialogText { key = "modalErrorTitle", enUS = "Error", zhTW = "錯誤" },
		new DialogText { key = "modalErrorMessage", enUS = "Something went wrong.", zhTW = "發生錯誤。" },
		new DialogText { key = "modalFBErrorTitle", enUS = "Facebook", zhTW = "Facebook" },
		new DialogText { key = "modalFBErrorMessage", enUS = "Could not connect to Facebook.", zhTW = "無法連線到Facebook。" },
		new DialogText { key = "modalRestoreTitle", enUS = "Restore", zhTW = "恢復購買" },
		new DialogText { key = "modalRestoreSuccess", enUS = "Your purchases were restored.", zhTW = "已恢復你的購買。" },
		new DialogText { key = "modalRestoreFailed", enUS = "Could not restore your purchases.", zhTW = "無法恢復你的購買。" },
		new DialogText { key = "modalStoreTitle", enUS = "Store", zhTW = "商店" },
		new DialogText { key = "modalStoreMessage", enUS = "The store is not available now.", zhTW = "商店目前無法使用。" },
	};

	[SerializeField]
	protected IdText[] characterNames = new IdText[] {
		new IdText { id = 1, enUS = "Blaze", zhTW = "烈焰" },
		new IdText { id = 2, enUS = "Sunny", zhTW = "陽陽" },
		new IdText { id = 3, enUS = "Sprout", zhTW = "小芽" },
		new IdText { id = 4, enUS = "Bubbles", zhTW = "泡泡" },
		new IdText { id = 5, enUS = "Comet", zhTW = "彗星" },
		new IdText { id = 6, enUS = "Nova", zhTW = "新星" },
		new IdText { id = 7, enUS = "Orbit", zhTW = "軌道" },
		new IdText { id = 8, enUS = "Nebula", zhTW = "星雲" },
	};

	[SerializeField]
	protected IdText[] enemyNames = new IdText[] {
		new IdText { id = 1, enUS = "Space Slime", zhTW = "太空史萊姆" },
		new IdText { id = 2, enUS = "Rock Crab", zhTW = "岩石蟹" },
		new IdText { id = 3, enUS = "Star Eater", zhTW = "吞星魔王" },
	};

	/// <summary>
	/// Colour names, indexed by <see cref="UnitColor"/>.
	/// </summary>
	[SerializeField]
	protected LocaleText[] colorNames = new LocaleText[] {
		new LocaleText { enUS = "red", zhTW = "紅色" },
		new LocaleText { enUS = "yellow", zhTW = "黃色" },
		new LocaleText { enUS = "green", zhTW = "綠色" },
		new LocaleText { enUS = "blue", zhTW = "藍色" },
	};

	[SerializeField]
	protected IdText[] questDescriptions = new IdText[] {
		new IdText { id = 1, enUS = "Clear $goal red planets in one battle ($progress/$goal)", zhTW = "在一場戰鬥中消除$goal個紅色星球（$progress/$goal）" },
		new IdText { id = 2, enUS = "Hit $goal Great beats in one battle ($progress/$goal)", zhTW = "在一場戰鬥中打出$goal次Great（$progress/$goal）" },
		new IdText { id = 3, enUS = "Clear $goal square planets in one battle ($progress/$goal)", zhTW = "在一場戰鬥中消除$goal個方形星球（$progress/$goal）" },
	};

	/// <summary>
	/// Skill names by team.
	/// </summary>
	[SerializeField]
	protected IdText[] skillNames = new IdText[] {
		new IdText { id = 0, enUS = "No Skill", zhTW = "沒有技能" },
		new IdText { id = 1, enUS = "Lucky Bolts", zhTW = "幸運閃電" },
		new IdText { id = 2, enUS = "Power Up", zhTW = "力量提升" },
	};

	/// <summary>
	/// Skill descriptions by team.
	/// </summary>
	[SerializeField]
	protected IdText[] skillDescriptions = new IdText[] {
		new IdText { id = 0, enUS = "Put four members of one team together to use its skill.", zhTW = "讓同一隊的四名成員一起上場即可使用隊伍技能。" },
		new IdText { id = 1, enUS = "Bolts appear 50% more often.", zhTW = "閃電出現的機率提高50%。" },
		new IdText { id = 2, enUS = "Attacks deal 20% more damage.", zhTW = "攻擊傷害提高20%。" },
	};

	/// <summary>
	/// Fills the text's tokens: each key of the replacements (such as <c>$level</c>) is replaced
	/// by its value.
	/// </summary>
	public static string Format(string text, IDictionary<string, string> replacements) {
		foreach (var replacement in replacements) {
			text = text.Replace(replacement.Key, replacement.Value);
		}
		return text;
	}

	/// <summary>
	/// The language of the texts; <see cref="Locale.Unknown"/> until the game sets it.
	/// </summary>
	public Locale Locale {
		get {
			return locale;
		}
		set {
			locale = value;
		}
	}

	/// <summary>
	/// Format of a remaining time, for <see cref="DateTime.ToString(string)"/>.
	/// </summary>
	public string LocaleCountdownFormat {
		get {
			return Text(localeCountdownFormat);
		}
	}

	/// <summary>
	/// Level label; fills <c>$level</c>.
	/// </summary>
	public string LocaleLevelFormat {
		get {
			return Text(localeLevelFormat);
		}
	}

	/// <summary>
	/// Short level label; fills <c>$level</c>.
	/// </summary>
	public string LocaleLevelShortFormat {
		get {
			return Text(localeLevelShortFormat);
		}
	}

	/// <summary>
	/// Level progress label; fills <c>$progress</c> and <c>$requirement</c>.
	/// </summary>
	public string LocaleProgressFormat {
		get {
			return Text(localeProgressFormat);
		}
	}

	/// <summary>
	/// Tip shown when a barrier is tapped.
	/// </summary>
	public string ElementCantBarrier {
		get {
			return Text(elementCantBarrier);
		}
	}

	/// <summary>
	/// Button that puts a character in the team.
	/// </summary>
	public string ElementCharacterConfirm {
		get {
			return Text(elementCharacterConfirm);
		}
	}

	/// <summary>
	/// Label of something that cannot be had yet (no price known).
	/// </summary>
	public string ElementCharacterLocked {
		get {
			return Text(elementCharacterLocked);
		}
	}

	/// <summary>
	/// Button that uses a character.
	/// </summary>
	public string ElementCharacterUse {
		get {
			return Text(elementCharacterUse);
		}
	}

	/// <summary>
	/// Button that draws the gacha again.
	/// </summary>
	public string ElementGachaAgain {
		get {
			return Text(elementGachaAgain);
		}
	}

	/// <summary>
	/// Label of a switch that is off.
	/// </summary>
	public string ElementOptionOff {
		get {
			return Text(elementOptionOff);
		}
	}

	/// <summary>
	/// Label of a switch that is on.
	/// </summary>
	public string ElementOptionOn {
		get {
			return Text(elementOptionOn);
		}
	}

	/// <summary>
	/// Tip shown when more than one finger taps.
	/// </summary>
	public string ElementSingleTouch {
		get {
			return Text(elementSingleTouch);
		}
	}

	/// <summary>
	/// Button that plays a video for bolts in the shop.
	/// </summary>
	public string ElementStoreWatch {
		get {
			return Text(elementStoreWatch);
		}
	}

	/// <summary>
	/// Cancel button of a window.
	/// </summary>
	public string ElementWindowCancel {
		get {
			return Text(elementWindowCancel);
		}
	}

	/// <summary>
	/// Close button of a window.
	/// </summary>
	public string ElementWindowClose {
		get {
			return Text(elementWindowClose);
		}
	}

	/// <summary>
	/// Confirm button of a window.
	/// </summary>
	public string ElementWindowConfirm {
		get {
			return Text(elementWindowConfirm);
		}
	}

	/// <summary>
	/// OK button of a message window.
	/// </summary>
	public string ElementWindowOk {
		get {
			return Text(elementWindowOk);
		}
	}

	/// <summary>
	/// Tip shown when a tap misses the beat.
	/// </summary>
	public string ElementWrongTempo {
		get {
			return Text(elementWrongTempo);
		}
	}

	/// <summary>
	/// Pause menu button that gives up the battle.
	/// </summary>
	public string MenuAbandonText {
		get {
			return Text(menuAbandonText);
		}
	}

	/// <summary>
	/// Home menu button of the gacha.
	/// </summary>
	public string MenuGachaText {
		get {
			return Text(menuGachaText);
		}
	}

	/// <summary>
	/// Home menu button of the free gift.
	/// </summary>
	public string MenuGiftText {
		get {
			return Text(menuGiftText);
		}
	}

	/// <summary>
	/// Home menu button of the ranking.
	/// </summary>
	public string MenuRankingText {
		get {
			return Text(menuRankingText);
		}
	}

	/// <summary>
	/// Pause menu button that restarts the battle.
	/// </summary>
	public string MenuRestartText {
		get {
			return Text(menuRestartText);
		}
	}

	/// <summary>
	/// Menu button of the settings.
	/// </summary>
	public string MenuSettingText {
		get {
			return Text(menuSettingText);
		}
	}

	/// <summary>
	/// Title of the quest window.
	/// </summary>
	public string ModalQuestTitle {
		get {
			return Text(modalQuestTitle);
		}
	}

	/// <summary>
	/// Results label of the bolts won.
	/// </summary>
	public string ScoreMenuBolts {
		get {
			return Text(scoreMenuBolts);
		}
	}

	/// <summary>
	/// Results label of the best combo.
	/// </summary>
	public string ScoreMenuCombo {
		get {
			return Text(scoreMenuCombo);
		}
	}

	/// <summary>
	/// Results button that doubles the bolts for a video.
	/// </summary>
	public string ScoreMenuDouble {
		get {
			return Text(scoreMenuDouble);
		}
	}

	/// <summary>
	/// Results button of the gacha.
	/// </summary>
	public string ScoreMenuGacha {
		get {
			return Text(scoreMenuGacha);
		}
	}

	/// <summary>
	/// Results title of a new best score.
	/// </summary>
	public string ScoreMenuHighest {
		get {
			return Text(scoreMenuHighest);
		}
	}

	/// <summary>
	/// Results button that changes the quest for a video.
	/// </summary>
	public string ScoreMenuQuestChange {
		get {
			return Text(scoreMenuQuestChange);
		}
	}

	/// <summary>
	/// Results button while the next quest is waited for; fills <c>$countdown</c>.
	/// </summary>
	public string ScoreMenuQuestCountdown {
		get {
			return Text(scoreMenuQuestCountdown);
		}
	}

	/// <summary>
	/// Results button that claims a finished quest.
	/// </summary>
	public string ScoreMenuQuestFinish {
		get {
			return Text(scoreMenuQuestFinish);
		}
	}

	/// <summary>
	/// Results button of a new quest.
	/// </summary>
	public string ScoreMenuQuestStart {
		get {
			return Text(scoreMenuQuestStart);
		}
	}

	/// <summary>
	/// Results button that opens the store page to rate the game.
	/// </summary>
	public string ScoreMenuRating {
		get {
			return Text(scoreMenuRating);
		}
	}

	/// <summary>
	/// Results button that continues the battle for a video.
	/// </summary>
	public string ScoreMenuRetry {
		get {
			return Text(scoreMenuRetry);
		}
	}

	/// <summary>
	/// Results button that gives bolts for a video.
	/// </summary>
	public string ScoreMenuReward {
		get {
			return Text(scoreMenuReward);
		}
	}

	/// <summary>
	/// Results title of the best score.
	/// </summary>
	public string ScoreMenuScore {
		get {
			return Text(scoreMenuScore);
		}
	}

	/// <summary>
	/// Settings row of the achievements.
	/// </summary>
	public string SettingMenuAchievement {
		get {
			return Text(settingMenuAchievement);
		}
	}

	/// <summary>
	/// Settings note of the Facebook sign-in bonus.
	/// </summary>
	public string SettingMenuBonus {
		get {
			return Text(settingMenuBonus);
		}
	}

	/// <summary>
	/// Settings note of the Facebook row.
	/// </summary>
	public string SettingMenuFacebook {
		get {
			return Text(settingMenuFacebook);
		}
	}

	/// <summary>
	/// Settings note of the Google Play Games sign-in bonus.
	/// </summary>
	public string SettingMenuGooglePlayGames {
		get {
			return Text(settingMenuGooglePlayGames);
		}
	}

	/// <summary>
	/// Settings row of the language.
	/// </summary>
	public string SettingMenuLanguage {
		get {
			return Text(settingMenuLanguage);
		}
	}

	/// <summary>
	/// Settings row of the music.
	/// </summary>
	public string SettingMenuMusic {
		get {
			return Text(settingMenuMusic);
		}
	}

	/// <summary>
	/// Settings row of the gift reminder.
	/// </summary>
	public string SettingMenuReminder {
		get {
			return Text(settingMenuReminder);
		}
	}

	/// <summary>
	/// Settings row that restores purchases.
	/// </summary>
	public string SettingMenuRestore {
		get {
			return Text(settingMenuRestore);
		}
	}

	/// <summary>
	/// Settings row of the sounds.
	/// </summary>
	public string SettingMenuSound {
		get {
			return Text(settingMenuSound);
		}
	}

	/// <summary>
	/// Picture of the Facebook log-in button.
	/// </summary>
	public Sprite SettingFacebookLogin {
		get {
			return locale == Locale.zhTW ? zhTWFacebookLogin : enUSFacebookLogin;
		}
	}

	/// <summary>
	/// Picture of the Facebook log-out button.
	/// </summary>
	public Sprite SettingFacebookLogout {
		get {
			return locale == Locale.zhTW ? zhTWFacebookLogout : enUSFacebookLogout;
		}
	}

	/// <summary>
	/// Picture of the Google Play Games sign-in button.
	/// </summary>
	public Sprite SettingGooglePlayGamesLogin {
		get {
			return locale == Locale.zhTW ? zhTWGooglePlayGamesLogin : enUSGooglePlayGamesLogin;
		}
	}

	/// <summary>
	/// Picture of the Google Play Games sign-out button.
	/// </summary>
	public Sprite SettingGooglePlayGamesLogout {
		get {
			return locale == Locale.zhTW ? zhTWGooglePlayGamesLogout : enUSGooglePlayGamesLogout;
		}
	}

	/// <summary>
	/// The dialog text of the key; the key itself when there is none.
	/// </summary>
	public string GetDialogText(string key) {
		foreach (var dialogText in dialogTexts) {
			if (dialogText.key == key) {
				return Text(dialogText.enUS, dialogText.zhTW);
			}
		}
		return key;
	}

	/// <summary>
	/// Name of the character.
	/// </summary>
	public string GetCharacterName(uint id) {
		return Text(characterNames, id);
	}

	/// <summary>
	/// Name of the enemy.
	/// </summary>
	public string GetEnemyName(uint id) {
		return Text(enemyNames, id);
	}

	/// <summary>
	/// Name of the colour, to go inside a sentence.
	/// </summary>
	public string GetColorName(UnitColor color) {
		return Text(colorNames[(int)color]);
	}

	/// <summary>
	/// Description of the quest; fills <c>$progress</c>, <c>$goal</c> and <c>$color1</c> to
	/// <c>$color4</c>.
	/// </summary>
	public string GetQuestDescription(uint id) {
		return Text(questDescriptions, id);
	}

	/// <summary>
	/// Name of the team's skill.
	/// </summary>
	public string GetSkillName(uint team) {
		return Text(skillNames, team);
	}

	/// <summary>
	/// Description of the team's skill.
	/// </summary>
	public string GetSkillDescription(uint team) {
		return Text(skillDescriptions, team);
	}

	/// <summary>
	/// The font of the language for the kind of text; English fonts for an unknown language.
	/// </summary>
	public Font GetLocaleFont(Locale locale, FontType type) {
		if (locale == Locale.zhTW) {
			return type == FontType.Title ? zhTWTitleFont : zhTWDefaultFont;
		}
		return type == FontType.Title ? enUSTitleFont : enUSDefaultFont;
	}

	protected string Text(string enUS, string zhTW) {
		return locale == Locale.zhTW ? zhTW : enUS;
	}

	protected string Text(LocaleText text) {
		return Text(text.enUS, text.zhTW);
	}

	protected string Text(IdText[] texts, uint id) {
		foreach (var text in texts) {
			if (text.id == id) {
				return Text(text.enUS, text.zhTW);
			}
		}
		return null;
	}

}
