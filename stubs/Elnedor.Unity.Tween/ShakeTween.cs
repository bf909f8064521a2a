// Stand-in for Elnedor.Unity.Tween.ShakeTween (outside helper library): shakes an object about
// its local position over time.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tweens that shake an object.</summary>
    public static class ShakeTween
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Shakes the target's local position: the given seconds are cut into the given number of
        /// steps, each moving x and y to a random offset of at most the range from where the target
        /// was when the delay ended. Then the target is put back there and the callback is called.
        /// </summary>
        public static void Position(GameObject target, float time, int times, float range, float delay = 0f, TweenDelegate.TweenCallback callback = null)
        {
            TweenRunner.Run(target, time, delay, EaseType.Linear, () =>
            {
                var start = target.transform.localPosition;
                var step = -1;
                return t =>
                {
                    if (t >= 1f)
                    {
                        target.transform.localPosition = start;
                        return;
                    }
                    var now = (int)(t * times);
                    if (now == step) return;
                    step = now;
                    target.transform.localPosition = start + new Vector3(Offset(range), Offset(range), 0f);
                };
            }, callback == null ? null : new System.Action(callback));
        }

        private static float Offset(float range)
        {
            return (float)(random.NextDouble() * 2.0 - 1.0) * range;
        }
    }
}
