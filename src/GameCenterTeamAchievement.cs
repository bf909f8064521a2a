// Game class missing from the source, written from its callers: a team achievement of the game data.

using System;

/// <summary>
/// An achievement for collecting a whole team: the ids of the team's characters and the
/// achievement earned once all of them are unlocked.
/// </summary>
[Serializable]
public class GameCenterTeamAchievement {

	/// <summary>
	/// Ids of the team's characters.
	/// </summary>
	public uint[] teamIds;

	/// <summary>
	/// The achievement earned for the whole team.
	/// </summary>
	public GameCenterAchievementMethod achievementMethod;

}
