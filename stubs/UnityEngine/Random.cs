// Stand-in for UnityEngine.Random (Unity 5 engine): one shared pseudo-random source.
namespace UnityEngine
{
    /// <summary>Random numbers.</summary>
    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            var t = (float)source.NextDouble();
            var v = min + (max - min) * t;
            return v > max && max >= min ? max : v;
        }
    }
}
