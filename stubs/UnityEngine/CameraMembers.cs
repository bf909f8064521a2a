// Stand-in for UnityEngine.Camera's size members (Unity 5 engine): the stand-in's screen is a
// portrait 360x640 that nothing is drawn on.
namespace UnityEngine
{
    public partial class Camera
    {
        /// <summary>Width of the camera's picture in pixels.</summary>
        public int pixelWidth { get { return 360; } }

        /// <summary>Height of the camera's picture in pixels.</summary>
        public int pixelHeight { get { return 640; } }

        /// <summary>Width over height of the picture.</summary>
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
    }
}
