// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity 5 engine):
// component lookups, enabled, coroutines and Invoke, run by the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public partial class Component : Object
    {
        /// <summary>The object this component is on.</summary>
        public GameObject gameObject { get; internal set; }

        /// <summary>The object's transform.</summary>
        public Transform transform { get { return gameObject.transform; } }

        /// <summary>The object's name.</summary>
        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        /// <summary>First component of the type on the object.</summary>
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>First component of the type here or below.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        /// <summary>Components of the type here and below.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>First component of the type here or above.</summary>
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    /// <summary>A component that can be enabled or disabled.</summary>
    public partial class Behaviour : Component
    {
        private bool enabledFlag = true;

        /// <summary>Enabled behaviours get Update; turning it on or off sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                bool was = Engine.IsLive(this);
                enabledFlag = value;
                Engine.EnabledChanged(this, was);
            }
        }
    }

    /// <summary>Base of the game's scripts.</summary>
    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken, started;

        /// <summary>Runs the routine now up to its first yield, then with the player loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Stops a running routine.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray()) if (c.Runs(routine)) c.Stop();
        }

        /// <summary>Stops every coroutine of this behaviour.</summary>
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        /// <summary>Calls the named method after the given (scaled) seconds.</summary>
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        /// <summary>Calls the named method after the given seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        /// <summary>Cancels every pending Invoke of this behaviour.</summary>
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
    }

    /// <summary>Handle of a running coroutine; a coroutine that yields it waits for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        internal bool done;
        private static long yields;

        /// <summary>Every running coroutine; the player loop resumes them in the order they last yielded.</summary>
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        /// <summary>When the coroutine last yielded.</summary>
        internal long seq;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
            running.Add(this);
        }

        internal MonoBehaviour Owner { get { return owner; } }

        internal bool WaitsForTime { get { return waitingFor is WaitForSeconds; } }

        internal bool Runs(IEnumerator routine) { return ReferenceEquals(root, routine) || stack.Contains(routine); }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            running.Remove(this);
        }

        /// <summary>Ends the routine; those waiting for it go on at once, as in Unity.</summary>
        private void Finish()
        {
            Stop();
            foreach (var waiter in running.ToArray())
                if (ReferenceEquals(waiter.waitingFor, this) && !waiter.done && waiter.owner && waiter.owner.gameObject.activeInHierarchy) waiter.Step();
        }

        /// <summary>Whether what the coroutine yielded lets it go on in this phase.</summary>
        internal bool Ready(bool endOfFrame)
        {
            var w = waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds s) return Time.time >= s.until;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation a) return a.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            waitingFor = null;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is WaitForSeconds s) s.until = Time.time + s.seconds;
                if (current is Coroutine c && c.done) continue;
                waitingFor = current;
                seq = ++yields;
                return;
            }
        }
    }

    /// <summary>Base of what a coroutine may yield.</summary>
    public class YieldInstruction { }

    /// <summary>Waits the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        /// <summary>Waits the given scaled seconds.</summary>
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Waits until the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>An operation that finishes later.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>Whether it has finished.</summary>
        public bool isDone { get; internal set; }
    }

    /// <summary>An asynchronous Resources load.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        /// <summary>The loaded asset, once done.</summary>
        public Object asset { get { return isDone ? loaded : null; } }
    }
}
