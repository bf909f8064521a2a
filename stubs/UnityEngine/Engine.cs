// Stand-in for the Unity 5 player loop (not a Unity API): the live scene, messages sent by name,
// activation, frames of a fixed 1/30 s with Start, Update, animation events, coroutines, Invoke
// and end-of-frame destroys. The host and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The stand-in's scene and player loop, driven by the host and the tests.</summary>
    public static class Engine
    {
        /// <summary>Seconds of one frame before Time.timeScale.</summary>
        public const float FrameSeconds = 1f / 30f;

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at, repeat;
            public Action action;
        }

        private static List<GameObject> scene = new List<GameObject>();
        private static List<Object> destroyQueue = new List<Object>();
        private static List<Invocation> invocations = new List<Invocation>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<Component> roots = new List<Component>();
        internal static int prefabDepth;
        internal static int loadingDepth;

        /// <summary>Raised at the end of each frame, after destroys (the host reads input here).</summary>
        public static event Action OnFrameEnd;

        internal static bool MakingPrefab { get { return prefabDepth > 0; } }

        /// <summary>Empties the scene, the assets and the clock: a fresh start.</summary>
        public static void NewScene()
        {
            foreach (var go in scene.ToArray())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            scene = new List<GameObject>();
            destroyQueue = new List<Object>();
            invocations = new List<Invocation>();
            nextFrame = new List<Action>();
            Coroutine.running.Clear();
            roots = new List<Component>();
            OnFrameEnd = null;
            Resources.Clear();
            Time.Reset();
            Input.Reset();
        }

        /// <summary>
        /// Creates the scene's root objects as a scene load does: every object first, each with its
        /// components, then what the scene file holds (wire: values and children, which get no
        /// messages yet), then the null serialized references are filled, then Awake and OnEnable.
        /// </summary>
        public static GameObject[] LoadScene((string name, Type[] components)[] objects, Action<GameObject[]> wire = null)
        {
            var made = new List<GameObject>();
            prefabDepth++;
            try
            {
                foreach (var (name, types) in objects)
                {
                    var go = new GameObject(name);
                    foreach (var t in types) go.AddComponentInternal(t, false);
                    made.Add(go);
                }
            }
            finally { prefabDepth--; }
            foreach (var go in made) SetPrefab(go, false);
            loadingDepth++;
            try { wire?.Invoke(made.ToArray()); }
            finally { loadingDepth--; }
            roots.AddRange(made.SelectMany(g => g.components));
            foreach (var go in made) Placeholders.FillAll(go);
            foreach (var go in made) Awaken(go);
            return made.ToArray();
        }

        internal static void Register(GameObject go) { if (!go.isPrefab) scene.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToArray(); }

        internal static void SetPrefab(GameObject go, bool prefab)
        {
            foreach (var g in Descendants(go, true))
            {
                if (g.isPrefab == prefab) continue;
                g.isPrefab = prefab;
                if (prefab) scene.Remove(g); else scene.Add(g);
            }
        }

        /// <summary>
        /// The object and everything below it, in hierarchy order; without includeInactive, only
        /// what is active below the object (and the object itself only when active, unless evenRoot).
        /// </summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive, bool evenRoot = false)
        {
            if (!includeInactive && !evenRoot && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                if (includeInactive || child.gameObject.activeSelf)
                    foreach (var d in Descendants(child.gameObject, includeInactive, true)) yield return d;
        }

        /// <summary>Whether the component gets messages: a live, enabled scene component on an active object.</summary>
        internal static bool IsLive(Component c)
        {
            return c && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static Dictionary<Component, bool> ActiveStates(GameObject go)
        {
            return Descendants(go, true).SelectMany(g => g.components).ToDictionary(c => c, IsLive);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable where activation changed, and stops coroutines of deactivated objects.</summary>
        internal static void ActivationChanged(GameObject go, Dictionary<Component, bool> before)
        {
            if (go.isPrefab) return;
            foreach (var g in Descendants(go, true).ToArray())
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour m)) continue;
                    bool was = before.TryGetValue(c, out var w) && w;
                    if (!g.activeInHierarchy) m.StopAllCoroutines();
                    if (g.activeInHierarchy && !m.awoken) { Wake(m); continue; }
                    bool now = IsLive(c);
                    if (now && !was) Send(m, "OnEnable");
                    else if (!now && was) Send(m, "OnDisable");
                }
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour m) || b.gameObject.isPrefab || !b.gameObject.activeInHierarchy) return;
            if (!m.awoken) { Wake(m); return; }
            bool now = IsLive(b);
            if (now && !was) Send(m, "OnEnable");
            else if (!now && was) Send(m, "OnDisable");
        }

        /// <summary>Awake (and OnEnable) for every not yet awoken behaviour on the active part of the hierarchy.</summary>
        internal static void Awaken(GameObject go)
        {
            if (go.isPrefab) return;
            foreach (var g in Descendants(go, false).ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour m && !m.awoken && g.activeInHierarchy) Wake(m);
        }

        private static void Wake(MonoBehaviour m)
        {
            m.awoken = true;
            Send(m, "Awake");
            if (IsLive(m)) Send(m, "OnEnable");
        }

        /// <summary>Calls the named method by reflection, logging what it throws; returns its result.</summary>
        internal static object Send(Component target, string name, params object[] args)
        {
            var method = Method(target.GetType(), name, args.Length);
            if (method == null && args.Length == 1) { method = Method(target.GetType(), name, 0); args = new object[0]; }
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static MethodInfo Method(Type type, string name, int arity)
        {
            lock (methods)
            {
                var key = (type, name + "/" + arity);
                if (methods.TryGetValue(key, out var found)) return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arity && !m.IsGenericMethodDefinition);
                methods[key] = found;
                return found;
            }
        }

        internal static void QueueDestroy(Object obj) { destroyQueue.Add(obj); }

        private static List<Action> nextFrame = new List<Action>();

        internal static void NextFrame(Action action) { nextFrame.Add(action); }

        internal static void Later(float seconds, Action action)
        {
            invocations.Add(new Invocation { at = Time.time + seconds, repeat = -1f, action = action });
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        /// <summary>Destroys an object and, for a GameObject, its children, with OnDisable and OnDestroy.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = Descendants(go, true).ToArray();
                foreach (var g in all.Reverse())
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                foreach (var g in all) { g.destroyed = true; scene.Remove(g); }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                CancelInvoke(m, null);
                if (m.awoken && IsLive(m)) Send(m, "OnDisable");
                if (m.awoken) Send(m, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames until the given (scaled) seconds have passed.</summary>
        public static void Wait(float seconds)
        {
            var until = Time.time + seconds;
            int guard = (int)(seconds / FrameSeconds) + 1;
            do { Frame(); } while (Time.time < until && (Time.timeScale > 0f || --guard > 0));
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return scene.ToArray().Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
        }

        private static void Frame()
        {
            Time.Advance(FrameSeconds);
            var due = nextFrame;
            nextFrame = new List<Action>();
            foreach (var action in due) action();
            foreach (var m in LiveBehaviours())
            {
                if (!IsLive(m) || m.started || !m.awoken) continue;
                m.started = true;
                var result = Send(m, "Start");
                if (result is System.Collections.IEnumerator routine) m.StartCoroutine(routine);
            }
            foreach (var m in LiveBehaviours()) if (IsLive(m) && m.started) Send(m, "Update");
            foreach (var a in scene.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<Animator>().ToArray()))
                a.FireEvents(IsLive(a));
            foreach (var m in LiveBehaviours()) if (IsLive(m) && m.started) Send(m, "LateUpdate");
            RunCoroutines(false);
            foreach (var inv in invocations.Where(i => Time.time >= i.at).ToArray())
            {
                if (inv.repeat >= 0f) inv.at += Mathf.Max(inv.repeat, FrameSeconds);
                else invocations.Remove(inv);
                if (inv.action != null) inv.action();
                else if (inv.target) Send(inv.target, inv.method);
                else invocations.Remove(inv);
            }
            Camera.RenderAll();
            RunCoroutines(true);
            foreach (var obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
            Input.EndFrame();
            OnFrameEnd?.Invoke();
        }

        /// <summary>Resumes the coroutines of active objects in the order they last yielded, timed waits last.</summary>
        private static void RunCoroutines(bool endOfFrame)
        {
            var due = Coroutine.running.Where(c => c.Owner && !c.Owner.gameObject.isPrefab && c.Owner.gameObject.activeInHierarchy)
                .OrderBy(c => c.WaitsForTime ? 1 : 0).ThenBy(c => c.seq).Select(c => (c, c.seq)).ToArray();
            foreach (var (c, seq) in due)
                if (!c.done && c.seq == seq && c.Ready(endOfFrame)) c.Step();
        }

        /// <summary>The active scene object at the name or path (A/B: B below an object named A).</summary>
        public static GameObject FindByPath(string path, bool onlyActive = true)
        {
            return FindAllByPath(path, onlyActive).FirstOrDefault();
        }

        /// <summary>Every (active) scene object with the name or path.</summary>
        public static IEnumerable<GameObject> FindAllByPath(string path, bool onlyActive = true)
        {
            var parts = path.Split('/');
            foreach (var go in SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || (onlyActive && !go.activeInHierarchy)) continue;
                int i = parts.Length - 2;
                for (var t = go.transform.parentTransform; t != null && i >= 0; t = t.parentTransform)
                    if (t.name == parts[i]) i--;
                if (i < 0) yield return go;
            }
        }

        /// <summary>The object's path from its root, names joined with '/'.</summary>
        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parentTransform) names.Insert(0, t.name);
            return string.Join("/", names);
        }

        /// <summary>Sends OnMouseDown then OnMouseUp to the object's behaviours, as a tap on its collider.</summary>
        public static void Tap(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (IsLive(c)) Send(c, "OnMouseDown");
            foreach (var c in go.components.ToArray()) if (IsLive(c)) Send(c, "OnMouseUp");
        }

        /// <summary>Sends OnApplicationPause to every live behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var m in LiveBehaviours().ToArray()) if (IsLive(m)) Send(m, "OnApplicationPause", paused);
        }

        /// <summary>Calls a named method on a behaviour, as UnitySendMessage from the device does.</summary>
        public static void SendToObject(string objectName, string method, string message)
        {
            var go = FindByPath(objectName);
            if (go != null) go.SendMessage(method, message);
        }
    }
}
