// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity 5 engine): listeners added at
// run time, called in the order they were added. Like Unity's run-time listeners they are not
// copied by Instantiate: a copy of a component gets a fresh event with no listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>An event without arguments that calls its listeners in order.</summary>
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        /// <summary>Adds a listener, called after those added before it.</summary>
        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Removes every listener.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>Calls the listeners in order; changes made while they run take effect at the next Invoke.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}
