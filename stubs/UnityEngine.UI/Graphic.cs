// Stand-in for UnityEngine.UI.Graphic, Text and Image (Unity 5 UI): plain state holders; nothing is
// drawn. The host's `show` prints the text of the active Text components.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI elements that would be drawn.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        /// <summary>Tint of the element.</summary>
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        /// <summary>The text shown.</summary>
        public string text { get; set; } = "";

        /// <summary>Font of the text.</summary>
        public Font font { get; set; }

        /// <summary>Size of the text in points.</summary>
        public int fontSize { get; set; } = 14;

        /// <summary>Line height as a multiple of the font's.</summary>
        public float lineSpacing { get; set; } = 1f;
    }

    /// <summary>A UI picture.</summary>
    public class Image : Graphic
    {
        /// <summary>The sprite shown.</summary>
        public Sprite sprite { get; set; }
    }

    /// <summary>Shows a texture.</summary>
    public class RawImage : Graphic
    {
        /// <summary>The texture shown.</summary>
        public Texture texture { get; set; }
    }
}
