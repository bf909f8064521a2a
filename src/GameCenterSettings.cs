// Game class missing from the source, written from its callers: the achievements of the sign-in service.

using System;
using UnityEngine;

/// <summary>
/// The achievements: the service id and the count needed for every achievement, the counted
/// achievements saved under keys, the team achievements, the stage achievements (one every five
/// stages) and the achievements for the summed levels of all characters.
/// </summary>
public class GameCenterSettings : ScriptableObject {

	/// <summary>
	/// One achievement: its id at the service and the count that earns it.
	/// </summary>
	[Serializable]
	protected class AchievementEntity {
		public GameCenterAchievementMethod method;
		public string id;
		public int condition;
	}

	[SerializeField]
	protected AchievementEntity[] achievements = new AchievementEntity[] {
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonMoon, id = "achievement_landedonmoon", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonVenus, id = "achievement_landedonvenus", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonMars, id = "achievement_landedonmars", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonMercury, id = "achievement_landedonmercury", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonSun, id = "achievement_landedonsun", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonJupiter, id = "achievement_landedonjupiter", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonSaturn, id = "achievement_landedonsaturn", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonUranus, id = "achievement_landedonuranus", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonNeptune, id = "achievement_landedonneptune", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonPluto, id = "achievement_landedonpluto", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.LandedonEarth, id = "achievement_landedonearth", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.NuclearFusion, id = "achievement_nuclearfusion", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.FortuneCat, id = "achievement_fortunecat", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.ElemenResistance, id = "achievement_elemenresistance", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.AbsoluteDefense, id = "achievement_absolutedefense", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.Extension, id = "achievement_extension", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.Workaholic, id = "achievement_workaholic", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.CallMeTheQueen, id = "achievement_callmethequeen", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.TreasureChest, id = "achievement_treasurechest", condition = 0 },
		new AchievementEntity { method = GameCenterAchievementMethod.Collected25Stars, id = "achievement_collected25stars", condition = 25 },
		new AchievementEntity { method = GameCenterAchievementMethod.Collected50Stars, id = "achievement_collected50stars", condition = 50 },
		new AchievementEntity { method = GameCenterAchievementMethod.Collected75Stars, id = "achievement_collected75stars", condition = 75 },
		new AchievementEntity { method = GameCenterAchievementMethod.Collected100Stars, id = "achievement_collected100stars", condition = 100 },
		new AchievementEntity { method = GameCenterAchievementMethod.RedLovers, id = "achievement_redlovers", condition = 500 },
		new AchievementEntity { method = GameCenterAchievementMethod.YellowLovers, id = "achievement_yellowlovers", condition = 500 },
		new AchievementEntity { method = GameCenterAchievementMethod.GreenLovers, id = "achievement_greenlovers", condition = 500 },
		new AchievementEntity { method = GameCenterAchievementMethod.BlueLovers, id = "achievement_bluelovers", condition = 500 },
		new AchievementEntity { method = GameCenterAchievementMethod.ComboMaster, id = "achievement_combomaster", condition = 50 },
		new AchievementEntity { method = GameCenterAchievementMethod.ScoreMaster, id = "achievement_scoremaster", condition = 1000 },
		new AchievementEntity { method = GameCenterAchievementMethod.FourinOne, id = "achievement_fourinone", condition = 10 },
		new AchievementEntity { method = GameCenterAchievementMethod.Eightinone, id = "achievement_eightinone", condition = 10 },
		new AchievementEntity { method = GameCenterAchievementMethod.ByeByeSameColor, id = "achievement_byebyesamecolor", condition = 10 },
		new AchievementEntity { method = GameCenterAchievementMethod.AceBombDiffuser, id = "achievement_acebombdiffuser", condition = 30 },
		new AchievementEntity { method = GameCenterAchievementMethod.MonsterKiller, id = "achievement_monsterkiller", condition = 100 },
		new AchievementEntity { method = GameCenterAchievementMethod.IHaveaLotofFriends, id = "achievement_ihavealotoffriends", condition = 10 },
		new AchievementEntity { method = GameCenterAchievementMethod.ThankyouforPlaying, id = "achievement_thankyouforplaying", condition = 30 },
	};

	[SerializeField]
	protected GameCenterRecordAchievement[] records = new GameCenterRecordAchievement[] {
		new GameCenterRecordAchievement { achievementKey = 1, achievementMethod = GameCenterAchievementMethod.MonsterKiller, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 2, achievementMethod = GameCenterAchievementMethod.RedLovers, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 3, achievementMethod = GameCenterAchievementMethod.YellowLovers, color = UnitColor.Yellow },
		new GameCenterRecordAchievement { achievementKey = 4, achievementMethod = GameCenterAchievementMethod.GreenLovers, color = UnitColor.Green },
		new GameCenterRecordAchievement { achievementKey = 5, achievementMethod = GameCenterAchievementMethod.BlueLovers, color = UnitColor.Blue },
		new GameCenterRecordAchievement { achievementKey = 6, achievementMethod = GameCenterAchievementMethod.FourinOne, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 7, achievementMethod = GameCenterAchievementMethod.Eightinone, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 8, achievementMethod = GameCenterAchievementMethod.ByeByeSameColor, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 9, achievementMethod = GameCenterAchievementMethod.AceBombDiffuser, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 10, achievementMethod = GameCenterAchievementMethod.IHaveaLotofFriends, color = UnitColor.Red },
		new GameCenterRecordAchievement { achievementKey = 11, achievementMethod = GameCenterAchievementMethod.ThankyouforPlaying, color = UnitColor.Red },
	};

	[SerializeField]
	protected GameCenterTeamAchievement[] teams = new GameCenterTeamAchievement[] {
		new GameCenterTeamAchievement { teamIds = new uint[] { 1, 2, 3, 4 }, achievementMethod = GameCenterAchievementMethod.FortuneCat },
		new GameCenterTeamAchievement { teamIds = new uint[] { 5, 6, 7, 8 }, achievementMethod = GameCenterAchievementMethod.NuclearFusion },
	};

	/// <summary>
	/// Stage achievements in order: the first for the fifth stage, the next for the tenth, and so on.
	/// </summary>
	[SerializeField]
	protected GameCenterAchievementMethod[] stageAchievements = new GameCenterAchievementMethod[] {
		GameCenterAchievementMethod.LandedonMoon,
		GameCenterAchievementMethod.LandedonVenus,
		GameCenterAchievementMethod.LandedonMars,
		GameCenterAchievementMethod.LandedonMercury,
		GameCenterAchievementMethod.LandedonSun,
		GameCenterAchievementMethod.LandedonJupiter,
		GameCenterAchievementMethod.LandedonSaturn,
		GameCenterAchievementMethod.LandedonUranus,
		GameCenterAchievementMethod.LandedonNeptune,
		GameCenterAchievementMethod.LandedonPluto,
		GameCenterAchievementMethod.LandedonEarth,
	};

	/// <summary>
	/// Achievements for the summed levels of all characters, from the lowest count to the highest.
	/// </summary>
	[SerializeField]
	protected GameCenterAchievementMethod[] teamLevelAchievements = new GameCenterAchievementMethod[] {
		GameCenterAchievementMethod.Collected25Stars,
		GameCenterAchievementMethod.Collected50Stars,
		GameCenterAchievementMethod.Collected75Stars,
		GameCenterAchievementMethod.Collected100Stars,
	};

	/// <summary>
	/// The service id of the achievement.
	/// </summary>
	public string GetAchievementId(GameCenterAchievementMethod method) {
		return Find(method).id;
	}

	/// <summary>
	/// The count that earns the achievement.
	/// </summary>
	public int GetAchievementCondition(GameCenterAchievementMethod method) {
		return Find(method).condition;
	}

	/// <summary>
	/// The service id of the achievement for reaching the stage of the given order (a multiple of
	/// five); past the last stage achievement the last one is given.
	/// </summary>
	public string GetStageAchievementId(int stageIdx) {
		int index = Math.Min(Math.Max(stageIdx / 5 - 1, 0), stageAchievements.Length - 1);
		return GetAchievementId(stageAchievements[index]);
	}

	/// <summary>
	/// The team achievement whose team holds the character.
	/// </summary>
	public GameCenterTeamAchievement GetTeamIds(uint characterId) {
		foreach (var team in teams) {
			if (Array.IndexOf(team.teamIds, characterId) >= 0) {
				return team;
			}
		}
		return null;
	}

	/// <summary>
	/// All team achievements.
	/// </summary>
	public GameCenterTeamAchievement[] GetTeamAchievementLists() {
		return teams;
	}

	/// <summary>
	/// The service id of the highest level achievement the summed levels reach, or an empty
	/// string when they reach none.
	/// </summary>
	public string GetTeamLevelAchievementId(int totalLevelCount) {
		string id = string.Empty;
		foreach (var method in teamLevelAchievements) {
			if (totalLevelCount >= GetAchievementCondition(method)) {
				id = GetAchievementId(method);
			}
		}
		return id;
	}

	/// <summary>
	/// Key of the saved count of the achievement, or 0 when it is not counted.
	/// </summary>
	public ulong GetRecordKey(GameCenterAchievementMethod method) {
		foreach (var record in records) {
			if (record.achievementMethod == method) {
				return record.achievementKey;
			}
		}
		return 0;
	}

	/// <summary>
	/// All counted achievements.
	/// </summary>
	public GameCenterRecordAchievement[] GetRecordData() {
		return records;
	}

	protected AchievementEntity Find(GameCenterAchievementMethod method) {
		foreach (var achievement in achievements) {
			if (achievement.method == method) {
				return achievement;
			}
		}
		return null;
	}

}
