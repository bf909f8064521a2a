// Stand-in for Elnedor.Unity.Tween.ScaleTween (outside helper library): scales an object evenly
// on all axes over time.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tweens of an object's local scale.</summary>
    public static class ScaleTween
    {
        /// <summary>Scales the target from its scale when the delay ends to the given even scale in the given seconds.</summary>
        public static void Once(GameObject target, float scale, float time, float delay = 0f, EaseType easeType = EaseType.Linear)
        {
            TweenRunner.Run(target, time, delay, easeType, () =>
            {
                var start = target.transform.localScale;
                var end = Vector3.one * scale;
                return t => target.transform.localScale = TweenRunner.Lerp(start, end, t);
            }, null);
        }

        /// <summary>
        /// Scales the target to the given even scale in the given seconds and back to its scale
        /// when the delay ended in as many again, then calls the callback with the parameters.
        /// </summary>
        public static void PingPongOnce(GameObject target, float scale, float time, float delay, EaseType easeType,
                                        TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            TweenRunner.Run(target, time * 2f, delay, EaseType.Linear, () =>
            {
                var start = target.transform.localScale;
                var end = Vector3.one * scale;
                return t =>
                {
                    var leg = t * 2f;
                    target.transform.localScale = leg <= 1f
                        ? TweenRunner.Lerp(start, end, TweenRunner.Ease(easeType, leg))
                        : TweenRunner.Lerp(end, start, TweenRunner.Ease(easeType, leg - 1f));
                };
            }, TweenRunner.Callback(callback, parms));
        }
    }
}
