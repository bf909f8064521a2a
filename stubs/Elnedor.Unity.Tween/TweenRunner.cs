// Stand-in for the tween driver of Elnedor.Unity.Tween (outside helper library, built on HOTween):
// a hidden behaviour whose coroutines run every tween on the engine's scaled clock.
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elnedor.Unity.Tween
{
    /// <summary>
    /// Runs tweens as coroutines on one hidden object, made when the first tween of a scene starts.
    /// A tween waits its delay, reads its start value, moves on each frame by the scaled frame time,
    /// sets its final value and then calls its completion callback. A tween whose target is
    /// destroyed stops without a callback.
    /// </summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;

        /// <summary>The runner of the current scene, made on first use.</summary>
        private static TweenRunner Instance
        {
            get
            {
                // A new scene destroys the objects of the last one; the runner goes with its object.
                if (!instance || !instance.gameObject) instance = new GameObject("Tweens").AddComponent<TweenRunner>();
                return instance;
            }
        }

        /// <summary>
        /// Starts a tween on the target: after the delay, begin reads the start value and gives the
        /// function that applies a progress (eased, 0 at the start, 1 at the end); when the time has
        /// run, the progress 1 is applied and complete is called.
        /// </summary>
        internal static void Run(Object target, float time, float delay, EaseType ease, Func<Action<float>> begin, Action complete)
        {
            Instance.StartCoroutine(Routine(target, time, delay, ease, begin, complete));
        }

        /// <summary>Calls a completion callback with its parameters, if there is one.</summary>
        internal static Action Callback(TweenDelegate.TweenCallbackWParms callback, object[] parms)
        {
            if (callback == null) return null;
            return () => callback(new TweenEvent(parms));
        }

        private static IEnumerator Routine(Object target, float time, float delay, EaseType ease, Func<Action<float>> begin, Action complete)
        {
            float waited = 0f;
            while (waited < delay)
            {
                yield return null;
                waited += Time.deltaTime;
            }
            if (!target) yield break;
            var apply = begin();
            float elapsed = 0f;
            while (elapsed < time)
            {
                apply(Ease(ease, elapsed / time));
                yield return null;
                if (!target) yield break;
                elapsed += Time.deltaTime;
            }
            apply(1f);
            if (complete != null) complete();
        }

        /// <summary>The eased progress for a linear progress t from 0 to 1.</summary>
        internal static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInBack:
                    const float overshoot = 1.70158f;
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case EaseType.EaseOutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                default:
                    return t;
            }
        }

        /// <summary>The point a fraction t of the way from a to b.</summary>
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
