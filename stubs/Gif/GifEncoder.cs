// Stand-in for GifEncoder (the outside GIF-recorder library that Recorder was taken from): a working
// replacement that writes the added frames as an animated GIF file through ImageSharp. Recorder's
// worker thread drives it: Start, AddFrame for each frame, Finish.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;

/// <summary>
/// Writes frames to an animated GIF file. Start opens the file, AddFrame keeps each frame and
/// Finish writes them all and closes the file (a file with no frames is left empty).
/// </summary>
public class GifEncoder
{
    private readonly int repeat;
    private int delay;
    private FileStream file;
    private Image<Rgba32> image;

    /// <summary>
    /// An encoder whose animation plays once (repeat -1), loops forever (0) or repeats that many
    /// times (ImageSharp writes a repeat of 1 as playing once). Quality (1 to 100) is taken but
    /// not used: ImageSharp's palette reduction has no such setting, and every frame gets its own
    /// palette of up to 256 colours.
    /// </summary>
    public GifEncoder(int repeat, int quality)
    {
        this.repeat = repeat;
    }

    /// <summary>Sets the time each later frame is shown, in milliseconds (kept in hundredths of a second, as GIF does).</summary>
    public void SetDelay(int ms)
    {
        delay = ms;
    }

    /// <summary>Creates (or overwrites) the file at path; the frames go in it at Finish.</summary>
    public void Start(string path)
    {
        file = new FileStream(path, FileMode.Create, FileAccess.Write);
        image = null;
    }

    /// <summary>Adds a frame; its pixels are rows from the bottom, as in a Unity texture.</summary>
    public void AddFrame(GifFrame frame)
    {
        var pixels = new Rgba32[frame.width * frame.height];
        for (int y = 0; y < frame.height; y++)
        {
            for (int x = 0; x < frame.width; x++)
            {
                var c = frame.data[(frame.height - 1 - y) * frame.width + x];
                pixels[y * frame.width + x] = new Rgba32(c.r, c.g, c.b, c.a);
            }
        }

        var picture = Image.LoadPixelData<Rgba32>(pixels, frame.width, frame.height);
        if (image == null)
        {
            image = picture;
            StampDelay(image.Frames.RootFrame);
        }
        else
        {
            using (picture)
            {
                StampDelay(image.Frames.AddFrame(picture.Frames.RootFrame));
            }
        }
    }

    /// <summary>Writes the frames to the file and closes it.</summary>
    public void Finish()
    {
        using (file)
        {
            if (image != null)
            {
                using (image)
                {
                    // ImageSharp leaves the loop block out for a count of 1: the GIF then plays once
                    // (repeat -1). 0 loops forever.
                    image.Metadata.GetGifMetadata().RepeatCount = (ushort)(repeat < 0 ? 1 : repeat);
                    image.Save(file, new SixLabors.ImageSharp.Formats.Gif.GifEncoder { ColorTableMode = GifColorTableMode.Local });
                }
            }
        }

        file = null;
        image = null;
    }

    private void StampDelay(ImageFrame frame)
    {
        frame.Metadata.GetGifMetadata().FrameDelay = (int)Math.Round(delay / 10.0);
    }
}
