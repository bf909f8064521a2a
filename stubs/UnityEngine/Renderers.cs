// Stand-in for UnityEngine.Renderer, SpriteRenderer and ParticleSystem (Unity 5 engine): they keep
// what the game sets on them; nothing is drawn.
namespace UnityEngine
{
    /// <summary>Base of the components that draw an object.</summary>
    public class Renderer : Component
    {
        /// <summary>Whether the object is drawn.</summary>
        public bool enabled { get; set; } = true;

        /// <summary>Name of the sorting layer the object is drawn in.</summary>
        public string sortingLayerName { get; set; } = "Default";
    }

    /// <summary>Draws a sprite.</summary>
    public class SpriteRenderer : Renderer
    {
        /// <summary>The sprite drawn (null draws nothing).</summary>
        public Sprite sprite { get; set; }

        /// <summary>Tint of the sprite.</summary>
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A particle effect.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>Starts the effect (nothing is drawn).</summary>
        public void Play() { }
    }
}
