// Stand-in for Elnedor.Unity.Tween.PositionTween (outside helper library): moves an object's world
// position over time, in a line or along an arc.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tweens of an object's world position.</summary>
    public static class PositionTween
    {
        /// <summary>
        /// Moves the target in a line from where it is when the delay ends to the given world
        /// position in the given seconds, then calls the callback with the parameters.
        /// </summary>
        public static void To(GameObject target, Vector3 position, float time, float delay = 0f, EaseType easeType = EaseType.Linear,
                              TweenDelegate.TweenCallbackWParms callback = null, params object[] parms)
        {
            TweenRunner.Run(target, time, delay, easeType, () =>
            {
                var start = target.transform.position;
                return t => target.transform.position = TweenRunner.Lerp(start, position, t);
            }, TweenRunner.Callback(callback, parms));
        }

        /// <summary>
        /// Moves the target to the given world position along an arc that rises the given height
        /// above the straight line at its middle, in the given seconds, then calls the callback with
        /// the parameters. A jump in place is an arc to the start position.
        /// </summary>
        public static void Parabola(GameObject target, Vector3 position, float height, float time, float delay = 0f,
                                    EaseType easeType = EaseType.Linear, TweenDelegate.TweenCallbackWParms callback = null, params object[] parms)
        {
            TweenRunner.Run(target, time, delay, easeType, () =>
            {
                var start = target.transform.position;
                return t =>
                {
                    var point = TweenRunner.Lerp(start, position, t);
                    point.y += height * 4f * t * (1f - t);
                    target.transform.position = point;
                };
            }, TweenRunner.Callback(callback, parms));
        }
    }
}
