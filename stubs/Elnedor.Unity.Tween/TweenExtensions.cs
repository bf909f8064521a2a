// Stand-in for the extension methods of Elnedor.Unity.Tween (outside helper library) that the
// game calls on game objects.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tween shortcuts on game objects.</summary>
    public static class TweenExtensions
    {
        /// <summary>Scales the object to the given even scale and back, each way in the given seconds, evenly (as ScaleTween.PingPongOnce).</summary>
        public static void PingPongOnce(this GameObject target, float scale, float time, float delay)
        {
            ScaleTween.PingPongOnce(target, scale, time, delay, EaseType.Linear, null);
        }
    }
}
