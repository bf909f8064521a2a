/*
 * Looks up a team's skill name and description in LocaleSettings, and its skill, modifier, value
 * and planet sprite in SkillSettings. Every lookup is keyed by the team number given at
 * construction, and each property reads settings on every access.
 */
using UnityEngine;

public class SkillModel
{
	protected uint team;

	public SkillModel(uint team)
	{
		this.team = team;
	}

	public string Name {
		get {
			return Settings<LocaleSettings>.Instance.GetSkillName(team);
		}
	}

	public string Description {
		get {
			return Settings<LocaleSettings>.Instance.GetSkillDescription(team);
		}
	}

	public Skill Skill {
		get {
			return Settings<SkillSettings>.Instance.GetSkill(team);
		}
	}

	public SkillModifier Modifier {
		get {
			return Settings<SkillSettings>.Instance.GetModifier(team);
		}
	}

	public int Value {
		get {
			return Settings<SkillSettings>.Instance.GetValue(team);
		}
	}

	public Sprite Planet {
		get {
			return Settings<SkillSettings>.Instance.GetPlanetSprite(team);
		}
	}
}
