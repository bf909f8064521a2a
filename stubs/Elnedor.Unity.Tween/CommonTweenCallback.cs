// Stand-in for Elnedor.Unity.Tween.CommonTweenCallback (outside helper library): ready-made
// completion callbacks.
using Holoville.HOTween;
using UnityEngine;

namespace Elnedor.Unity.Tween
{
    /// <summary>Completion callbacks for tweens.</summary>
    public static class CommonTweenCallback
    {
        /// <summary>Destroys the game objects passed as the tween's parameters.</summary>
        public static void Remove(TweenEvent evt)
        {
            foreach (var parm in evt.parms)
            {
                var go = parm as GameObject;
                if (go != null) Object.Destroy(go);
            }
        }
    }
}
