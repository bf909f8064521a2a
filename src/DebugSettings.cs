// Game class missing from the source, written from its callers: the developer switches.

using UnityEngine;

/// <summary>
/// Developer switches. Debug mode is off in a shipped game; a test scene turns it on with
/// <see cref="ForceDebugMode"/>.
/// </summary>
public class DebugSettings : ScriptableObject {

	[SerializeField]
	protected bool enabled = false;

	[SerializeField]
	protected bool tutorial = false;

	[SerializeField]
	protected bool autoClick = false;

	/// <summary>
	/// Whether debug mode is on.
	/// </summary>
	public bool Enabled {
		get {
			return enabled;
		}
	}

	/// <summary>
	/// In debug mode, whether the battle and character tutorials are shown.
	/// </summary>
	public bool Tutorial {
		get {
			return tutorial;
		}
	}

	/// <summary>
	/// Whether the puzzle taps by itself.
	/// </summary>
	public bool AutoClick {
		get {
			return autoClick;
		}
	}

	/// <summary>
	/// Turns debug mode on.
	/// </summary>
	public void ForceDebugMode() {
		enabled = true;
	}

}
