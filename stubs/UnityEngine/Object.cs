// Stand-in for UnityEngine.Object (Unity 5 engine): names, the destroyed-is-null check,
// Destroy at the end of the frame, Instantiate as a deep copy, FindObjectOfType over the scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of every engine object.</summary>
    public partial class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = nextId++;
        internal bool destroyed;
        internal bool destroyPending;

        /// <summary>The object's name.</summary>
        public virtual string name { get; set; } = "";

        /// <summary>A number unique to this object.</summary>
        public int GetInstanceID() { return instanceId; }

        /// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        /// <summary>Negation of ==.</summary>
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>True while the object exists.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <inheritdoc/>
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        /// <inheritdoc/>
        public override int GetHashCode() { return instanceId; }

        /// <inheritdoc/>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroys the object at the end of this frame, or after the given seconds.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (t > 0f) { Engine.Later(t, () => Destroy(obj)); return; }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            Engine.QueueDestroy(obj);
        }

        /// <summary>Keeps the object through scene loads (one scene here: nothing to do).</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Deep copy of the object's hierarchy.</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }

        /// <summary>Deep copy placed under the parent.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays); }

        /// <summary>The first live scene object of the type on an active object.</summary>
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>The first live scene object of the type on an active object.</summary>
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        /// <summary>Every live scene object of the type on an active object.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>Every live scene object of the type on an active object.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && c) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
