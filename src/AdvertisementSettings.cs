// Game class missing from the source, written from its callers: the video advertisements.

using System;
using UnityEngine;

/// <summary>
/// The video advertisements: the ad name shown at each placement, and the range of bolts a
/// watched shop or reward advertisement gives.
/// </summary>
public class AdvertisementSettings : ScriptableObject {

	/// <summary>
	/// Called once for each placement with the name of its advertisement.
	/// </summary>
	public delegate void AdvertisementMappingHandler(string name, Placement placement);

	/// <summary>
	/// One placement and the name of its advertisement.
	/// </summary>
	[Serializable]
	protected class AdvertisementMapping {
		public string name;
		public Placement placement;
	}

	[SerializeField]
	protected AdvertisementMapping[] mappings = new AdvertisementMapping[] {
		new AdvertisementMapping { name = "shopVideo", placement = Placement.Shop },
		new AdvertisementMapping { name = "doubleVideo", placement = Placement.Double },
		new AdvertisementMapping { name = "rewardVideo", placement = Placement.Reward },
		new AdvertisementMapping { name = "retryVideo", placement = Placement.Retry },
		new AdvertisementMapping { name = "changeVideo", placement = Placement.Change },
		new AdvertisementMapping { name = "questVideo", placement = Placement.Quest },
	};

	[SerializeField]
	protected ulong minimumLightings = 3;

	[SerializeField]
	protected ulong maximumLightings = 5;

	/// <summary>
	/// Least bolts a watched advertisement gives.
	/// </summary>
	public ulong MinimumLightings {
		get {
			return minimumLightings;
		}
	}

	/// <summary>
	/// Most bolts a watched advertisement gives.
	/// </summary>
	public ulong MaximumLightings {
		get {
			return maximumLightings;
		}
	}

	/// <summary>
	/// Calls the handler with each advertisement name and its placement, in table order.
	/// </summary>
	public void EachAdvertisementMapping(AdvertisementMappingHandler handler) {
		foreach (var mapping in mappings) {
			handler(mapping.name, mapping.placement);
		}
	}

}
