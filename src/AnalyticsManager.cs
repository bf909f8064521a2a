// Game class missing from the source, written from its callers: the analytics, logged as Facebook App Events.

using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

/// <summary>
/// Records what the player does as Facebook App Events: the app's activation, registration,
/// stages, purchases, shares, gacha spending, character unlocks and watched advertisements. It
/// also answers whether the player is signed in to Facebook, which the ranking and the settings
/// rest on.
/// </summary>
public class AnalyticsManager : Manager<AnalyticsManager> {

	/// <summary>
	/// Logs the activation of the app, at start and on each return to it; the first call
	/// initializes the Facebook SDK.
	/// </summary>
	public void Activate() {
		if (FB.IsInitialized) {
			FB.ActivateApp();
		}
		else {
			FB.Init(FB.ActivateApp);
		}
	}

	/// <summary>
	/// Whether the player is signed in to Facebook.
	/// </summary>
	public bool IsFacebookLogin() {
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Logs the creation of a new save on the first start.
	/// </summary>
	public void CompletedRegistration() {
		FB.LogAppEvent(AppEventName.CompletedRegistration);
	}

	/// <summary>
	/// Logs a cleared stage with the enemy beaten, the score, the best score, the rounds used,
	/// the combo and damage totals, the longest combo, the blocks cleared, and the team with its
	/// members by colour.
	/// </summary>
	public void CompletedStage(uint stage, string enemy, ulong score, ulong highestScore, ulong rounds, ulong totalCombo, ulong totalDamage, ulong maxCombo, ulong totalBlock, uint team, Dictionary<UnitColor, CharacterModel> members) {
		FB.LogAppEvent(AppEventName.AchievedLevel, null, new Dictionary<string, object> {
			{ AppEventParameterName.Level, stage },
			{ AppEventParameterName.Description, enemy },
			{ "score", score },
			{ "highestScore", highestScore },
			{ "rounds", rounds },
			{ "totalCombo", totalCombo },
			{ "totalDamage", totalDamage },
			{ "maxCombo", maxCombo },
			{ "totalBlock", totalBlock },
			{ "team", team },
			{ "members", string.Join(",", members.Select(pair => pair.Key + ":" + pair.Value.UniqueId).ToArray()) },
		});
	}

	/// <summary>
	/// Logs the start of a purchase of a store item at its market price.
	/// </summary>
	public void InitiatePurchase(string item, string currency, float price) {
		FB.LogAppEvent(AppEventName.InitiatedCheckout, price, new Dictionary<string, object> {
			{ AppEventParameterName.ContentID, item },
			{ AppEventParameterName.Currency, currency },
		});
	}

	/// <summary>
	/// Logs a paid purchase of a store item at its market price.
	/// </summary>
	public void FinishedPurchase(string item, string currency, float price) {
		FB.LogPurchase(price, currency, new Dictionary<string, object> {
			{ AppEventParameterName.ContentID, item },
		});
	}

	/// <summary>
	/// Logs a share of a character; url is the link shared with it, empty for none.
	/// </summary>
	public void SharedCharacterInformation(ulong character, string name, string url) {
		FB.LogAppEvent("SharedCharacterInformation", null, new Dictionary<string, object> {
			{ AppEventParameterName.ContentID, character },
			{ AppEventParameterName.Description, name },
			{ "url", url },
		});
	}

	/// <summary>
	/// Logs a share of a score; url is the link shared with it, empty for none.
	/// </summary>
	public void SharedScoreInformation(ulong score, string url) {
		FB.LogAppEvent("SharedScoreInformation", score, new Dictionary<string, object> {
			{ "url", url },
		});
	}

	/// <summary>
	/// Logs bolts spent on a gacha draw.
	/// </summary>
	public void SpentLighteningsOnGacha(ulong amount) {
		FB.LogAppEvent(AppEventName.SpentCredits, amount, new Dictionary<string, object> {
			{ AppEventParameterName.ContentType, "Gacha" },
		});
	}

	/// <summary>
	/// Logs a character drawn from the gacha, with how many of it are collected and its level.
	/// </summary>
	public void UnlockedCharacterOnGacha(ulong character, string name, ulong collected, int level) {
		UnlockedCharacter("Gacha", character, name, collected, level);
	}

	/// <summary>
	/// Logs a character bought in the store, with how many of it are collected and its level.
	/// </summary>
	public void UnlockedCharacterOnPaying(ulong character, string name, ulong collected, int level) {
		UnlockedCharacter("Paying", character, name, collected, level);
	}

	/// <summary>
	/// Logs a video advertisement watched to the end at the named placement.
	/// </summary>
	public void WatchedAdvertisement(string placement, float value) {
		FB.LogAppEvent(AppEventName.ViewedContent, value, new Dictionary<string, object> {
			{ AppEventParameterName.ContentType, "Advertisement" },
			{ AppEventParameterName.ContentID, placement },
		});
	}

	/// <summary>
	/// Holds nothing: the events are the SDK's.
	/// </summary>
	public override void Reset() {
	}

	/// <summary>
	/// Logs a character unlocked by the named method (Gacha or Paying).
	/// </summary>
	protected void UnlockedCharacter(string method, ulong character, string name, ulong collected, int level) {
		FB.LogAppEvent(AppEventName.UnlockedAchievement, null, new Dictionary<string, object> {
			{ AppEventParameterName.ContentType, method },
			{ AppEventParameterName.ContentID, character },
			{ AppEventParameterName.Description, name },
			{ AppEventParameterName.NumItems, collected },
			{ AppEventParameterName.Level, level },
		});
	}

}
