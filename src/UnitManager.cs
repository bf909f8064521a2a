/*
 * Holds every loaded CharacterModel by color, then by id, plus a per-color new-dot count; Reset
 * rebuilds both empty and must run before Load. Load registers a character and subscribes it to
 * game events. For achievement methods, a session count is kept in a captured local and
 * OnAchievementFinished is raised when it crosses a level boundary. At game end the count is
 * written to Collected if it grew. Team queries read the chosen member per color from DataManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitManager: Manager<UnitManager>
{
	/// <summary>
	/// Per-color counter; IsNewDot is true whenever it is non-zero.
	/// </summary>
	private Dictionary<UnitColor, uint> dots;
	/// <summary>
	/// Color to id to model. The Dictionary indexer throws on a missing color or id, and Add throws
	/// on a duplicate id within a color.
	/// </summary>
	private Dictionary<UnitColor, Dictionary<uint, CharacterModel>> units;

	public UnitManager()
	{
	}

	public TeamEditingState CurrentEditingState { get; private set; }

	public void Load(CharacterModel model)
	{
		// Shared by all handlers of this call. 0 means unseeded, so the next event reloads the
		// stored Collected.
		ulong collected = 0UL;
		units[model.Color].Add(model.Id, model);

		switch (model.GetAcquisitionMethod()) {
		case AcquisitionMethod.Planet:
			// Adds eliminated amounts only for this character's color. Example: with table [1, 5]
			// and stored 0, eliminating 2 moves level 0 to 1 and raises an achievement.
			Manager<EventManager>.Instance.OnPlanetEliminated(delegate (UnitColor color, ulong amount) {
				collected = (collected == 0UL) ? model.Collected : collected;
				if (color == model.Color) {
					int collectedLevel = model.GetCharacterLevel(collected);
					collected += amount;
					if (model.GetCharacterLevel(collected) > collectedLevel) {
						Manager<EventManager>.Instance.OnAchievementFinished();
					}
				}
			});

			// Writes back only a larger count, so the stored value never drops.
			Manager<EventManager>.Instance.OnGameFinished(delegate {
				if (collected > model.Collected) {
					model.Collected = collected;
				}
			}, true);
			break;

		case AcquisitionMethod.Score:
			// Score, Combo and Stage treat the amount as a best value: it replaces the count only
			// when larger. For example, with stored 3 and amount 8, the count becomes 8.
			Manager<EventManager>.Instance.OnScoreReached(delegate (ulong amount) {
				collected = (collected == 0UL) ? model.Collected : collected;
				if (amount > collected) {
					int collectedLevel = model.GetCharacterLevel(collected);
					if (model.GetCharacterLevel(amount) > collectedLevel) {
						Manager<EventManager>.Instance.OnAchievementFinished();
					}
					collected = amount;
				}
			});

			Manager<EventManager>.Instance.OnGameFinished(delegate {
				if (collected > model.Collected) {
					model.Collected = collected;
				}
			}, true);
			break;

		case AcquisitionMethod.Beat:
			// Beat adds every reported amount to the count.
			Manager<EventManager>.Instance.OnEnemyBeat(delegate (ulong amount) {
				collected = (collected == 0UL) ? model.Collected : collected;
				int collectedLevel = model.GetCharacterLevel(collected);
				collected += amount;
				if (model.GetCharacterLevel(collected) > collectedLevel) {
					Manager<EventManager>.Instance.OnAchievementFinished();
				}
			});

			Manager<EventManager>.Instance.OnGameFinished(delegate {
				if (collected > model.Collected) {
					model.Collected = collected;
				}
			}, true);
			break;

		case AcquisitionMethod.Combo:
			Manager<EventManager>.Instance.OnComboReached(delegate (ulong amount) {
				collected = (collected == 0UL) ? model.Collected : collected;
				if (amount > collected) {
					int collectedLevel = model.GetCharacterLevel(collected);
					if (model.GetCharacterLevel(amount) > collectedLevel) {
						Manager<EventManager>.Instance.OnAchievementFinished();
					}
					collected = amount;
				}
			});

			Manager<EventManager>.Instance.OnGameFinished(delegate {
				if (collected > model.Collected) {
					model.Collected = collected;
				}
			}, true);
			break;

		case AcquisitionMethod.Stage:
			Manager<EventManager>.Instance.OnStageReached(delegate (ulong amount) {
				collected = (collected == 0UL) ? model.Collected : collected;
				if (amount > collected) {
					int collectedLevel = model.GetCharacterLevel(collected);
					if (model.GetCharacterLevel(amount) > collectedLevel) {
						Manager<EventManager>.Instance.OnAchievementFinished();
					}
					collected = amount;
				}
			});

			Manager<EventManager>.Instance.OnGameFinished(delegate {
				if (collected > model.Collected) {
					model.Collected = collected;
				}
			}, true);
			break;

		case AcquisitionMethod.Keycode:
			// Keycode characters skip session counting and are set to 1 directly when a locked one
			// gets its matching code.
			Manager<EventManager>.Instance.OnKeycodeEntered(delegate (string keycode) {
				if (!model.Useable && keycode == model.CharacterUnlockKeycode) {
					model.Collected = 1UL;
				}
			});
			break;
		}

		// Clears the session count after each game, so the next game seeds from the stored value.
		Manager<EventManager>.Instance.OnGameFinished(delegate {
			collected = 0UL;
		}, true);
	}

	public int CharacterCount {
		get {
			// One team slot per UnitColor value.
			return System.Enum.GetValues(typeof(UnitColor)).Length;
		}
	}

	public uint Team {
		get {
			var team = GetTeamMembers();
			// Returns the team number shared by all members, or 0 if any member differs.
			uint verifier = team.First().Value.Team;
			foreach (var character in team.Values) {
				if (character.Team != verifier) {
					return 0U;
				}
			}
			return verifier;
		}
	}

	public CharacterModel Get(uint id)
	{
		// Linear search in color enum order; returns null if the id is not loaded.
		foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
			foreach (var kvp in units[color]) {
				if (kvp.Key == id) {
					return kvp.Value;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Takes at most one model per color, stopping at the first match in each color's dictionary.
	/// </summary>
	public CharacterModel[] GetByTeam(uint team)
	{
		var teams = new List<CharacterModel>(CharacterCount);
		foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
			foreach (var kvp in units[color]) {
				if (kvp.Value.Team == team) {
					teams.Add(kvp.Value);
					break;
				}
			}
		}
		return teams.ToArray();
	}

	public CharacterModel GetByProductId(string id)
	{
		foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
			foreach (var kvp in units[color]) {
				if (kvp.Value.ProductId == id) {
					return kvp.Value;
				}
			}
		}
		return null;
	}

	public CharacterModel Get(UnitColor color, uint id)
	{
		return units[color][id];
	}

	public List<CharacterModel> GetUnits(UnitColor color)
	{
		var units = new List<CharacterModel>(this.units[color].Count);
		foreach (var kvp in this.units[color]) {
			units.Add(kvp.Value);
		}
		return units;
	}

	/// <summary>
	/// Throws KeyNotFoundException if the saved member for a color was not loaded under that color.
	/// </summary>
	public Dictionary<UnitColor, CharacterModel> GetTeamMembers()
	{
		var characters = new Dictionary<UnitColor, CharacterModel>(System.Enum.GetNames(typeof(UnitColor)).Length);
		var teamCharacters = Manager<DataManager>.Instance.TeamCharacters;
		foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
			characters.Add(color, units[color][teamCharacters[color]]);
		}
		return characters;
	}

	public List<Sprite> GetNowSprite()
	{
		var lstSprite = new List<Sprite>();
        foreach (CharacterModel character in GetTeamMembers().Values)
        {
            lstSprite.Add(character.GetCharacterPlanet());
        }
        return lstSprite;
	}

	public void PrepareEditingState(UnitColor color)
	{
		CurrentEditingState = new TeamEditingState(color);
	}

	/// <summary>
	/// drew must be a loaded id, since the model's color and id are read from Get(drew).
	/// </summary>
	public void PrepareGachaState(uint drew, int level, ulong progress, ulong requirement)
	{
		var model = Get(drew);
		CurrentEditingState = new TeamEditingState(model.Color, model.Id, level, progress, requirement);
	}

	public bool IsNewDot(UnitColor color)
	{
		return dots[color] > 0U;
	}

	public uint GetNewDot(UnitColor color)
	{
		return dots[color];
	}

	public void SetNewDot(UnitColor color, uint dot)
	{
		dots[color] = dot;
	}

	/// <summary>
	/// Only a useable character is stored and saved; otherwise nothing changes and false is
	/// returned.
	/// </summary>
	public bool SaveTeamMember(UnitColor color, CharacterModel model)
	{
		var teamCharacters = Manager<DataManager>.Instance.TeamCharacters;
		if (model.Useable) {
			teamCharacters[color] = model.Id;
			Manager<DataManager>.Instance.TeamCharacters = teamCharacters;
			Manager<DataManager>.Instance.Save();
			return true;
		}
		return false;
	}

	public override void Reset()
	{
		dots = new Dictionary<UnitColor, uint>();
		units = new Dictionary<UnitColor, Dictionary<uint, CharacterModel>>();
		foreach (UnitColor color in System.Enum.GetValues(typeof(UnitColor))) {
			dots.Add(color, 0U);
			units.Add(color, new Dictionary<uint, CharacterModel>());
		}
	}

	/// <summary>
	/// True when every teammate returned by GetByTeam is useable, and also true when there are
	/// none.
	/// </summary>
	public bool CollectTotalTeam(CharacterModel model)
	{
		var teammates = GetByTeam(model.Team);
		bool collected = true;
		foreach (var teammate in teammates) {
			if (!teammate.Useable) {
				collected = false;
				break;
			}
		}
		return collected;
	}

	/// <summary>
	/// A drew of 0 marks team editing and any other value a gacha result, so id 0 cannot stand for
	/// a drawn character.
	/// </summary>
	public class TeamEditingState
	{
		public readonly int level;
		public readonly uint drew;
		public readonly ulong progress;
		public readonly ulong requirement;
		public readonly UnitColor color;

		/// <summary>
		/// In editing state, level, progress and requirement keep their default 0.
		/// </summary>
		public TeamEditingState(UnitColor color)
		{
			drew = 0U;
			this.color = color;
		}

		public TeamEditingState(UnitColor color, uint drew, int level, ulong progress, ulong requirement) : this(color)
		{
			this.drew = drew;
			this.level = level;
			this.progress = progress;
			this.requirement = requirement;
		}

		public bool IsEditing {
			get {
				return drew == 0U;
			}
			private set {
			}
		}

		public bool IsGacha {
			get {
				return drew != 0U;
			}
			private set {
			}
		}
	}
}
