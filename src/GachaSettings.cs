// Game class missing from the source, written from its callers: the gacha's price and pool.

using System;
using UnityEngine;

/// <summary>
/// The gacha: the bolts a draw costs and the characters it draws from, with their weights. The
/// pool holds the starting team, which draws level up, and the gacha's own red character.
/// </summary>
public class GachaSettings : ScriptableObject {

	/// <summary>
	/// Called once for each character of the pool with its draw weight.
	/// </summary>
	public delegate void GachaEntityEvent(uint id, uint weight);

	/// <summary>
	/// One character of the pool and its draw weight.
	/// </summary>
	[Serializable]
	protected class GachaEntity {
		public uint characterId;
		public uint weight;
	}

	[SerializeField]
	protected ulong costPerDraw = 10;

	[SerializeField]
	protected GachaEntity[] entities = new GachaEntity[] {
		new GachaEntity { characterId = 1, weight = 10 },
		new GachaEntity { characterId = 2, weight = 10 },
		new GachaEntity { characterId = 3, weight = 10 },
		new GachaEntity { characterId = 4, weight = 10 },
		new GachaEntity { characterId = 5, weight = 5 },
	};

	/// <summary>
	/// Bolts one draw costs.
	/// </summary>
	public ulong CostPerDraw {
		get {
			return costPerDraw;
		}
	}

	/// <summary>
	/// Whether the bolts pay for a draw.
	/// </summary>
	public bool IsGachaDrawable(ulong lightenings) {
		return lightenings >= costPerDraw;
	}

	/// <summary>
	/// How many draws the bolts pay for.
	/// </summary>
	public ulong GetAvailableTimes(ulong lightenings) {
		return lightenings / costPerDraw;
	}

	/// <summary>
	/// Calls the handler with each character id of the pool and its draw weight, in table order.
	/// </summary>
	public void EachEntityEvent(GachaEntityEvent handler) {
		foreach (var entity in entities) {
			handler(entity.characterId, entity.weight);
		}
	}

}
