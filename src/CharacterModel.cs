/*
 * Wraps a character id, reading fixed data from CharacterSettings and text from LocaleSettings,
 * while its collected count lives in DataManager keyed by UniqueId. That count drives all level
 * values: GetCharacterLevel walks the level-upgrade table, and Level, Useable, progress and
 * requirement derive from it. Attack level and multiplier further combine Level with the current
 * combo. Achievement-unlocked characters measure a running total against cumulative thresholds,
 * while others measure progress within the current step.
 */
using System;
using UnityEngine;

public class CharacterModel : UnitModel
{
	/// <summary>
	/// Cached store price string, filled lazily by ProductPrice.
	/// </summary>
	protected string price;

	public CharacterModel(uint id): base(id)
	{
		price = null;
	}

	public string Name {
		get {
			return Settings<LocaleSettings>.Instance.GetCharacterName(id);
		}
	}

	/// <summary>
	/// Packs the color into the high 32 bits and the id into the low 32. For example, color value 2
	/// and id 5 give 0x0000000200000005, so the same id under two colors yields two keys.
	/// </summary>
	public ulong UniqueId {
		get {
			return ((ulong)Color << 32) | id;
		}
	}

	public UnitColor Color {
		get {
			return Settings<CharacterSettings>.Instance.Color(id);
		}
	}

	public uint Team {
		get {
			return Settings<CharacterSettings>.Instance.Team(id);
		}
	}

