// Stand-in for UnityEngine.Animator, AnimatorStateInfo and Animation (Unity 5 engine): nothing is
// animated. Play remembers the state per layer and its normalized time runs with the (scaled)
// clock at the animator's speed; a state's clip is blank, 1 s long. The events of the clip that
// the controller gives a state are sent to the animator's object each frame the normalized time
// passes them (each loop of a looping clip). A legacy Animation has no clip, so it never plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plays the states of an animator controller.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Length in seconds of the blank clip behind every state.</summary>
        internal const float BlankClipLength = 1f;

        /// <summary>The state a layer plays and when it was at which normalized time.</summary>
        internal class LayerState
        {
            public string state = "";
            public float startNormalized;
            public float startTime;
            public bool stopped;
            public float firedTo;
        }

        // Read-only, so a copy made by Instantiate starts afresh, as a new animator does.
        private readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private RuntimeAnimatorController controller;
        private float playbackSpeed = 1f;

        /// <summary>The controller; a blank one with no clips unless one is given.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (ReferenceEquals(controller, null))
                {
                    controller = new RuntimeAnimatorController();
                    controller.name = name;
                }
                return controller;
            }
            set { controller = value; }
        }

        /// <summary>Playback speed; normalized time runs this many times as fast as the clock.</summary>
        public float speed
        {
            get { return playbackSpeed; }
            set
            {
                foreach (var pair in layers) Rebase(pair.Value);
                playbackSpeed = value;
            }
        }

        /// <summary>Plays the named state on the layer (-1: the first); an already playing state goes on unless a time is given.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var current = Layer(layer);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (current.state == stateName && !current.stopped) return;
                normalizedTime = 0f;
            }
            current.state = stateName;
            current.startNormalized = normalizedTime;
            current.startTime = Time.time;
            current.stopped = false;
            current.firedTo = normalizedTime;
        }

        /// <summary>Where the layer's current state is: its name, normalized time and length.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var current = Layer(layerIndex);
            return new AnimatorStateInfo(current.state, NormalizedTime(current), BlankClipLength);
        }

        /// <summary>Sets the weight of a layer.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        /// <summary>Seconds into the current state of the base layer.</summary>
        public double GetTime() { return NormalizedTime(Layer(0)) * BlankClipLength; }

        /// <summary>Puts the base layer's current state at the given seconds.</summary>
        public void SetTime(double time) { Play(Layer(0).state, 0, (float)(time / BlankClipLength)); }

        /// <summary>Stops playback: every layer's state stays where it is until the next Play.</summary>
        public void Stop()
        {
            foreach (var pair in layers)
            {
                Rebase(pair.Value);
                pair.Value.stopped = true;
            }
        }

        /// <summary>Sends the events of each layer's clip that the normalized time passed since the last frame (none while not live).</summary>
        internal void FireEvents(bool live)
        {
            foreach (var current in new List<LayerState>(layers.Values))
            {
                var from = current.firedTo;
                var to = NormalizedTime(current);
                current.firedTo = to;
                var clip = ReferenceEquals(controller, null) ? null : controller.ClipOf(current.state);
                if (clip == null || to <= from || !live) continue;
                foreach (var evt in clip.events)
                {
                    var at = evt.time / clip.length;
                    if (clip.wrapMode != WrapMode.Loop) { if (from < at && at <= to) Fire(evt); continue; }
                    for (var loop = (float)Math.Floor(from - at) + 1f; loop + at <= to; loop++) Fire(evt);
                }
            }
        }

        private void Fire(AnimationEvent evt)
        {
            foreach (var c in gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour m) || !Engine.IsLive(m)) continue;
                var method = Engine.Method(m.GetType(), evt.functionName, 1);
                if (method != null) Engine.Send(m, evt.functionName, evt.Argument(method.GetParameters()[0].ParameterType));
                else Engine.Send(m, evt.functionName);
            }
        }

        private LayerState Layer(int index)
        {
            if (index < 0) index = 0;
            if (!layers.TryGetValue(index, out var state))
            {
                state = new LayerState { startTime = Time.time };
                layers[index] = state;
            }
            return state;
        }

        private float NormalizedTime(LayerState state)
        {
            if (state.stopped) return state.startNormalized;
            return state.startNormalized + (Time.time - state.startTime) * playbackSpeed / BlankClipLength;
        }

        /// <summary>Moves the reference point to now, so a change of speed applies from now on.</summary>
        private void Rebase(LayerState state)
        {
            state.startNormalized = NormalizedTime(state);
            state.startTime = Time.time;
        }
    }

    /// <summary>Where an animator layer is: its state, normalized time and length.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string state;
        private readonly float time;
        private readonly float clipLength;

        internal AnimatorStateInfo(string state, float normalizedTime, float length)
        {
            this.state = state;
            time = normalizedTime;
            clipLength = length;
        }

        /// <summary>Time in the state, in loops of its clip (1.5 is halfway through the second loop).</summary>
        public float normalizedTime { get { return time; } }

        /// <summary>Seconds of the state's clip.</summary>
        public float length { get { return clipLength; } }

        /// <summary>Whether this is the named state ("State" or "Layer.State").</summary>
        public bool IsName(string name)
        {
            if (name == null || state == null) return false;
            return name == state || name.EndsWith("." + state, StringComparison.Ordinal) || state.EndsWith("." + name, StringComparison.Ordinal);
        }
    }

    /// <summary>The legacy animation component; it holds no clip, so nothing plays.</summary>
    public class Animation : Behaviour
    {
        /// <summary>Whether a clip is playing; never, without clips.</summary>
        public bool isPlaying { get { return false; } }

        /// <summary>Plays the default clip; there is none, so it returns false.</summary>
        public bool Play() { return false; }
    }
}
