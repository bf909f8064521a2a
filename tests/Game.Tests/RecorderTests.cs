using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Giphy;
using UnityEngine;
using Xunit;

/// <summary>
/// J23: a GIF saved from the recording (its frames and finished workers freed) and its upload to
/// Giphy (the stand-in server); J22: a screenshot captured and shared with the score.
/// </summary>
public class RecorderTests : GameTest
{
    /// <summary>One Giphy stand-in for the test process; WWW reaches it through http_proxy.</summary>
    private static readonly Lazy<GiphyServer> Giphy = new Lazy<GiphyServer>(() =>
    {
        var server = new GiphyServer();
        server.Start();
        Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
        Environment.SetEnvironmentVariable("no_proxy", null);
        return server;
    });

    /// <summary>
    /// The scene's camera with its Recorder (10 fps, a 2 s buffer of 90x160), handed to
    /// RecorderManager with the capture area as the results screen does.
    /// </summary>
    private static RecorderManager SetupRecorder(Rect area)
    {
        var recorder = LoadScene(("Camera", new[] { typeof(Camera), typeof(Recorder) }))[0].GetComponent<Recorder>();
        Manager<RecorderManager>.Instance.Setup(recorder, area);
        return Manager<RecorderManager>.Instance;
    }

    /// <summary>Runs frames until the condition holds, giving worker threads and HTTP time.</summary>
    private static void StepUntil(Func<bool> condition)
    {
        for (int i = 0; i < 1000 && !condition(); i++)
        {
            Engine.Step();
            Thread.Sleep(5);
        }
        Assert.True(condition());
    }

    [Fact]
    public void SavedGifHasTheRecordedFramesAndItsUploadEndsWithGiphysAnswer()
    {
        var giphy = Giphy.Value;
        var recorders = SetupRecorder(new Rect(0, 0, 90, 160));
        recorders.GiphyUploadTimeout = 30f;
        string url = null, failure = null;
        recorders.OnUploadFinished += u => url = u;
        recorders.OnUploadFailed += r => failure = r;
        var parameters = new RecorderManager.GiphyTaskParameters { giphyApiKey = "key", filename = "capture.gif", uploadMediaType = "image/gif" };

        var recorder = UnityEngine.Object.FindObjectOfType<Recorder>();
        StepUntil(() => recorder.IsBufferFull);
        var frames = ((Queue<RenderTexture>)Get(recorder, "frames")).ToArray(); // reused from now on
        recorders.RequestRecorderSave();
        StepUntil(() => recorders.IsFileAvailable);
        var gif = File.ReadAllBytes(recorders.AvailableCapturedFilepath);
        using (var image = SixLabors.ImageSharp.Image.Load(gif))
        {
            Assert.Equal(20, image.Frames.Count);
        }
        Assert.All(frames, frame => Assert.True(frame == null)); // freed once read into the file

        recorders.Upload(parameters);
        StepUntil(() => url != null || failure != null);
        Assert.Null(failure);
        var uploaded = Assert.Single(giphy.Files, f => giphy.UrlOf(f.Key) == url);
        Assert.Equal(gif, uploaded.Value);

        url = null;
        giphy.Fail = true;
        try
        {
            recorders.Upload(parameters);
            StepUntil(() => url != null || failure != null);
        }
        finally { giphy.Fail = false; }
        Assert.Null(url);
        Assert.StartsWith("500", failure);

        // A finished worker is let go at the next save.
        var first = recorders.AvailableCapturedFilepath;
        recorders.RequestRecorderSave();
        StepUntil(() => recorders.IsFileAvailable && recorders.AvailableCapturedFilepath != first);
        Assert.Single((System.Collections.IList)Get(recorder, "workers"));
    }

    [Fact]
    public void CapturedScreenshotIsSharedWithTheScore()
    {
        var recorders = SetupRecorder(new Rect(0, 0, 80, 80));
        Manager<DataManager>.Instance.CurrentScore = 4321;
        Engine.Step(5);
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // What the results screen's share button does.
            recorders.RequestRecorderCapture(() => recorders.Share(
                Settings<LocaleSettings>.Instance.GetDialogText("shareScoreSubject"),
                LocaleSettings.Format(Settings<LocaleSettings>.Instance.GetDialogText("shareScoreMessageTextOnly"), new Dictionary<string, string> { { "$score", Manager<DataManager>.Instance.CurrentScore.ToString() } }),
                recorders.AlternativeCapturedFilepath,
                Settings<GameSettings>.Instance.GameShareLink));
            StepUntil(() => output.ToString().Contains("share "));
        }
        finally { Console.SetOut(console); }

        var path = recorders.AlternativeCapturedFilepath;
        Assert.StartsWith(Path.Combine(DataFolder, "screenshots"), Path.GetFullPath(path));
        Assert.Contains("text=\"I scored 4321 points!\" file=\"" + path + "\"", output.ToString());
        using (var png = SixLabors.ImageSharp.Image.Load(path))
        {
            Assert.Equal(80, png.Width);
            Assert.Equal(80, png.Height);
        }
    }
}