	public string AcquisitionMethodDescription {
		get {
			var method = Settings<CharacterSettings>.Instance.CharacterAcquisitionMethod(id);
			// A non-zero requirement means the level is still below the table length, so a maxed
			// character gets an empty description.
			if (LevelUpgradeRequirement > 0U) {
				switch (method) {
				case AcquisitionMethod.Gacha:
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodGacha");
				case AcquisitionMethod.Planet:
					// The Planet text is a format string filled with the localized name of this
					// character's color.
					return string.Format(Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodPlanet"), Settings<LocaleSettings>.Instance.GetColorName(Color));
				case AcquisitionMethod.Score:
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodScore");
				case AcquisitionMethod.Beat:
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodBeat");
				case AcquisitionMethod.Combo:
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodCombo");
				case AcquisitionMethod.Stage:
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodStage");
				case AcquisitionMethod.Keycode:
					// A keycode character that is already unlocked shows no hint.
					if (Useable) {
						return string.Empty;
					}
					return Settings<LocaleSettings>.Instance.GetDialogText("acquisitionMethodKeycode");
				}
			}
			return string.Empty;
		}
	}

	public bool Purchasable {
		get {
			return Settings<CharacterSettings>.Instance.UnlockableByPurchase(id);
		}
	}

	public bool Drawable {
		get {
			var method = Settings<CharacterSettings>.Instance.CharacterAcquisitionMethod(id);
			if (method == AcquisitionMethod.Keycode && !Useable) {
				return false;
			}
			return true;
		}
	}

	public bool DefaultUnlockedCharacter {
		get {
			return Settings<CharacterSettings>.Instance.DefaultUnlockedCharacter(id);
		}
	}

	public bool DefaultTeamCharacter {
		get {
			return Settings<CharacterSettings>.Instance.DefaultTeamCharacter(id);
		}
	}

	public bool UnlockedByAchievement {
		get {
			var method = Settings<CharacterSettings>.Instance.CharacterAcquisitionMethod(id);
			switch (method) {
			case AcquisitionMethod.Planet:
			case AcquisitionMethod.Score:
			case AcquisitionMethod.Beat:
			case AcquisitionMethod.Combo:
			case AcquisitionMethod.Stage:
				return true;
			default:
				return false;
			}
		}
	}

	public ulong Collected {
		get {
			return Manager<DataManager>.Instance.CollectedCharacters[UniqueId];
		}
		set {
			// Copies the collection out, changes this character's entry and assigns it back
			// through the DataManager property.
			var characters = Manager<DataManager>.Instance.CollectedCharacters;
			characters[UniqueId] = value;
			Manager<DataManager>.Instance.CollectedCharacters = characters;
		}
	}

	/// <summary>
	/// True once the count reaches the first table step, i.e. Level is 1 or more. For example, with
	/// table [1, 5], a count of 1 gives true.
	/// </summary>
	public bool Useable {
		get {
			var table = Settings<CharacterSettings>.Instance.LevelUpgradeTable(id);
			return Collected >= table[0];
		}
	}

	public int Level {
		get {
			return GetCharacterLevel(Collected);
		}
	}

	/// <summary>
	/// Achievement characters return the raw total, and others subtract every cleared step to get
	/// progress inside the current level. Example: with table [1, 5, 10] and count 4, the level is
	/// 1 and progress is 4 - 1 = 3. At the top level the result is 0.
	/// </summary>
	public uint LevelUpgradeProgress {
		get {
			int level = Level;
			ulong progress = Collected;
			var table = Settings<CharacterSettings>.Instance.LevelUpgradeTable(id);
			if (level < table.Length) {
				if (!UnlockedByAchievement) {
					for (int i = 0; i < level; ++i) {
						progress -= table[i];
					}
				}
				return (uint)progress;
			}
			return 0U;
		}
	}

	/// <summary>
	/// Achievement characters need the cumulative sum of table[0..level], which matches their
	/// raw-total progress; others need only the next step. With table [1, 5, 10] at level 1, that
	/// is 6 or 5. At the top level the result is 0.
	/// </summary>
	public uint LevelUpgradeRequirement {
		get {
			int level = Level;
			var table = Settings<CharacterSettings>.Instance.LevelUpgradeTable(id);
			uint amount = 0U;
			if (level < table.Length) {
				if (UnlockedByAchievement) {
					for (int i = 0; i <= level; ++i) {
						amount += table[i];
					}
				} else {
					amount = table[level];
				}
			}
			return amount;
		}
	}

	public string ProductId {
		get {
			return Settings<CharacterSettings>.Instance.ProductId(id);
		}
	}

	public string ProductName {
		get {
			return Settings<CharacterSettings>.Instance.ProductName(id);
		}
	}

	public string ProductPrice {
		get {
			// Only purchasable characters ask StoreManager. An empty answer is stored back as
			// null, so the next read asks the store again.
			if (string.IsNullOrEmpty(price) && Purchasable) {
				price = Manager<StoreManager>.Instance.GetPriceString(ProductId);
			}
			if (!string.IsNullOrEmpty(price) && price.Length > 0) {
				return price;
			}
			price = null;
			return price;
		}
	}

	public string CharacterUnlockKeycode {
		get {
			return Settings<CharacterSettings>.Instance.CharacterUnlockKeycode(id);
		}
	}

	public CharacterModelObject GetModelObject()
	{
		var path = string.Format("Prefabs/Characters/{0}", Settings<CharacterSettings>.Instance.ModelPrefabFilename(id));
		var prefab = Manager<ResourceManager>.Instance.Load<CharacterModelObject>(path);
		return prefab;
	}

	public GameObject GetAttackEffect()
	{
		// The effect prefab shares the model's file name with a "_FX" suffix; it is loaded as a
		// Component so its GameObject can be returned.
		var path = string.Format("Prefabs/Characters/{0}_FX", Settings<CharacterSettings>.Instance.ModelPrefabFilename(id));
		var prefab = Manager<ResourceManager>.Instance.Load<Component>(path).gameObject;
		return prefab;
	}

	public Sprite GetCharacterPlanet()
	{
		return GetModelObject().GetPlanetSprite();
	}

	/// <summary>
	/// Subtracts each step while the remainder covers it, and the first uncovered index is the
	/// level. If all steps are covered, the table length is returned. Example: with table [1, 5,
	/// 10] and count 20, the remainders are 19 and 9, then 9 &lt; 10, so the level is 2. An empty
	/// table gives 0.
	/// </summary>
	public int GetCharacterLevel(ulong collected)
	{
		uint[] table = Settings<CharacterSettings>.Instance.LevelUpgradeTable(id);
		for (int i = 0; i < table.Length; ++i) {
			uint requirement = table[i];
			if (collected < requirement) {
				return i;
			}
			collected -= requirement;
		}
		return table.Length;
	}

	/// <summary>
	/// Checks the first Level thresholds. The first one above the combo gives its index, raised to
	/// at least 1; if none is above it, the result is Level. Example: Level 3, thresholds [0, 10,
	/// 30] and combo 15 give 2. Level 0 gives 0.
	/// </summary>
	public int GetAttackLevel(uint combo)
	{
		int maxLevel = 0;
		uint[] thresholds = Settings<CharacterSettings>.Instance.AttackUpgradeTable(id);
		for (int i = 0; i < Level; ++i) {
			uint threshold = thresholds[i];
			if (threshold > combo) {
				maxLevel = Math.Max(i, 1);
				break;
			} else if (i == Level - 1) {
				maxLevel = i + 1;
			}
		}
		return maxLevel;
	}

	public float GetAttackMultiplier(uint combo)
	{
		float[] multipliers = Settings<CharacterSettings>.Instance.AttackMultiplierTable(id);
		// Attack level 1 reads entry 0, so the character must be useable (Level at least 1) for
		// the index to be valid.
		return multipliers[GetAttackLevel(combo) - 1];
	}

	public AcquisitionMethod GetAcquisitionMethod()
	{
		return Settings<CharacterSettings>.Instance.CharacterAcquisitionMethod(id);
	}
}
