// Game class missing from the source, written from its callers: extension methods on UnityEngine.Transform.

using UnityEngine;

/// <summary>
/// Extension methods on Transform that the game calls.
/// </summary>
public static class TransformExtensions {

	/// <summary>
	/// Sets the local rotation about Z to the given degrees, keeping the X and Y angles.
	/// </summary>
	public static void SetLocalRotationZ(this Transform transform, float z) {
		var angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(angles.x, angles.y, z);
	}

}
