// Stand-in for UnityEngine.RectOffset (Unity 5 engine): edge offsets, as the padding of a UI layout group.
using System;

namespace UnityEngine
{
    /// <summary>Offsets from the edges of a rectangle.</summary>
    [Serializable]
    public class RectOffset
    {
        /// <summary>Offset from the left edge.</summary>
        public int left { get; }

        /// <summary>Offset from the right edge.</summary>
        public int right { get; }
    }
}
