// Stand-in for Elnedor.Unity.Utilities.MonoSingleton (outside helper library): one shared
// behaviour of a type in the scene.
using UnityEngine;

namespace Elnedor.Unity.Utilities
{
    /// <summary>The one shared behaviour of a type in the scene.</summary>
    public static class MonoSingleton<T> where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// The behaviour of the type in the scene: the one already found, else the first one in the
        /// scene, else a new object named after the type carrying it.
        /// </summary>
        public static T Instance
        {
            get
            {
                // A new scene destroys the objects of the last one; the behaviour goes with its object.
                if (!instance || !instance.gameObject) instance = Object.FindObjectOfType<T>();
                if (!instance) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
