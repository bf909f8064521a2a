// Stand-in for UnityEngine.Time (Unity 5 engine): the clock of the stand-in's fixed frames.
namespace UnityEngine
{
    /// <summary>Frame time, scaled by timeScale.</summary>
    public static class Time
    {
        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; private set; }

        /// <summary>Scaled seconds of the last frame.</summary>
        public static float deltaTime { get; private set; }

        /// <summary>Seconds of the last frame, unscaled.</summary>
        public static float unscaledDeltaTime { get; private set; }

        /// <summary>Unscaled seconds since the start.</summary>
        public static float unscaledTime { get; private set; }

        /// <summary>Frames run so far.</summary>
        public static int frameCount { get; private set; }

        /// <summary>Speed of scaled time (0 pauses it).</summary>
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
