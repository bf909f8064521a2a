// Game class missing from the source, written from its callers: a counted achievement of the game data.

using System;

/// <summary>
/// An achievement whose progress the game counts and saves under a key: the key of the saved
/// count, the achievement it counts for and, for a colour's achievement, the colour.
/// </summary>
[Serializable]
public class GameCenterRecordAchievement {

	/// <summary>
	/// Key of the saved count; never 0.
	/// </summary>
	public ulong achievementKey;

	/// <summary>
	/// The achievement the count is for.
	/// </summary>
	public GameCenterAchievementMethod achievementMethod;

	/// <summary>
	/// Planet colour counted, for a colour's achievement.
	/// </summary>
	public UnitColor color;

}
