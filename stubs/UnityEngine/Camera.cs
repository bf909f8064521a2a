// Stand-in for UnityEngine.Camera (Unity 5 engine): nothing is drawn; each frame the
// MonoBehaviours on an active camera's object get OnRenderImage with blank render textures.
using System.Linq;

namespace UnityEngine
{
    /// <summary>A camera.</summary>
    public partial class Camera : Behaviour
    {
        internal static void RenderAll()
        {
            foreach (Camera camera in FindObjectsOfType(typeof(Camera)))
            {
                if (!camera.enabled) continue;
                foreach (var m in camera.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!Engine.IsLive(m) || Engine.Method(m.GetType(), "OnRenderImage", 2) == null) continue;
                    var source = RenderTexture.GetTemporary(camera.pixelWidth, camera.pixelHeight);
                    var destination = RenderTexture.GetTemporary(camera.pixelWidth, camera.pixelHeight);
                    Engine.Send(m, "OnRenderImage", source, destination);
                    RenderTexture.ReleaseTemporary(source);
                    RenderTexture.ReleaseTemporary(destination);
                }
            }
        }
    }
}
