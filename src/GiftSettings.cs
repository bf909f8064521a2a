// Game class missing from the source, written from its callers: the free gifts and sign-in bonuses.

using System;
using UnityEngine;

/// <summary>
/// The free gift: for the first gift, the second and so on (the last row holds for any later
/// gift), the wait since the previous gift and the range of bolts it gives. The first wait is 0,
/// so the first gift is ready at once. Also the one-off bolts for signing in to Facebook and to
/// Google Play Games.
/// </summary>
public class GiftSettings : ScriptableObject {

	/// <summary>
	/// One gift: seconds to wait since the previous gift and the least and most bolts it gives.
	/// </summary>
	[Serializable]
	protected class GiftEntity {
		public long interval;
		public ulong minimumLightings;
		public ulong maximumLightings;
	}

	[SerializeField]
	protected GiftEntity[] gifts = new GiftEntity[] {
		new GiftEntity { interval = 0, minimumLightings = 10, maximumLightings = 20 },
		new GiftEntity { interval = 3600, minimumLightings = 5, maximumLightings = 10 },
		new GiftEntity { interval = 10800, minimumLightings = 10, maximumLightings = 20 },
	};

	[SerializeField]
	protected ulong rankingFacebookBonus = 20;

	[SerializeField]
	protected ulong gameCenterBonus = 20;

	/// <summary>
	/// Bolts given once for signing in to Facebook.
	/// </summary>
	public ulong RankingFacebookBonus {
		get {
			return rankingFacebookBonus;
		}
	}

	/// <summary>
	/// Bolts given once for signing in to Google Play Games.
	/// </summary>
	public ulong GameCenterBonus {
		get {
			return gameCenterBonus;
		}
	}

	/// <summary>
	/// Row of the next gift after the given number of gifts received.
	/// </summary>
	public int GetNextIndex(int receivedCount) {
		return Math.Min(receivedCount, gifts.Length - 1);
	}

	/// <summary>
	/// Seconds to wait for the gift of the row since the previous gift.
	/// </summary>
	public long GetInterval(int index) {
		return gifts[index].interval;
	}

	/// <summary>
	/// Least bolts the gift of the row gives.
	/// </summary>
	public ulong GetMinimumLightings(int index) {
		return gifts[index].minimumLightings;
	}

	/// <summary>
	/// Most bolts the gift of the row gives.
	/// </summary>
	public ulong GetMaximumLightings(int index) {
		return gifts[index].maximumLightings;
	}

}
