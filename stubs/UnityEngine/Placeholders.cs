// Stand-in for what a Unity 5 scene or prefab file would hold (not a Unity API): fills each null
// serialized field of a component or ScriptableObject made at run time with a placeholder (the
// owner's child named after the field where there is one; a serializable class's under a child
// named after it), and copies serialized fields for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private static readonly Assembly engine = typeof(Object).Assembly;
        private static readonly List<object> making = new List<object>();

        internal static bool IsGameType(Type t) { return t.Assembly != engine; }

        /// <summary>The fields Unity would serialize on the type, base classes included.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && IsGameType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !typeof(System.Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && !t.IsArray && !t.IsGenericType && !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(System.Delegate).IsAssignableFrom(t) && (IsGameType(t) || !t.IsValueType);
        }

        /// <summary>Fills a component added at run time, then wakes it if its object is active in the scene; a file's data being loaded is filled after.</summary>
        internal static void FillNew(Component component)
        {
            if (Engine.loadingDepth > 0) return;
            // Unity leaves a null object reference in a component added at run time as it is; this
            // stub instead fills each null serialized field, making child GameObjects, components
            // or assets as it needs them.
            Fill(component);
            Engine.Awaken(component.gameObject);
        }

        /// <summary>Fills every component of the object and of everything below it.</summary>
        internal static void FillAll(GameObject go)
        {
            foreach (var c in Engine.Descendants(go, true).SelectMany(g => g.components).ToArray()) Fill(c);
        }

        /// <summary>
        /// Fills the null serialized fields of an object (component, ScriptableObject or
        /// serializable class); the placeholders of a serializable class's fields go under the child
        /// named after the field that holds it, as a prefab groups them.
        /// </summary>
        internal static void Fill(object target, GameObject owner = null)
        {
            if (!IsGameType(target.GetType())) return;
            making.Add(target);
            try
            {
                owner = owner ?? (target as Component)?.gameObject;
                foreach (var f in SerializedFields(target.GetType()))
                {
                    var current = f.GetValue(target);
                    if (current is Object o ? !ReferenceEquals(o, null) : current != null)
                    {
                        if (f.FieldType.IsValueType && IsSerializableClass(f.FieldType)) { Fill(current, Group(f.Name, owner)); f.SetValue(target, current); }
                        continue;
                    }
                    var value = Make(f.FieldType, f.Name, owner);
                    if (value != null) f.SetValue(target, value);
                }
            }
            finally { making.Remove(target); }
        }

        /// <summary>The owner's child named after a serializable class's field, made if there is none.</summary>
        private static GameObject Group(string name, GameObject owner)
        {
            return owner == null ? null : Named(name, owner) ?? Child(name, owner);
        }

        /// <summary>The owner's child with the name, if any.</summary>
        private static GameObject Named(string name, GameObject owner)
        {
            return owner?.transform.children.FirstOrDefault(c => c.name == name && !c.gameObject.destroyed)?.gameObject;
        }

        private static object Make(Type type, string name, GameObject owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            var cycle = making.LastOrDefault(type.IsInstanceOfType);
            if (cycle != null) return cycle;
            // A field points at the owner's child named after it, where there is one: a widget of a
            // prefab that several components share.
            var named = Named(name, owner);
            if (type == typeof(GameObject)) return named ?? Child(name, owner);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.ContainsGenericParameters) return null;
                var widget = named?.GetComponent(type) ?? (named != null && !IsGameType(type) ? named.AddComponentInternal(type, false) : null);
                if (widget != null) return widget;
                if (IsGameType(type) && typeof(MonoBehaviour).IsAssignableFrom(type))
                {
                    // Unity never points an empty field at an existing scene object; this stub
                    // hands over the one live object of the type in Engine.roots when there is
                    // exactly one.
                    var inScene = Engine.roots.Where(c => c && type.IsInstanceOfType(c)).ToArray();
                    if (inScene.Length == 1) return inScene[0];
                }
                var go = Child(name, owner);
                var component = go.AddComponentInternal(type, false);
                foreach (var c in go.components.ToArray()) Fill(c);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (IsSerializableClass(type))
            {
                var instance = Activator.CreateInstance(type, true);
                Fill(instance, Group(name, owner));
                return instance;
            }
            return null;
        }

        private static GameObject Child(string name, GameObject owner)
        {
            var go = new GameObject(name) { placeholder = true };
            if (owner != null)
            {
                go.transform.parentTransform = owner.transform;
                owner.transform.children.Add(go.transform);
                Engine.SetPrefab(go, owner.isPrefab);
            }
            return go;
        }
    }

    /// <summary>Deep copies for Instantiate: the hierarchy, components and serialized fields, references into the copy pointing at the copies.</summary>
    internal static class Cloner
    {
        private static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

        internal static GameObject GameObjectOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays = false)
        {
            var map = new Dictionary<Object, Object>();
            var sourceRoot = GameObjectOf(original);
            if (sourceRoot == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CopyTree(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map.ToArray()) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            if (parent != null)
            {
                var p = root.transform.localPosition;
                root.transform.SetParent(parent, false);
                // Only the position is kept in world space here, with rotation and scale kept as
                // local values by SetParent(parent, false); Unity keeps the world rotation and
                // scale as well when worldPositionStays is true.
                if (worldPositionStays) root.transform.position = p;
            }
            Engine.Awaken(root);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.SetActiveSilently(source.activeSelf);
            copy.placeholder = source.placeholder;
            copy.tag = source.tag;
            copy.layer = source.layer;
            var t = source.transform;
            map[t] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in t.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool game = Placeholders.IsGameType(t);
                if (!game && engineBases.Contains(t) && t != typeof(Behaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !game) continue;
                    if (game && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
                    if (typeof(System.Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map, game));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool game)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, game), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, game));
                    return newList;
                // Unity does not serialize dictionaries, so its clone keeps whatever its own
                // constructor set; this stub copies the entries into a new dictionary, sharing the
                // keys and mapping each value through the copy map.
                case IDictionary dict:
                    var newDict = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict) newDict[e.Key] = CopyValue(e.Value, map, game);
                    return newDict;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is System.Delegate))
            {
                var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
