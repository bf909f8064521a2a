/*
 * Keeps a rolling buffer of downscaled camera frames and turns them into a GIF. While recording,
 * OnRenderImage copies the rendered image into RenderTextures at the set frame rate and reuses the
 * oldest one once the buffer is full. Save reads each buffered frame back to the CPU over several
 * frames, then hands the pixels to a Worker thread that feeds a GifEncoder and reports progress
 * and completion through callbacks. The PreProcessing state blocks Setup, Pause, Record, Save and
 * Flush until that readback ends. Capture separately writes a single PNG.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Elnedor.Unity.Utilities;
using Debug = UnityEngine.Debug;

[AddComponentMenu("Miscellaneous/Recorder")]
[RequireComponent(typeof(Camera)), DisallowMultipleComponent]
public class Recorder : MonoBehaviour {
	public delegate void PreCaptureHandler(int id);
	public delegate void TextureCapturedHandler(int id, string filepath);
	public delegate void PreProcessHandler(int id);
	public delegate void ProcessProgressHandler(int id, float progress);
	public delegate void TextureSavedHandler(int id, string filepath);

	/// <summary>
	/// Only Save enters PreProcessing, and PreProcess leaves it just before it starts the worker.
	/// </summary>
	protected enum State {
		Paused,
		Recording,
		PreProcessing
	}

	public Recorder.PreCaptureHandler OnPreCapture;
	public Recorder.PreProcessHandler OnPreProcess;
	public Recorder.TextureCapturedHandler OnTextureCaptured;
	public Recorder.TextureSavedHandler OnTextureSaved;
	public Recorder.ProcessProgressHandler OnProcessProgress;

	[SerializeField, Range(1, 60)] protected int frameRate;
	[SerializeField, Min(-1.0f)] protected int repeat;
	[SerializeField, Range(1, 100)] protected int quality;
	[SerializeField, Min(8.0f)] protected int bufferWidth;
	[SerializeField, Min(8.0f)] protected int bufferHeight;
	[Min(0.1f), SerializeField] protected float bufferSize;
	[SerializeField] protected System.Threading.ThreadPriority workerPriority;
	protected int x;
	protected int y;
	protected int width;
	protected int height;
	protected int offsetX;
	protected int offsetY;
	protected int maximumFrameCount;
	protected float elapsedTime;
	protected float timePerFrame;
	protected State state = State.Paused;
	protected RenderTexture texture;
	protected Queue<RenderTexture> frames;
	protected List<Worker> workers;

	public float MaximumRecordTime { get { return bufferSize; } }
	public bool IsBufferFull { get { return frames.Count >= maximumFrameCount; } }
	/// <summary>
	/// Gives the bytes for a full buffer at four bytes per ARGB32 pixel: 15 fps, 3 s and 320x180
	/// give 15*3*320*180*4 = 10,368,000.
	/// </summary>
	public float EstimatedMemoryUsage {
		get {
			return frameRate * bufferSize * bufferWidth * bufferHeight * 4.0f;
		}
	}

	public void Awake() {
		frames = new Queue<RenderTexture>();
		workers = new List<Worker>();
		Setup();
	}

	public void OnDestroy() {
		Flush();
	}

	public void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if(state == State.Recording) {
			elapsedTime += Time.unscaledDeltaTime;

			// Subtracting one period keeps the remainder, so capture times do not drift. At most
			// one frame is stored per rendered image, even when more than one period has passed.
			if(elapsedTime >= timePerFrame) {
				texture = null;
				elapsedTime -= timePerFrame;

				// A full buffer recycles its oldest texture, so the queue holds the most recent
				// maximumFrameCount frames.
				if(IsBufferFull) {
					texture = frames.Dequeue();
					texture.MarkRestoreExpected();
				}

				if(texture == null) {
					texture = new RenderTexture(bufferWidth, bufferHeight, 0, RenderTextureFormat.ARGB32);

					texture.anisoLevel = 0;
					texture.filterMode = FilterMode.Bilinear;
					texture.wrapMode = TextureWrapMode.Clamp;
				}

				Graphics.Blit(source, texture);
				frames.Enqueue(texture);
			}
		}

		// The image passes through to the screen whether or not recording is on.
		Graphics.Blit(source, destination);
	}

	public void Setup() {
		// Captures the whole buffer with the serialized settings.
		Setup(0, 0, bufferWidth, bufferHeight, frameRate, bufferWidth, bufferHeight, bufferSize, repeat, quality);
	}

	public void Setup(Rect rect) {
		Setup((int) rect.x, (int) rect.y, (int) rect.width, (int) rect.height, frameRate, bufferWidth, bufferHeight, bufferSize, repeat, quality);
	}

	/// <summary>
	/// Stores the capture rectangle and settings, then Flush recomputes the derived values and
	/// drops the buffered frames. It is refused while frames are being read back.
	/// </summary>
	public void Setup(int x, int y, int width, int height, int frameRate, int bufferWidth, int bufferHeight, float bufferSize, int repeat, int quality) {
		if(state == State.PreProcessing) {
			Debug.LogWarning("Attempting to setup recorder in preprocessing step.");
			return;
		}

		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
		this.frameRate = frameRate;
		this.bufferWidth = bufferWidth;
		this.bufferHeight = bufferHeight;
		this.bufferSize = bufferSize;
		this.repeat = repeat;
		this.quality = quality;
		Flush();
	}

	public void Pause() {
		if(state == State.PreProcessing) {
			Debug.LogWarning("Attempting to pause recording in preprocessing step. The recorder will be automatically paused after preprocessing.");
			return;
		}

		state = State.Paused;
	}

	public void Record() {
		if(state == State.PreProcessing) {
			Debug.LogWarning("Attempting to resume recording in preprocessing step.");
			return;
		}

		state = State.Recording;
	}

	/// <summary>
	/// PreProcess dequeues every buffered frame, so a second Save needs a new recording.
	/// </summary>
	public void Save(string filepath) {
		if(state == State.PreProcessing) {
			Debug.LogWarning("Attempting to save in pre-processing step.");
		}
		else if(frames.Count > 0) {
			state = State.PreProcessing;
			StartCoroutine(PreProcess(filepath));
		}
		else {
			Debug.LogWarning("Nothing to save. Maybe forgot to start the recorder?");
		}
	}

	/// <summary>
	/// Encodes one list of GIF frames on its own thread. The static Id counter gives each worker a
	/// distinct id. Every callback runs on that thread, not on Unity's main thread.
	/// </summary>
	protected sealed class Worker {
		private static int Id = 1;

		private int id;
		private bool running;
		private Thread thread;
		public string filepath;
		public GifEncoder encoder;
		public List<GifFrame> frames;
		public PreProcessHandler OnPreProcess;
		public TextureSavedHandler OnTextureSaved;
		public ProcessProgressHandler OnProcessProgress;

		public Worker(System.Threading.ThreadPriority priority) {
			id = Id++;
			running = true;
			thread = new Thread(Run);
			thread.Priority = priority;
		}

		public void Start() {
			thread.Start();
		}

		/// <summary>
		/// True while the worker's thread is still running.
		/// </summary>
		public bool IsAlive { get { return thread.IsAlive; } }

		public void Stop() {
			running = false;
		}

		public void Run() {
			if(OnPreProcess != null) OnPreProcess(id);
			encoder.Start(filepath);

			// Progress is i divided by the count, taken before the next frame, so for 10 frames
			// the last report is 0.9 and never 1.
			for(int i=0; running && i<frames.Count; ++i) {
				encoder.AddFrame(frames[i]);

				if(OnProcessProgress != null) {
					float progress = Convert.ToSingle(i) / Convert.ToSingle(frames.Count);
					OnProcessProgress(id, progress);
				}
			}

			encoder.Finish();

			if(running && OnTextureSaved != null) {
				OnTextureSaved(id, filepath);
			}
		}
	}

	/// <summary>
	/// At end of frame, reads the capture rectangle from the most recent recorded render texture
	/// and writes it as a PNG. It then polls every 0.1 s until the file loads back as an image, and
	/// only then reports it with a random id.
	/// </summary>
	public IEnumerator Capture(string path) {
		var id = RandomHelper.Next(int.MinValue, int.MaxValue);
		var rect = ComputeCapturedRectangle(this.texture);
		var tester = new Texture2D((int) rect.width, (int) rect.height);
		var texture = new Texture2D((int) rect.width, (int) rect.height, TextureFormat.RGB24, true);

		OnPreCapture(id);

		yield return new WaitForEndOfFrame();

		RenderTexture.active = this.texture;
		texture.ReadPixels(rect, 0, 0);
		texture.Apply();
		RenderTexture.active = null;

		File.WriteAllBytes(path, texture.EncodeToPNG());
		Destroy(texture);

		while(tester.LoadImage(File.ReadAllBytes(path)) == false) {
			yield return new WaitForSeconds(0.1f);
		}

		Destroy(tester);
		OnTextureCaptured(id, path);
	}

	/// <summary>
	/// Stops workers but keeps them in the list until the next save. A stopped worker still
	/// finishes its file without reporting it.
	/// </summary>
	public void Flush() {
		if(state == State.PreProcessing) {
			Debug.LogWarning("Attempting to flush memory in pre-processing step.");
			return;
		}

		Initialize();

		if(workers.Count > 0) {
			foreach(var worker in workers) {
				worker.Stop();
			}
		}

		if(texture != null) {
			Flush(texture);
		}

		foreach(var frame in frames) {
			Flush(frame);
		}

		frames.Clear();
	}

	protected void Flush(Texture texture) {
		Destroy(texture);
	}

	/// <summary>
	/// The rectangle comes from the first buffered frame, and one Texture2D is reused for every
	/// readback. Yielding after each frame spreads the GPU readback across Unity frames. The delay
	/// is in milliseconds: 15 fps gives RoundToInt(66.67) = 67.
	/// </summary>
	protected IEnumerator PreProcess(string filepath) {
		var rect = ComputeCapturedRectangle(frames.Peek());
		var gifframes = new List<GifFrame>(frames.Count);
		var encoder = new GifEncoder(repeat, quality);
		var texture = new Texture2D((int) rect.width, (int) rect.height, TextureFormat.RGB24, false);

		encoder.SetDelay(Mathf.RoundToInt(timePerFrame * 1000));
		texture.anisoLevel = 0;
		texture.filterMode = FilterMode.Bilinear;
		texture.hideFlags = HideFlags.HideAndDontSave;
		texture.wrapMode = TextureWrapMode.Clamp;

		while(frames.Count > 0) {
			var frame = frames.Dequeue();

			RenderTexture.active = frame;
			texture.ReadPixels(rect, 0, 0);
			texture.Apply();
			RenderTexture.active = null;
			// Read back, the frame's render texture is no longer needed.
			Flush(frame);

			gifframes.Add(new GifFrame() {
				width = texture.width,
				height = texture.height,
				data = texture.GetPixels32()
			});

			yield return null;
		}

		Flush(texture);
		// Paused before the worker starts, so the recorder can be set up or record again while
		// encoding runs. Workers that have finished their file are let go.
		state = State.Paused;
		workers.RemoveAll(worker => !worker.IsAlive);
		workers.Add(new Worker(workerPriority) {
			filepath = filepath,
			encoder = encoder,
			frames = gifframes,
			OnPreProcess = OnPreProcess,
			OnTextureSaved = OnTextureSaved,
			OnProcessProgress = OnProcessProgress
		});
		workers[workers.Count - 1].Start();
	}

	/// <summary>
	/// Derives the timing from the frame rate: 15 fps and 3 s give 0.0667 s per frame and 45
	/// frames. The longer buffer side is kept and the other is refitted to the camera aspect, with
	/// half the difference stored as an offset. For example, 320x240 at 16:9 gives a height of
	/// round(320/1.778) = 180 and offsetY (240-180)/2 = 30. The new side overwrites bufferWidth or
	/// bufferHeight in place.
	/// </summary>
	protected void Initialize() {
		state = State.Paused;
		elapsedTime = 0.0f;
		timePerFrame = 1.0f / frameRate;
		maximumFrameCount = Mathf.RoundToInt(bufferSize * frameRate);

		if(bufferWidth > bufferHeight) {
			var height = Mathf.RoundToInt(bufferWidth / GetComponent<Camera>().aspect);

			offsetX = 0;
			offsetY = (bufferHeight - height) / 2;
			bufferHeight = height;
		}
		else {
			var width = Mathf.RoundToInt(bufferHeight * GetComponent<Camera>().aspect);

			offsetX = (bufferWidth - width) / 2;
			offsetY = 0;
			bufferWidth = width;
		}
	}

	/// <summary>
	/// Clamps the requested size to the source, centres it with integer halves, then shifts it by
	/// the aspect offset and by x and y. Example: a 320-wide source with a 160-wide request and x
	/// 10 gives a left edge of 160-80+10 = 90.
	/// </summary>
	protected Rect ComputeCapturedRectangle(RenderTexture source) {
		var newWidth = width;
		var newHeight = height;

		if(newWidth > source.width) {
			newWidth = source.width;
		}

		if(newHeight > source.height) {
			newHeight = source.height;
		}

		if(SystemInfo.graphicsDeviceVersion.StartsWith("Metal")) {
			// Metal's Y-axis is opposite to OpenGL's.
			return new Rect(
				source.width / 2 - newWidth / 2 - (float) offsetX + x,
				source.height / 2 - newHeight / 2 - (float) offsetY - y,
				newWidth,
				newHeight
			);
		}
		else {
			return new Rect(
				source.width / 2 - newWidth / 2 - (float) offsetX + x,
				source.height / 2 - newHeight / 2 - (float) offsetY + y,
				newWidth,
				newHeight
			);
		}
	}
}
