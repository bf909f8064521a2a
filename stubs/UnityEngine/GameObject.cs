// Stand-in for UnityEngine.GameObject (Unity 5 engine): the hierarchy, components,
// activation with its Awake/OnEnable/OnDisable messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An object of the scene or of a prefab, holding components.</summary>
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool placeholder;
        private bool active = true;

        /// <summary>Makes an active scene object with the given components.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.MakingPrefab;
            // An object of a scene or prefab file's data answers for the engine parts it lacks.
            placeholder = Engine.loadingDepth > 0;
            AddComponentInternal(typeof(RectTransform), false);
            Engine.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>The object's transform.</summary>
        public Transform transform { get { return (Transform)components[0]; } }

        /// <summary>This object.</summary>
        public GameObject gameObject { get { return this; } }

        /// <summary>Tag (unused by the stand-in beyond storing it).</summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>Layer.</summary>
        public int layer { get; set; }

        /// <summary>Own active flag.</summary>
        public bool activeSelf { get { return active; } }

        /// <summary>Active with every parent.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) if (!t.gameObject.active) return false;
                return true;
            }
        }

        internal void SetActiveSilently(bool value) { active = value; }

        /// <summary>Activates or deactivates; components get their messages.</summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Engine.ActiveStates(this);
            active = value;
            Engine.ActivationChanged(this, before);
        }

        /// <summary>Adds a component (its required ones first); Awake runs now on an active scene object.</summary>
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds a component (its required ones first); Awake runs now on an active scene object.</summary>
        public Component AddComponent(Type type)
        {
            return AddComponentInternal(type, true);
        }

        internal Component AddComponentInternal(Type type, bool fill)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponentInternal(req.m_Type0, fill);
            if (typeof(Transform).IsAssignableFrom(type) && components.Count > 0) return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (type.IsSubclassOf(typeof(Transform))) return component;
            if (fill) Placeholders.FillNew(component);
            return component;
        }

        /// <summary>First component of the type.</summary>
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        /// <summary>
        /// First component of the type. A placeholder object (what a scene or prefab file would
        /// hold) asked for an engine component it lacks gets one, as the file would have given it.
        /// </summary>
        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
            if (found == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !Placeholders.IsGameType(type))
                found = AddComponentInternal(type, true);
            return found;
        }

        /// <summary>Components of the type on this object.</summary>
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        /// <summary>First component of the type here or below (skipping inactive children unless asked).</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        /// <summary>First component of the type here or below; a placeholder object lacking it gets one, as GetComponent.</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var found = Engine.Descendants(this, includeInactive, true).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
            return found ?? GetComponent(type);
        }

        /// <summary>Components of the type here and below (skipping inactive children unless asked).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Descendants(this, includeInactive, true).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        /// <summary>First component of the type here or above.</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        /// <summary>Calls the named method on every component of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray()) if (c is MonoBehaviour) Engine.Send(c, methodName, value == null ? new object[0] : new[] { value });
        }

        /// <summary>The active scene object with the name, or with the path A/B.</summary>
        public static GameObject Find(string name) { return Engine.FindByPath(name, false); }
    }
}
