// Game class missing from the source, written from its callers: the advertisements by placement.

using System.Collections.Generic;

/// <summary>
/// Keeps the advertisement shown at each placement. GameController registers one for each
/// placement in the advertisement settings; the results screen, the shop and the quests look
/// them up here.
/// </summary>
public class AdvertisementManager : Manager<AdvertisementManager> {

	protected Dictionary<Placement, Elnedor.Unity.Advertisements.Advertisement> advertisements;

	/// <summary>
	/// The advertisement registered for the placement, or null when none was.
	/// </summary>
	public Elnedor.Unity.Advertisements.Advertisement this[Placement placement] {
		get {
			Elnedor.Unity.Advertisements.Advertisement advertisement;
			return advertisements.TryGetValue(placement, out advertisement) ? advertisement : null;
		}
	}

	/// <summary>
	/// Sets the advertisement for the placement, in place of any registered before.
	/// </summary>
	public void Register(Placement placement, Elnedor.Unity.Advertisements.Advertisement advertisement) {
		advertisements[placement] = advertisement;
	}

	/// <summary>
	/// Forgets every registered advertisement.
	/// </summary>
	public override void Reset() {
		advertisements = new Dictionary<Placement, Elnedor.Unity.Advertisements.Advertisement>();
	}

}
