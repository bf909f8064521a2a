// Stand-in for UnityEngine.BoxCollider2D (Unity 5 engine): it keeps the shape the game sets;
// there is no physics.
namespace UnityEngine
{
    /// <summary>A 2D box collider.</summary>
    public class BoxCollider2D : Behaviour
    {
        /// <summary>Size of the box.</summary>
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        /// <summary>Centre of the box against the object's position.</summary>
        public Vector2 offset { get; set; }
    }
}
