// Stand-in for UnityEngine.Resources and ScriptableObject (Unity 5 engine). There are no asset
// files: the first load of a path makes a placeholder prefab named after the path's last part
// holding the asked component, a ScriptableObject instance (its own field initialisers are its
// data) or a blank asset. What a file would hold beyond that is the program's: Resources.Made
// gives it, once per path. The same path gives the same object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Loads assets by path.</summary>
    public static class Resources
    {
        private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Clear() { assets = new Dictionary<string, Object>(); }

        /// <summary>
        /// What the asset files hold (not a Unity API): called once with the path and the new
        /// prefab or ScriptableObject when a path is first loaded, before its null fields get
        /// placeholders. Objects and components it makes belong to the prefab and get no messages.
        /// </summary>
        public static Action<string, Object> Made;

        /// <summary>Runs Made on a new asset as the asset file's data.</summary>
        private static void ApplyMade(string path, Object asset)
        {
            Engine.prefabDepth++;
            Engine.loadingDepth++;
            try { Made?.Invoke(path, asset); }
            finally { Engine.loadingDepth--; Engine.prefabDepth--; }
        }

        /// <summary>The asset at the path, as the type.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>The asset at the path, as the type.</summary>
        public static Object Load(string path, Type type)
        {
            var last = path.Split('/').Last();
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                if (!assets.TryGetValue(path, out var found) || !(found is GameObject))
                {
                    Engine.prefabDepth++;
                    try { found = new GameObject(last) { placeholder = true }; }
                    finally { Engine.prefabDepth--; }
                    assets[path] = found;
                    ApplyMade(path, found);
                    Placeholders.FillAll((GameObject)found);
                }
                var prefab = (GameObject)found;
                if (type == typeof(GameObject)) return prefab;
                var component = prefab.GetComponent(type);
                if (component == null && !type.IsAbstract)
                {
                    component = prefab.AddComponentInternal(type, false);
                    foreach (var c in prefab.components.ToArray()) Placeholders.Fill(c);
                }
                return component;
            }
            if (!assets.TryGetValue(path, out var asset) || !type.IsInstanceOfType(asset))
            {
                if (type.IsAbstract) return null;
                asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type, so => ApplyMade(path, so)) : (Object)Activator.CreateInstance(type, true);
                asset.name = last;
                assets[path] = asset;
            }
            return asset;
        }

        /// <summary>Loads on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>Loads on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { loaded = Load(path, type) };
            Engine.NextFrame(() => request.isDone = true);
            return request;
        }

        /// <summary>Unloads the assets nothing references (nothing to free here): done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    /// <summary>A data asset.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>Makes an instance, its null serialized fields filled with placeholders.</summary>
        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, null); }

        /// <summary>Makes an instance, gives it its data, then fills its null serialized fields with placeholders.</summary>
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> data)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            data?.Invoke(instance);
            Engine.prefabDepth++;
            try { Placeholders.Fill(instance); }
            finally { Engine.prefabDepth--; }
            return instance;
        }
    }
}
