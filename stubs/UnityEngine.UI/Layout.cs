// Stand-in for UnityEngine.UI.ScrollRect, LayoutGroup, GridLayoutGroup and CanvasScaler (Unity 5 UI):
// settings holders; nothing is scrolled, laid out or scaled by them.
namespace UnityEngine.UI
{
    /// <summary>A scrolling view.</summary>
    public class ScrollRect : MonoBehaviour
    {
        /// <summary>How springy the content is at the ends.</summary>
        public float elasticity { get; } = 0.1f;

        /// <summary>Whether the content goes on moving after a drag.</summary>
        public bool inertia { get; set; } = true;

        /// <summary>Whether the content scrolls sideways.</summary>
        public bool horizontal { get; set; } = true;

        /// <summary>What scrolls.</summary>
        public RectTransform content { get; set; }

        /// <summary>Moves the content sideways by a drag of the given pixels (not a Unity API: the drag the host sends).</summary>
        public void Drag(float x)
        {
            if (horizontal && content != null) content.anchoredPosition = new Vector2(content.anchoredPosition.x + x, content.anchoredPosition.y);
        }
    }

    /// <summary>Base of the components that lay out their children.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        /// <summary>Space kept inside the edges.</summary>
        public RectOffset padding { get; set; } = new RectOffset();
    }

    /// <summary>Lays out its children in a grid of equal cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>Size of each cell.</summary>
        public Vector2 cellSize { get; } = new Vector2(100f, 100f);

        /// <summary>Space between cells.</summary>
        public Vector2 spacing { get; } = new Vector2(0f, 0f);
    }

    /// <summary>Scales a canvas to the screen.</summary>
    public class CanvasScaler : MonoBehaviour
    {
        /// <summary>The resolution the UI was designed for.</summary>
        public Vector2 referenceResolution { get; } = new Vector2(800f, 600f);
    }
}
