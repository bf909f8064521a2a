// Stand-in for UnityEngine.Canvas (Unity 5 engine): the root of a UI; nothing is drawn, it holds
// the camera and sorting layer the game gives it.
namespace UnityEngine
{
    /// <summary>The root of a UI hierarchy.</summary>
    public sealed class Canvas : Behaviour
    {
        /// <summary>The camera a screen-space or world-space canvas is shown with.</summary>
        public Camera worldCamera { get; set; }

        /// <summary>Name of the sorting layer the canvas is drawn in.</summary>
        public string sortingLayerName { get; set; } = "Default";
    }
}
