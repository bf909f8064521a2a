// Stand-in for Elnedor.Unity.Tween.RotateTween (outside helper library): spins an object about
// its z axis over time.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tweens of an object's local rotation.</summary>
    public static class RotateTween
    {
        /// <summary>
        /// Turns the target the given number of full circles about its z axis in the given seconds,
        /// clockwise or anticlockwise, ending at the rotation it started from.
        /// </summary>
        public static void Circle(GameObject target, float time, float delay, EaseType easeType, int circles, bool clockwise)
        {
            TweenRunner.Run(target, time, delay, easeType, () =>
            {
                var start = target.transform.localEulerAngles;
                var turn = (clockwise ? -360f : 360f) * circles;
                return t => target.transform.localEulerAngles = new Vector3(start.x, start.y, start.z + turn * t);
            }, null);
        }
    }
}
