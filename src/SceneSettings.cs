// Game class missing from the source, written from its callers: the data of the logical scenes.

using UnityEngine;

/// <summary>
/// Scene data: the scene the game enters once the introduction has played.
/// </summary>
public class SceneSettings : ScriptableObject {

	[SerializeField]
	protected Scene defaultStartScene = Scene.Main;

	/// <summary>
	/// The scene entered after the introduction.
	/// </summary>
	public Scene DefaultStartScene {
		get {
			return defaultStartScene;
		}
	}

}
