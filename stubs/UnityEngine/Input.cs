// Stand-in for UnityEngine.Input (Unity 5 engine): the Escape key and a touch, given by the host
// for the next frame.
namespace UnityEngine
{
    /// <summary>Key codes the game asks for.</summary>
    public enum KeyCode
    {
        /// <summary>Escape, the Android back key.</summary>
        Escape = 27
    }

    /// <summary>Keys and touches.</summary>
    public static class Input
    {
        private static bool escapeNext, escapeNow;
        private static int touchesNext, touchesNow;

        /// <summary>Touches in this frame.</summary>
        public static int touchCount { get { return touchesNow; } }

        /// <summary>Whether several touches are read.</summary>
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>True in the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && escapeNow; }

        /// <summary>The host presses Escape for the next frame.</summary>
        public static void PressEscape() { escapeNext = true; }

        /// <summary>The host touches the screen for the next frame.</summary>
        public static void Touch() { touchesNext = 1; }

        internal static void EndFrame()
        {
            escapeNow = escapeNext;
            touchesNow = touchesNext;
            escapeNext = false;
            touchesNext = 0;
        }

        internal static void Reset() { escapeNext = escapeNow = false; touchesNext = touchesNow = 0; }
    }
}
