/*
 * Static helpers that build IEnumerator sequences for Unity coroutines: chaining, frame skipping,
 * delayed or one-off actions, polling for a value, waiting on Animation or Animator playback, and
 * waiting for a touch with a deadline. Each helper only takes effect when passed to StartCoroutine
 * or yielded from a running coroutine.
 */
using System.Collections;
using UnityEngine;

public static class Coroutine {
  public delegate Result Function<Result>();

  public static IEnumerator Chain(MonoBehaviour instance, params IEnumerator[] actions) {
    foreach (var action in actions) {
      // Each action runs as a nested coroutine on instance and must finish before the next one
      // starts.
      yield return instance.StartCoroutine(action);
    }
  }

  /// <summary>
  /// A count of 0 finishes without yielding; a count of 3 waits three frames.
  /// </summary>
  public static IEnumerator Skip(uint count = 1) {
    for (int current = 0; current < count; ++current) {
      yield return null;
    }
  }

  public static IEnumerator Delayed(System.Action action, float delay) {
    yield return new WaitForSeconds(delay);
    action();
  }

  public static IEnumerator Do(System.Action action) {
    action();
    yield return 0;
  }

  public static IEnumerator Until<Result>(Function<Result> action, Result result) {
    // The function is re-evaluated once per frame and compared with Equals; if the first call
    // already matches, no frame is spent.
    while (!action().Equals(result)) {
      yield return null;
    }
  }

  public static IEnumerator WaitForAnimation(Animation animation) {
    // The do-while waits one frame before the first isPlaying check, so an animation started in
    // the same frame is already seen as playing.
    do {
      yield return null;
    }
    while(animation.isPlaying);
  }

  public static IEnumerator WaitForAnimations(Animation[] animations) {
    bool playing;
    do {
      playing = false;
      foreach (var animation in animations) {
        playing = animation.isPlaying || playing;
      }
      // The yielded bool has no special meaning to Unity and just waits a frame; an empty array
      // yields false once and ends.
      yield return playing;
    }
    while(playing);
  }

  public static IEnumerator WaitForAnimator(Animator animator) {
    var length = 0f;
    var clips = animator.runtimeAnimatorController.animationClips;
    // Waits for the longest clip in the controller, whichever clip is playing: clips of 0.5 and
    // 1.2 seconds give a 1.2 second wait.
    foreach (var clip in clips) {
      length = Mathf.Max(length, clip.length);
    }
    yield return new WaitForSeconds(length);
  }

  public static IEnumerator WaitForAnimator(Animator animator, int layer) {
    yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(layer).length);
  }

  public static IEnumerator WaitForAnimators(Animator[] animators) {
    var length = 0f;
    foreach (var animator in animators) {
      var clips = animator.runtimeAnimatorController.animationClips;
      foreach (var clip in clips) {
        length = Mathf.Max(length, clip.length);
      }
    }
    yield return new WaitForSeconds(length);
  }

  public static IEnumerator WaitForTappingWithTimeout(float timeout) {
    var until = Time.time + timeout;
    // The deadline is fixed on the first step, and the wait ends on the first frame with any
    // touch.
    while (Input.touchCount == 0 && Time.time < until) {
      yield return null;
    }
  }

  public static IEnumerator WaitForTappingWithAnimator(Animator animator) {
    var length = 0f;
    var until = Time.time;
    var clips = animator.runtimeAnimatorController.animationClips;
    foreach (var clip in clips) {
      length = Mathf.Max(length, clip.length);
    }
    // The timeout equals the longest clip length of the animator.
    until += length;
    while (Input.touchCount == 0 && Time.time < until) {
      yield return null;
    }
  }
}
