// Game class missing from the source, written from its callers: the table of the playable characters.

using System;
using UnityEngine;

/// <summary>
/// The playable characters: two teams of one character a colour. Team 1 is the starting team,
/// unlocked from the start and levelled by gacha draws. In team 2 the red character comes from
/// the gacha, the yellow one is bought, the green one grows with cleared green planets and the
/// blue one with beaten enemies.
/// </summary>
public class CharacterSettings : ScriptableObject {

	/// <summary>
	/// Called once for each character, in table order.
	/// </summary>
	public delegate void CharacterEntityIterator(CharacterModel model);

	/// <summary>
	/// One character. Level tables give, for each level, the amount collected for it (for
	/// achievement characters, the amounts add up); attack tables give, for each attack level, the
	/// combo it needs and the damage multiplier.
	/// </summary>
	[Serializable]
	protected class CharacterEntity {
		public uint id;
		public UnitColor color;
		public uint team;
		public AcquisitionMethod acquisitionMethod;
		public bool defaultUnlocked;
		public bool defaultTeam;
		public bool purchasable;
		public string productId;
		public string productName;
		public string unlockKeycode;
		public string modelPrefabFilename;
		public uint[] levelUpgradeTable;
		public uint[] attackUpgradeTable;
		public float[] attackMultiplierTable;
	}

	[SerializeField]
	protected CharacterEntity[] characters = new CharacterEntity[] {
		new CharacterEntity {
			id = 1, color = UnitColor.Red, team = 1, acquisitionMethod = AcquisitionMethod.Gacha,
			defaultUnlocked = true, defaultTeam = true, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch001",
			levelUpgradeTable = new uint[] { 1, 2, 3, 5, 8 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1f, 1.2f, 1.4f, 1.7f, 2f },
		},
		new CharacterEntity {
			id = 2, color = UnitColor.Yellow, team = 1, acquisitionMethod = AcquisitionMethod.Gacha,
			defaultUnlocked = true, defaultTeam = true, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch002",
			levelUpgradeTable = new uint[] { 1, 2, 3, 5, 8 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1f, 1.2f, 1.4f, 1.7f, 2f },
		},
		new CharacterEntity {
			id = 3, color = UnitColor.Green, team = 1, acquisitionMethod = AcquisitionMethod.Gacha,
			defaultUnlocked = true, defaultTeam = true, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch003",
			levelUpgradeTable = new uint[] { 1, 2, 3, 5, 8 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1f, 1.2f, 1.4f, 1.7f, 2f },
		},
		new CharacterEntity {
			id = 4, color = UnitColor.Blue, team = 1, acquisitionMethod = AcquisitionMethod.Gacha,
			defaultUnlocked = true, defaultTeam = true, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch004",
			levelUpgradeTable = new uint[] { 1, 2, 3, 5, 8 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1f, 1.2f, 1.4f, 1.7f, 2f },
		},
		new CharacterEntity {
			id = 5, color = UnitColor.Red, team = 2, acquisitionMethod = AcquisitionMethod.Gacha,
			defaultUnlocked = false, defaultTeam = false, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch005",
			levelUpgradeTable = new uint[] { 1, 2, 3, 5, 8 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1.2f, 1.4f, 1.7f, 2f, 2.5f },
		},
		new CharacterEntity {
			id = 6, color = UnitColor.Yellow, team = 2, acquisitionMethod = AcquisitionMethod.Purchase,
			defaultUnlocked = false, defaultTeam = false, purchasable = true,
			productId = "character_06", productName = "Nova", unlockKeycode = "", modelPrefabFilename = "Ch006",
			levelUpgradeTable = new uint[] { 1 },
			attackUpgradeTable = new uint[] { 0 },
			attackMultiplierTable = new float[] { 2f },
		},
		new CharacterEntity {
			id = 7, color = UnitColor.Green, team = 2, acquisitionMethod = AcquisitionMethod.Planet,
			defaultUnlocked = false, defaultTeam = false, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch007",
			levelUpgradeTable = new uint[] { 30, 70, 150, 300, 500 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1.2f, 1.4f, 1.7f, 2f, 2.5f },
		},
		new CharacterEntity {
			id = 8, color = UnitColor.Blue, team = 2, acquisitionMethod = AcquisitionMethod.Beat,
			defaultUnlocked = false, defaultTeam = false, purchasable = false,
			productId = "", productName = "", unlockKeycode = "", modelPrefabFilename = "Ch008",
			levelUpgradeTable = new uint[] { 3, 7, 15, 25, 50 },
			attackUpgradeTable = new uint[] { 0, 10, 20, 35, 50 },
			attackMultiplierTable = new float[] { 1.2f, 1.4f, 1.7f, 2f, 2.5f },
		},
	};

	/// <summary>
	/// Colour of the character.
	/// </summary>
	public UnitColor Color(uint id) {
		return Find(id).color;
	}

	/// <summary>
	/// Team number of the character.
	/// </summary>
	public uint Team(uint id) {
		return Find(id).team;
	}

	/// <summary>
	/// How the character is obtained and levelled.
	/// </summary>
	public AcquisitionMethod CharacterAcquisitionMethod(uint id) {
		return Find(id).acquisitionMethod;
	}

	/// <summary>
	/// Whether the character can be bought in the store.
	/// </summary>
	public bool UnlockableByPurchase(uint id) {
		return Find(id).purchasable;
	}

	/// <summary>
	/// Whether a new game starts with the character unlocked.
	/// </summary>
	public bool DefaultUnlockedCharacter(uint id) {
		return Find(id).defaultUnlocked;
	}

	/// <summary>
	/// Whether a new game starts with the character in the team (one a colour).
	/// </summary>
	public bool DefaultTeamCharacter(uint id) {
		return Find(id).defaultTeam;
	}

	/// <summary>
	/// Amount collected for each level, the first entry unlocking the character.
	/// </summary>
	public uint[] LevelUpgradeTable(uint id) {
		return Find(id).levelUpgradeTable;
	}

	/// <summary>
	/// Combo needed for each attack level, one entry a character level.
	/// </summary>
	public uint[] AttackUpgradeTable(uint id) {
		return Find(id).attackUpgradeTable;
	}

	/// <summary>
	/// Damage multiplier of each attack level, one entry a character level.
	/// </summary>
	public float[] AttackMultiplierTable(uint id) {
		return Find(id).attackMultiplierTable;
	}

	/// <summary>
	/// Store product id of a character that can be bought.
	/// </summary>
	public string ProductId(uint id) {
		return Find(id).productId;
	}

	/// <summary>
	/// Store product name of a character that can be bought.
	/// </summary>
	public string ProductName(uint id) {
		return Find(id).productName;
	}

	/// <summary>
	/// Code that unlocks a keycode character.
	/// </summary>
	public string CharacterUnlockKeycode(uint id) {
		return Find(id).unlockKeycode;
	}

	/// <summary>
	/// File name of the character's prefab under Prefabs/Characters.
	/// </summary>
	public string ModelPrefabFilename(uint id) {
		return Find(id).modelPrefabFilename;
	}

	/// <summary>
	/// Calls the iterator with a new model of each character, in table order.
	/// </summary>
	public void EachCharacterEntity(CharacterEntityIterator iterator) {
		foreach (var character in characters) {
			iterator(new CharacterModel(character.id));
		}
	}

	protected CharacterEntity Find(uint id) {
		foreach (var character in characters) {
			if (character.id == id) {
				return character;
			}
		}
		return null;
	}

}
