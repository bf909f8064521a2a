// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, WebCamTexture, Graphics, Sprite,
// AudioClip, Font, AnimationClip with its AnimationEvents and RuntimeAnimatorController (Unity 5
// engine): assets are blank, but a clip's events are the game's logic and fire as it plays;
// textures hold real pixel buffers (rows from the bottom, as in Unity), PNG goes through
// ImageSharp. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    /// <summary>Pixel formats of a Texture2D.</summary>
    public enum TextureFormat
    {
        /// <summary>Red, green and blue bytes, no alpha.</summary>
        RGB24 = 3,
    }

    /// <summary>Pixel formats of a RenderTexture.</summary>
    public enum RenderTextureFormat
    {
        /// <summary>Four bytes a pixel.</summary>
        ARGB32 = 0,
    }

    /// <summary>How a texture is sampled.</summary>
    public enum FilterMode
    {
        /// <summary>Blends the nearest pixels.</summary>
        Bilinear = 1,
    }

    /// <summary>How a texture is sampled outside its edges.</summary>
    public enum TextureWrapMode
    {
        /// <summary>Repeats the edge pixels.</summary>
        Clamp = 1,
    }

    /// <summary>Whether an object is saved or shown in the editor (no editor here).</summary>
    [Flags]
    public enum HideFlags
    {
        /// <summary>Neither saved nor shown.</summary>
        HideAndDontSave = 61,
    }

    /// <summary>Base of the textures: a size and a buffer of pixels, rows from the bottom.</summary>
    public class Texture : Object
    {
        internal int pixelWidth, pixelHeight;
        internal Color32[] pixels = new Color32[0];

        /// <summary>A blank texture of no size.</summary>
        protected internal Texture() { }

        /// <summary>Width in pixels.</summary>
        public virtual int width { get { return pixelWidth; } }

        /// <summary>Height in pixels.</summary>
        public virtual int height { get { return pixelHeight; } }

        /// <summary>Sampling filter (nothing is sampled here).</summary>
        public FilterMode filterMode { get; set; }

        /// <summary>Edge mode (nothing is sampled here).</summary>
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>Anisotropic filtering level (nothing is sampled here).</summary>
        public int anisoLevel { get; set; } = 1;

        /// <summary>Editor flags (no editor here).</summary>
        public HideFlags hideFlags { get; set; }

        internal void Resize(int w, int h)
        {
            pixelWidth = Math.Max(0, w);
            pixelHeight = Math.Max(0, h);
            pixels = new Color32[pixelWidth * pixelHeight];
        }
    }

    /// <summary>A texture whose pixels the game reads and writes.</summary>
    public class Texture2D : Texture
    {
        private readonly bool opaque;

        private Texture2D() { }

        /// <summary>A texture of the given size, with alpha, all pixels clear.</summary>
        public Texture2D(int width, int height) { Resize(width, height); }

        /// <summary>A texture of the given size and format (no mipmaps are made here).</summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            opaque = format == TextureFormat.RGB24;
            Resize(width, height);
            if (opaque) for (int i = 0; i < pixels.Length; i++) pixels[i].a = 255;
        }

        /// <summary>
        /// Copies the rectangle of the active RenderTexture (or of the blank screen when none is
        /// active) into this texture with its lower left corner at (destX, destY); the parts
        /// outside either texture are left out.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                int fy = sy + row, ty = destY + row;
                if (ty < 0 || ty >= pixelHeight) continue;
                for (int col = 0; col < w; col++)
                {
                    int fx = sx + col, tx = destX + col;
                    if (tx < 0 || tx >= pixelWidth) continue;
                    var c = default(Color32);
                    if (from != null)
                    {
                        if (fx < 0 || fx >= from.pixelWidth || fy < 0 || fy >= from.pixelHeight) continue;
                        c = from.pixels[fy * from.pixelWidth + fx];
                    }
                    if (opaque) c.a = 255;
                    pixels[ty * pixelWidth + tx] = c;
                }
            }
        }

        /// <summary>Sends the pixels to the graphics card (there is none: nothing to do).</summary>
        public void Apply() { }

        /// <summary>A copy of the pixels, rows from the bottom.</summary>
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        /// <summary>Replaces every pixel, rows from the bottom.</summary>
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }

        /// <summary>The pixels as PNG bytes (RGB for a texture without alpha).</summary>
        public byte[] EncodeToPNG()
        {
            using (var image = new Image<Rgba32>(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight)))
            {
                for (int y = 0; y < pixelHeight; y++)
                    for (int x = 0; x < pixelWidth; x++)
                    {
                        var c = pixels[(pixelHeight - 1 - y) * pixelWidth + x];
                        image[x, y] = new Rgba32(c.r, c.g, c.b, c.a);
                    }
                using (var stream = new MemoryStream())
                {
                    var encoder = new SixLabors.ImageSharp.Formats.Png.PngEncoder
                    {
                        ColorType = opaque ? SixLabors.ImageSharp.Formats.Png.PngColorType.Rgb : SixLabors.ImageSharp.Formats.Png.PngColorType.RgbWithAlpha,
                    };
                    image.Save(stream, encoder);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Decodes PNG (or other image) bytes into this texture, which takes the image's size;
        /// false, with the texture unchanged, when the bytes are not an image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            Image<Rgba32> image;
            try { image = Image.Load<Rgba32>(data); }
            catch (Exception) { return false; }
            using (image)
            {
                Resize(image.Width, image.Height);
                for (int y = 0; y < pixelHeight; y++)
                    for (int x = 0; x < pixelWidth; x++)
                    {
                        var p = image[x, y];
                        pixels[(pixelHeight - 1 - y) * pixelWidth + x] = new Color32(p.R, p.G, p.B, opaque ? (byte)255 : p.A);
                    }
            }
            return true;
        }
    }

    /// <summary>A texture a camera renders into; the renderer stand-in leaves it blank.</summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> pool = new List<RenderTexture>();

        private RenderTexture() { }

        /// <summary>A render texture of the given size, all pixels clear.</summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { Resize(width, height); }

        /// <summary>The texture that ReadPixels reads from; null for the screen.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>A blank render texture of the size, from a pool; give it back with ReleaseTemporary.</summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            var found = pool.FindIndex(t => t.pixelWidth == width && t.pixelHeight == height);
            if (found < 0) return new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            var texture = pool[found];
            pool.RemoveAt(found);
            Array.Clear(texture.pixels, 0, texture.pixels.Length);
            return texture;
        }

        /// <summary>Gives a texture from GetTemporary back to the pool.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !pool.Contains(temp)) pool.Add(temp);
        }

        /// <summary>Tells the graphics card the old contents are to be kept (nothing to do here).</summary>
        public void MarkRestoreExpected() { }
    }

    /// <summary>A device camera's picture; the stand-in's device camera sees nothing (black).</summary>
    public class WebCamTexture : Texture
    {
        /// <summary>A texture for the default device camera.</summary>
        public WebCamTexture() { }

        /// <summary>The device's cameras: one, the blank camera.</summary>
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice() }; } }

        /// <summary>Whether the camera is running.</summary>
        public bool isPlaying { get; private set; }

        /// <summary>Starts the camera: a black picture of 640x480.</summary>
        public void Play()
        {
            if (!isPlaying) Resize(640, 480);
            isPlaying = true;
        }

        /// <summary>Stops the camera.</summary>
        public void Stop() { isPlaying = false; }

        /// <summary>The picture's pixels, rows from the bottom.</summary>
        public Color[] GetPixels()
        {
            var colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) colors[i] = pixels[i];
            return colors;
        }
    }

    /// <summary>A camera of the device.</summary>
    public struct WebCamDevice { }

    /// <summary>Copies between textures.</summary>
    public static class Graphics
    {
        /// <summary>
        /// Copies the source's pixels into the destination, stretched to its size (nearest
        /// pixel); a null destination is the screen, where nothing is drawn.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null || ReferenceEquals(source, dest)) return;
            int sw = source.pixelWidth, sh = source.pixelHeight, dw = dest.pixelWidth, dh = dest.pixelHeight;
            if (sw == dw && sh == dh) { Array.Copy(source.pixels, dest.pixels, dest.pixels.Length); return; }
            if (sw == 0 || sh == 0) { Array.Clear(dest.pixels, 0, dest.pixels.Length); return; }
            for (int y = 0; y < dh; y++)
            {
                int fy = (int)((y + 0.5f) * sh / dh);
                for (int x = 0; x < dw; x++)
                {
                    int fx = (int)((x + 0.5f) * sw / dw);
                    dest.pixels[y * dw + x] = source.pixels[fy * sw + fx];
                }
            }
        }
    }

    /// <summary>A picture cut from a texture; a blank sprite has no texture.</summary>
    public class Sprite : Object
    {
        private Sprite() { }

        /// <summary>The texture the sprite is cut from.</summary>
        public Texture2D texture { get; private set; }

        /// <summary>The part of the texture, in pixels.</summary>
        public Rect rect { get; private set; }

        /// <summary>A sprite of the rectangle of the texture, around the pivot (0 to 1 of its size).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    /// <summary>A sound; a blank clip is silent.</summary>
    public class AudioClip : Object
    {
        private AudioClip() { }
    }

    /// <summary>A font (blank: nothing is drawn).</summary>
    public class Font : Object
    {
        private Font() { }
    }

    /// <summary>How a clip goes on at its end.</summary>
    public enum WrapMode
    {
        /// <summary>Plays once.</summary>
        Once = 1,
        /// <summary>Starts again from the beginning.</summary>
        Loop = 2,
    }

    /// <summary>A call a clip makes at a time: the named function on the animator's object, with one argument.</summary>
    public class AnimationEvent
    {
        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }

        /// <summary>The function called.</summary>
        public string functionName { get; set; }

        /// <summary>The argument of a function that takes an int or an enum.</summary>
        public int intParameter { get; set; }

        /// <summary>The argument of a function that takes a float.</summary>
        public float floatParameter { get; set; }

        /// <summary>The argument of a function that takes a string.</summary>
        public string stringParameter { get; set; }

        /// <summary>The argument given to a function that takes one of the type.</summary>
        internal object Argument(Type type)
        {
            if (type.IsEnum) return Enum.ToObject(type, intParameter);
            if (type == typeof(int)) return intParameter;
            if (type == typeof(float)) return floatParameter;
            if (type == typeof(string)) return stringParameter;
            return this;
        }
    }

    /// <summary>An animation; a blank clip is 1 s long. Its events are the game's logic and fire as it plays.</summary>
    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

        /// <summary>Length in seconds.</summary>
        public float length { get { return 1f; } }

        /// <summary>Whether the clip loops.</summary>
        public WrapMode wrapMode { get; set; } = WrapMode.Once;

        /// <summary>The clip's events, by time.</summary>
        public AnimationEvent[] events { get { return clipEvents.ToArray(); } }

        /// <summary>Adds an event to the clip.</summary>
        public void AddEvent(AnimationEvent evt) { clipEvents.Add(evt); }
    }

    /// <summary>
    /// An animator's state machine; a blank controller has no clips. What a controller asset
    /// holds, the clip of a state, is given with <see cref="AddState"/> (not a Unity API).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();

        /// <summary>Every clip the controller uses.</summary>
        public AnimationClip[] animationClips { get { return new List<AnimationClip>(states.Values).ToArray(); } }

        /// <summary>Gives the named state its clip, as the controller asset would.</summary>
        public void AddState(string state, AnimationClip clip) { states[state] = clip; }

        /// <summary>The clip of the named state, or null.</summary>
        internal AnimationClip ClipOf(string state)
        {
            AnimationClip clip;
            return state != null && states.TryGetValue(state, out clip) ? clip : null;
        }
    }
}
