using System.Collections.Generic;

// The enemy manager
public class EnemyManager : Manager<EnemyManager> {
	// Members
	protected Dictionary<uint, EnemyModel> container;

	// Constructor
	public EnemyManager() {
	}

	// Load an enemy
	public void Load(EnemyModel model) {
		// The first model loaded for an id wins; later models with the same id are ignored rather
		// than replacing it.
		if (!container.ContainsKey(model.Id)) {
			container.Add(model.Id, model);
		}
	}

	// Get an enemy
	public EnemyModel Get(uint id) {
		if (container.ContainsKey(id)) {
			return container[id];
		}
		
		// Unknown ids give null, so callers must check before use.
		return null;
	}

	// Implementations
	public override void Reset() {
		container = new Dictionary<uint, EnemyModel>();
	}
}
