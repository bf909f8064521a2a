// Game class missing from the source, written from its callers: the access point of the game data assets.

using UnityEngine;

/// <summary>
/// Gives the game data asset of type <typeparamref name="T"/>, loaded on first use from the
/// resource named after the type (for example <c>Resources/GameSettings</c>). It needs no scene
/// object, so it can be read from any constructor. The resources keep one asset per path, so
/// every read gives the same object.
/// </summary>
public static class Settings<T> where T : ScriptableObject {

	/// <summary>
	/// The data asset, loaded by its type name.
	/// </summary>
	public static T Instance {
		get {
			return Resources.Load<T>(typeof(T).Name);
		}
	}

}
