// Game class missing from the source, written from its callers: extension methods on UnityEngine.Animator.

using UnityEngine;

/// <summary>
/// Extension methods on Animator that the game calls.
/// </summary>
public static class AnimatorExtensions {

	/// <summary>
	/// Puts the current state of the base layer at the given normalized time (0 its start, 1 the
	/// end of its first loop) and lets it play on from there.
	/// </summary>
	public static void JumpTo(this Animator animator, float normalizedTime) {
		animator.SetTime(normalizedTime * animator.GetCurrentAnimatorStateInfo(0).length);
	}

}
