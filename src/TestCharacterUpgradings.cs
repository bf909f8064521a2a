/*
 * Runs character levelling checks at startup. Awake forces debug mode and US English and hooks the
 * data manager's holder initialisation so that each character starts with a collected count of 1
 * if it is unlocked by default, and 0 otherwise. Start restarts the data and loads every character
 * into the unit manager. For each inspector case it then sets a character's collected count,
 * saves, and compares level, progress, requirement and the four flags with the expected values.
 * Mismatches are logged as errors and the remaining cases still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestCharacterUpgradings : MonoBehaviour
{
	[SerializeField]
	protected TestCaseEntity[] testCases;

	[Serializable]
	protected struct TestCaseEntity
	{
		public uint testCharacterId;
		public ulong setUnlockedNumber;
		public int assertCharacterLevel;
		public uint assertCharacterProgress;
		public uint assertCharacterRequirement;
		public bool assertDefaultMember;
		public bool assertDefaultUnlocked;
		public bool assertCharacterUseable;
		public bool assertCharacterPurchasable;
	}

	public void Awake()
	{
		DebugSettings debugSetting = Settings<DebugSettings>.Instance;
		LocaleSettings localeSetting = Settings<LocaleSettings>.Instance;
		debugSetting.ForceDebugMode();
		localeSetting.Locale = Locale.enUS;
		Manager<DataManager>.Instance.OnHolderInitialization += delegate(DataManager.Holder holder, bool restart) {
			Settings<CharacterSettings>.Instance.EachCharacterEntity((CharacterModel model) => {
				if (model.DefaultUnlockedCharacter) {
					holder.collectedCharacters.Add(model.UniqueId, 1);
					return;
				}
				holder.collectedCharacters.Add(model.UniqueId, 0);
			});
			if (restart) {
				// On restart, the holder's counts are copied into a new dictionary, which becomes
				// the data manager's CollectedCharacters.
				Dictionary<ulong, ulong> characters = new Dictionary<ulong, ulong>(holder.collectedCharacters.Count);
				foreach (KeyValuePair<ulong, ulong> item in holder.collectedCharacters) {
					characters.Add(item.Key, item.Value);
				}
				Manager<DataManager>.Instance.CollectedCharacters = characters;
			}
		};
	}

	public void Start()
	{
		int debugCases = 0;
		Manager<DataManager>.Instance.Restart();
		Settings<CharacterSettings>.Instance.EachCharacterEntity((CharacterModel model) => {
			Manager<UnitManager>.Instance.Load(model);
		});
		foreach (var testCase in testCases) {
			var character = Manager<UnitManager>.Instance.Get(testCase.testCharacterId);
			// The count is set and saved before the assertions, so every property read afterwards
			// reflects this case's unlocked number.
			character.Collected = testCase.setUnlockedNumber;
			Manager<DataManager>.Instance.Save();
			// Case numbers in the log start at 1.
			Debug.Log(string.Format("=== Case {0}: {1} ({2}) ===", ++debugCases, character.Name, character.UniqueId));
			this.AssertEqual(testCase.assertCharacterLevel, character.Level, "assertCharacterLevel failed!");
			this.AssertEqual(testCase.assertCharacterProgress, character.LevelUpgradeProgress, "assertCharacterProgress failed!");
			this.AssertEqual(testCase.assertCharacterRequirement, character.LevelUpgradeRequirement, "assertCharacterRequirement failed!");
			this.AssertEqual(testCase.assertDefaultMember, character.DefaultTeamCharacter, "assertDefaultMember failed!");
			this.AssertEqual(testCase.assertDefaultUnlocked, character.DefaultUnlockedCharacter, "assertDefaultUnlocked failed!");
			this.AssertEqual(testCase.assertCharacterUseable, character.Useable, "assertCharacterUseable failed!");
			this.AssertEqual(testCase.assertCharacterPurchasable, character.Purchasable, "assertCharacterPurchasable failed!");
		}
	}

	/// <summary>
	/// Compares with actual.Equals(expect) and logs both values on a mismatch. The new() constraint
	/// admits the value types the cases use.
	/// </summary>
	protected void AssertEqual<AssertType>(AssertType expect, AssertType actual, string message)
		where AssertType : new()
	{
		if (!actual.Equals(expect)) {
			Debug.LogError(string.Format("Failed: {0}\n\tExpected: {1}, but actually: {2}", message, expect, actual));
		}
	}
}
