// Stand-in for Elnedor.Unity.Utilities.GameObjectPool (outside helper library): named pools of
// copies of a prefab, handed out and taken back.
using System.Collections.Generic;
using UnityEngine;

namespace Elnedor.Unity.Utilities
{
    /// <summary>Named pools of inactive copies of a prefab under a parent object.</summary>
    public class GameObjectPool : MonoBehaviour
    {
        private class Pool
        {
            public GameObject parent;
            public GameObject prefab;
            public readonly Stack<GameObject> free = new Stack<GameObject>();
        }

        private readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();

        /// <summary>
        /// Makes the given count of inactive copies of the prefab under the parent, kept under the
        /// name; a name already used gets the copies added and the new parent and prefab.
        /// </summary>
        public void AddPool(string name, GameObject parent, GameObject prefab, int count)
        {
            Pool pool;
            if (!pools.TryGetValue(name, out pool))
            {
                pool = new Pool();
                pools.Add(name, pool);
            }
            pool.parent = parent;
            pool.prefab = prefab;
            for (var i = 0; i < count; i++) pool.free.Push(Make(pool));
        }

        /// <summary>
        /// Activates and hands out a copy from the named pool, or a new copy of its prefab under its
        /// parent when none is left. The pool must have been added.
        /// </summary>
        public GameObject Get(string name)
        {
            var pool = pools[name];
            GameObject obj = null;
            while (!obj && pool.free.Count > 0) obj = pool.free.Pop();
            if (!obj) obj = Make(pool);
            obj.SetActive(true);
            return obj;
        }

        /// <summary>Deactivates the object and puts it back in the named pool, under the pool's parent.</summary>
        public void Recycle(string name, GameObject obj)
        {
            var pool = pools[name];
            obj.SetActive(false);
            obj.transform.SetParent(pool.parent.transform, false);
            if (!pool.free.Contains(obj)) pool.free.Push(obj);
        }

        private static GameObject Make(Pool pool)
        {
            var obj = Instantiate(pool.prefab, pool.parent.transform, false);
            obj.SetActive(false);
            return obj;
        }
    }
}
