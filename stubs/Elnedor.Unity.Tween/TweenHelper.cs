// Stand-in for Elnedor.Unity.Tween.TweenHelper (outside helper library): tweens a named colour
// property of a component over time.
using System;
using System.Reflection;
using Holoville.HOTween;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elnedor.Unity.Tween
{
    /// <summary>Tweens of a member named at run time.</summary>
    public static class TweenHelper
    {
        /// <summary>
        /// Changes the target's named colour property (or field) from its value when the delay ends
        /// to the given colour in the given seconds, evenly.
        /// </summary>
        public static void Create(Object target, string property, object value, float time, float delay)
        {
            var end = (Color)value;
            var type = target.GetType();
            var prop = type.GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
            var field = prop == null ? type.GetField(property, BindingFlags.Instance | BindingFlags.Public) : null;
            Func<Color> get = () => (Color)(prop != null ? prop.GetValue(target) : field.GetValue(target));
            Action<Color> set = c => { if (prop != null) prop.SetValue(target, c); else field.SetValue(target, c); };
            TweenRunner.Run(target, time, delay, EaseType.Linear, () =>
            {
                var start = get();
                return t => set(new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t,
                                          start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t));
            }, null);
        }
    }
}
