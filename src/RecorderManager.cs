/*
 * Records recent frames through a Recorder, saves them as GIF files in a screenshots folder under
 * the persistent data path, and uploads a saved file to Giphy. Setup wires recorder callbacks that
 * track the newest capture and save ids, so the two path fields hold only the result of the latest
 * request. RequestRecorderSave queues tasks that a worker coroutine on the recorder handles one at
 * a time. Upload runs two web requests under a timeout. Reset must run before Setup or any
 * request, since it creates the task queue and the empty event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Elnedor.Unity.Utilities;
using MiniJSON;
using UnityEngine;

public class RecorderManager : Manager<RecorderManager>
{

    /// <summary>
    /// Fields sent in the upload form; giphyApiKey is also used for the follow-up lookup, and tags
    /// may be null or empty to leave the tags field out.
    /// </summary>
    [System.Serializable]
    public class GiphyTaskParameters
    {
        public bool hidden;

        public string username;

        public string filename;

        public string giphyApiKey;

        public string sourcePostURL;

        public string uploadMediaType;

        public string[] tags;
    }

    public delegate void FileAvailableHandler();
    public delegate void RequestSaveHandler();
    public delegate void UploadFailedHandler(string reason);
    public delegate void UploadFinishedHandler(string url);
    public delegate void UploadProgressHandler(float progress);

    public event FileAvailableHandler OnFileAvailable;

    public event RequestSaveHandler OnRequestSave;

    public event UploadFailedHandler OnUploadFailed;
    public event UploadFinishedHandler OnUploadFinished;
    public event UploadProgressHandler OnUploadProgress;

    /// <summary>
    /// True once a save whose id matches the latest pre-process id has reported its path; cleared
    /// when a new save starts or on Stop.
    /// </summary>
    public bool IsFileAvailable { get { return availableCapturedFilepath != null; } }

    public bool IsAlternativeAvailable { get { return alternativeCapturedFilepath != null; } }

    public string AvailableCapturedFilepath { get { return availableCapturedFilepath; } }

    public string AlternativeCapturedFilepath { get { return alternativeCapturedFilepath; } }

    /// <summary>
    /// Seconds Upload waits before cancelling; only the setter assigns it, so it stays 0 until set.
    /// </summary>
    public float GiphyUploadTimeout { get { return giphyUploadTimeout; } set { giphyUploadTimeout = value; } }

    protected float giphyUploadTimeout;

    protected string alternativeCapturedFilepath;
    protected string availableCapturedFilepath;

    protected IEnumerator currentRecorderCoroutine;

    /// <summary>
    /// Ids of the newest capture and save announced by the recorder; results that arrive with an
    /// older id are ignored.
    /// </summary>
    protected int lastCaptureTask;
    protected int lastCaptureWorker;

    protected Recorder recorder;

    protected Queue<Task> tasks;

    protected string CaptureFileDirectory { get { return string.Format("{0}/screenshots", Game.persistentDataPath); } }

    /// <summary>
    /// Each read draws a new random 16-character name, so every queued task and capture gets its
    /// own file.
    /// </summary>
    protected string CaptureFilePath { get { return string.Format("{0}/capture-{1}.gif", CaptureFileDirectory, RandomHelper.String(16, true)); } }

    protected string CaptureAlternativePath { get { return string.Format("{0}/capture-{1}.png", CaptureFileDirectory, RandomHelper.String(16, true)); } }

    public void Setup(Recorder recorder, Rect rect)
    {
        var directory = CaptureFileDirectory;

        // Stop previous recorder if exist.
        Stop();
        
        // Create recorder worker.
        this.recorder = recorder;
        this.currentRecorderCoroutine = RecorderWorkerCoroutine();

        // Register events.
        this.recorder.OnPreCapture = (id) =>
        {
            lastCaptureTask = id;

            // A new capture voids the previous alternative path, so IsAlternativeAvailable stays
            // false until this capture's result arrives.
            alternativeCapturedFilepath = null;
        };
        this.recorder.OnPreProcess = (id) =>
        {
            lastCaptureWorker = id;

            availableCapturedFilepath = null;
        };
        this.recorder.OnTextureSaved = (id, filepath) =>
        {
            if (lastCaptureWorker == id)
            {
                availableCapturedFilepath = filepath;
            }
            
            // Recording restarts after every save, whether or not its id is current, so the buffer
            // fills again for the next task.
            this.recorder.Record();
        };
        this.recorder.OnTextureCaptured = (id, filepath) =>
        {
            if (lastCaptureTask == id)
            {
                alternativeCapturedFilepath = filepath;
            }
        };

        // Setup recorder.
        this.recorder.StartCoroutine(this.currentRecorderCoroutine);
        this.recorder.Setup(rect);
        this.recorder.Record();

        // Remove previous cache.
        if (Directory.Exists(directory))
        {
            // Deleting the folder removes every file from earlier sessions, and CreateDirectory
            // then gives the worker an empty folder to save into.
            Directory.Delete(directory, true);
        }

        // Re-create cache.
        Directory.CreateDirectory(directory);
    }

    /// <summary>
    /// Flushes and detaches the current recorder and halts its worker coroutine, then clears ids
    /// and paths so no earlier file is reported; it also runs when no recorder is set.
    /// </summary>
    public void Stop()
    {
        if (recorder != null)
        {
            recorder.Flush();

            if (currentRecorderCoroutine != null)
            {
                recorder.StopCoroutine(currentRecorderCoroutine);
            }
        }

        recorder = null;
        lastCaptureTask = 0;
        lastCaptureWorker = 0;
        currentRecorderCoroutine = null;

        alternativeCapturedFilepath = null;
        availableCapturedFilepath = null;
    }

    /// <summary>
    /// Queues a save task with a fresh file path; the worker handles queued tasks in order, one at
    /// a time.
    /// </summary>
    public void RequestRecorderSave(float delay = 0f)
    {
        // Enqueue task to save recent frames as a file.
        tasks.Enqueue(new Task()
        {
            delay = delay,
            filepath = CaptureFilePath,
            finished = false
        });
    }

    public void RequestRecorderCapture(System.Action callback)
    {
        // Skips a frame, captures to a new PNG path, then waits until OnTextureCaptured sets the
        // alternative path before running the callback; Setup must have set the recorder.
        recorder.StartCoroutine(Coroutine.Chain(recorder,
            Coroutine.Skip(1),
            recorder.Capture(CaptureAlternativePath),
            Coroutine.Skip(1),
            Coroutine.Until(() => IsAlternativeAvailable, true),
            Coroutine.Skip(1),
            Coroutine.Do(() => { callback(); })));
    }

    /// <summary>
    /// Upload a share picture to Giphy.
    /// </summary>
    public void Upload(GiphyTaskParameters parameters)
    {
        // Set by the chain once the upload coroutine ends; the delayed check reads it to decide
        // whether to cancel and report Timeout.
        var done = false;
        var upload = ScreenshotUploadCoroutine(parameters);

        recorder.StartCoroutine(Coroutine.Chain(recorder,
            upload,
            Coroutine.Do(() => { done = true; })));
        recorder.StartCoroutine(Coroutine.Delayed(() =>
        {
            if (!done)
            {
                recorder.StopCoroutine(upload);
                OnUploadFailed("Timeout!");
            }
        }, giphyUploadTimeout));
    }

    /// <summary>
    /// Call native UI to Share image.
    /// </summary>
    public void Share(string subject, string message, string url)
    {
        // Calls a static Java method through the Android bridge, so this needs an Android build.
        var plugin = new AndroidJavaClass("com.aktsk.hea.SocialShareSender");
        plugin.CallStatic("ShareWithoutFile", subject, message, url);
    }

    public void Share(string subject, string message, string path, string url)
    {
        var plugin = new AndroidJavaClass("com.aktsk.hea.SocialShareSender");
        plugin.CallStatic("Share", subject, message, path, url);
    }

    public override void Reset()
    {
        // The queue exists only after Reset, so Setup and RequestRecorderSave depend on Reset
        // having run.
        tasks = new Queue<Task>();

        OnRequestSave = delegate { };
        OnFileAvailable = delegate { };
        OnUploadFailed = delegate { };
        OnUploadFinished = delegate { };
        OnUploadProgress = delegate { };

        Stop();
    }

    protected IEnumerator RecorderWorkerCoroutine()
    {
        // Keeps OnFileAvailable to one call per available file; cleared whenever a new task is
        // dequeued.
        var issued = false;

        while (true)
        {
            if (tasks.Count > 0)
            {
                var task = tasks.Dequeue();
                // For example a 0.5 s delay with a MaximumRecordTime of 3 s waits 3.5 s before
                // checking the buffer.
                var totalWaitTime = task.delay + recorder.MaximumRecordTime;
                issued = false;

                // Request save event.
                OnRequestSave();

                // Wait until passing specified delay.
                yield return new WaitForSeconds(totalWaitTime);

                // Wait until recorder had recorded enough amount of frames.
                while (!recorder.IsBufferFull)
                {
                    yield return null;
                }

                // Save recorded images into serialized GIF at persistent data path to make a preview screenshot.
                recorder.Save(task.filepath);
            }
            else if (!issued && IsFileAvailable)
            {
                issued = true;
                // Raised from the idle branch, so it comes only when no task is queued and a saved
                // path has arrived.
                OnFileAvailable();
            }

            yield return null;
        }
    }

    protected IEnumerator ScreenshotUploadCoroutine(GiphyTaskParameters parameters)
    {
        // Reads the bytes of the current available file right away, so a saved file must exist.
        var task = GetGiphyTask(availableCapturedFilepath, parameters);

        // Track progress.
        OnUploadProgress(0.0f);
        yield return null;

        while (!task.isDone)
        {
            // The upload fills the first half of the progress: an uploadProgress of 0.6 reports
            // 0.3.
            OnUploadProgress(task.uploadProgress / 2.0f);
            yield return null;
        }

        if (string.IsNullOrEmpty(task.error))
        {
            var response = Json.Deserialize(task.text) as Dictionary<string, object>;
            var data = response["data"] as Dictionary<string, object>;
            // The upload reply's data.id names the new GIF, which a second request looks up to get
            // its URL.
            var request = GetGiphyURL(data["id"] as string, parameters);

            while (!request.isDone)
            {
                // With upload progress 1 and lookup progress 0.4 this reports 0.7, so the lookup
                // fills the second half.
                OnUploadProgress((task.uploadProgress + request.progress) / 2.0f);
                yield return null;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                var content = Json.Deserialize(request.text) as Dictionary<string, object>;
                var result = content["data"] as Dictionary<string, object>;

                OnUploadProgress(1.0f);
                yield return null;

                OnUploadFinished(result["url"] as string);
            }
            else
            {
                OnUploadFailed(request.error);
            }
        }
        else
        {
            OnUploadFailed(task.error);
        }
    }

    private WWW GetGiphyURL(string id, GiphyTaskParameters parameters)
    {
        return new WWW(string.Format("http://api.giphy.com/v1/gifs/{0}?api_key={1}", id, parameters.giphyApiKey));
    }

    private WWW GetGiphyTask(string filepath, GiphyTaskParameters parameters)
    {
        var form = new WWWForm();
        var key = parameters.giphyApiKey;

        form.AddBinaryData("file", File.ReadAllBytes(filepath), parameters.filename, parameters.uploadMediaType);
        form.AddField("api_key", key);
        form.AddField("username", parameters.username);
        form.AddField("source_post_url", parameters.sourcePostURL);
        form.AddField("is_hidden", parameters.hidden ? "1" : "0");
        
        if (parameters.tags != null && parameters.tags.Length > 0)
        {
            // Tags go as one comma-separated field, e.g. fun and cat become "fun, cat".
            form.AddField("tags", string.Join(", ", parameters.tags));
        }

        return new WWW("http://upload.giphy.com/v1/gifs", form);
    }

    protected class Task
    {
        public float delay;

        public string filepath;

        public bool finished;
    }
}
