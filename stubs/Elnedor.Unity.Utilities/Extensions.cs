// Stand-in for the extension methods of Elnedor.Unity.Utilities (outside helper library) that the
// game calls on engine and .NET types.
using System.Collections.Generic;
using UnityEngine;

namespace Elnedor.Unity.Utilities
{
    /// <summary>Extension methods on lists.</summary>
    public static class ListExtensions
    {
        /// <summary>An element of the list at random (the default value when it is empty).</summary>
        public static T Pick<T>(this IList<T> list)
        {
            return RandomHelper.Pick(list);
        }
    }

    /// <summary>Extension methods on game objects.</summary>
    public static class GameObjectExtensions
    {
        /// <summary>Puts the object's Animator at the given normalized time of its current state.</summary>
        public static void JumpAnimation(this GameObject gameObject, float time = 0f)
        {
            var animator = gameObject.GetComponent<Animator>();
            animator.SetTime(time * animator.GetCurrentAnimatorStateInfo(0).length);
        }

        /// <summary>Plays the named state on the object's Animator (an already playing state goes on).</summary>
        public static void PlayAnimation(this GameObject gameObject, string stateName)
        {
            gameObject.GetComponent<Animator>().Play(stateName);
        }
    }

    /// <summary>Extension methods on sprite renderers.</summary>
    public static class SpriteRendererExtensions
    {
        /// <summary>Sets the alpha of the renderer's colour, keeping red, green and blue.</summary>
        public static void Alpha(this SpriteRenderer renderer, float alpha)
        {
            var color = renderer.color;
            color.a = alpha;
            renderer.color = color;
        }
    }
}
