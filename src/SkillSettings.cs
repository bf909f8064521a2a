// Game class missing from the source, written from its callers: the team skills.

using System;
using UnityEngine;

/// <summary>
/// The skill a team gives when all four members in play belong to it. Team 0 stands for a mixed
/// team and has no skill.
/// </summary>
public class SkillSettings : ScriptableObject {

	/// <summary>
	/// One team's skill: what it does, how its value applies and the value.
	/// </summary>
	[Serializable]
	protected class SkillEntity {
		public uint team;
		public Skill skill;
		public SkillModifier modifier;
		public int value;
	}

	[SerializeField]
	protected SkillEntity[] skills = new SkillEntity[] {
		new SkillEntity { team = 0, skill = Skill.None, modifier = SkillModifier.None, value = 0 },
		new SkillEntity { team = 1, skill = Skill.Lightening, modifier = SkillModifier.Percent, value = 50 },
		new SkillEntity { team = 2, skill = Skill.Attack, modifier = SkillModifier.Percent, value = 20 },
	};

	[SerializeField]
	protected Sprite team1PlanetSprite;

	[SerializeField]
	protected Sprite team2PlanetSprite;

	/// <summary>
	/// The team's skill.
	/// </summary>
	public Skill GetSkill(uint team) {
		return Find(team).skill;
	}

	/// <summary>
	/// How the team's skill value applies.
	/// </summary>
	public SkillModifier GetModifier(uint team) {
		return Find(team).modifier;
	}

	/// <summary>
	/// Value of the team's skill (a percentage for a percent skill).
	/// </summary>
	public int GetValue(uint team) {
		return Find(team).value;
	}

	/// <summary>
	/// Planet picture of the team's skill; none for team 0.
	/// </summary>
	public Sprite GetPlanetSprite(uint team) {
		switch (team) {
		case 1:
			return team1PlanetSprite;
		case 2:
			return team2PlanetSprite;
		default:
			return null;
		}
	}

	protected SkillEntity Find(uint team) {
		foreach (var entity in skills) {
			if (entity.team == team) {
				return entity;
			}
		}
		return null;
	}

}
