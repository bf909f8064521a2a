// Game class missing from the source, written from its callers: the camera view for the avatar photo.

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Camera view for the avatar photo on the results screen: shows the device camera's picture
/// while open; its camera button takes the photo and hands it to the image handler, its close
/// button leaves without one. The camera runs only while the view is shown.
/// </summary>
[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_WebCam")]
public class WebCamRenderer : GameInterfaceRenderer<WebCamRenderer>
{
	/// <summary>
	/// Runs when the camera button has taken a photo.
	/// </summary>
	public delegate void CameraButtonHandler();
	/// <summary>
	/// Runs after a photo is taken and handed to the image handler.
	/// </summary>
	public delegate void CameraShotHandler();
	/// <summary>
	/// Runs when the view is closed without a photo.
	/// </summary>
	public delegate void CloseButtonHandler();

	[SerializeField]
	protected RawImage preview;
	[SerializeField]
	protected Button cameraButton;
	[SerializeField]
	protected Button closeButton;

	protected WebCamTexture webCamTexture;
	protected CameraShotHandler cameraShotHandler;
	protected ScoreMenuRenderer.PortraitImageHandler imageHandler;

	/// <summary>
	/// Whether the device has a camera.
	/// </summary>
	public bool IsCameraAvailable
	{
		get
		{
			return WebCamTexture.devices.Length > 0;
		}
	}

	/// <summary>
	/// Starts the device camera, shows its picture and opens the view.
	/// </summary>
	public void Open()
	{
		if (webCamTexture == null)
		{
			webCamTexture = new WebCamTexture();
		}

		preview.texture = webCamTexture;
		webCamTexture.Play();

		cameraButton.interactable = true;
		closeButton.interactable = true;

		Open(this);
	}

	/// <summary>
	/// Closes and destroys the view (the camera stops as it is hidden).
	/// </summary>
	public void Close()
	{
		Close(this);
	}

	/// <summary>
	/// Drops the button listeners and the image handler that the Bind methods attached.
	/// </summary>
	public void Unbind()
	{
		cameraButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		imageHandler = Delegate.Empty<Texture>;
	}

	/// <summary>
	/// Sets what runs after a photo is taken and handed on; null sets nothing to run.
	/// </summary>
	public void OnCameraShot(CameraShotHandler handler)
	{
		cameraShotHandler = handler ?? new CameraShotHandler(Delegate.Empty);
	}

	/// <summary>
	/// The camera button takes the photo, hands it to the image handler, runs the camera shot
	/// handler, then this handler, and hides the view.
	/// </summary>
	public void BindCameraHandler(CameraButtonHandler handler)
	{
		cameraButton.onClick.AddListener(() => {
			TakePhoto();
			handler();
			Hide();
		});
	}

	/// <summary>
	/// The close button runs the handler and hides the view without a photo.
	/// </summary>
	public void BindCloseHandler(CloseButtonHandler handler)
	{
		closeButton.onClick.AddListener(() => {
			handler();
			Hide();
		});
	}

	/// <summary>
	/// Keeps the handler that every photo taken from now on is handed to (as a Texture2D).
	/// </summary>
	public void BindImageHandler(ScoreMenuRenderer.PortraitImageHandler handler)
	{
		imageHandler = handler;
	}

	protected override WebCamRenderer Initialize()
	{
		cameraShotHandler = Delegate.Empty;
		imageHandler = Delegate.Empty<Texture>;

		return this;
	}

	/// <summary>
	/// The camera stops whenever the view is hidden or destroyed.
	/// </summary>
	protected void OnDisable()
	{
		if (webCamTexture != null)
		{
			webCamTexture.Stop();
		}
	}

	/// <summary>
	/// Copies the camera's picture into a new texture and hands it on.
	/// </summary>
	protected void TakePhoto()
	{
		var photo = new Texture2D(webCamTexture.width, webCamTexture.height);

		photo.SetPixels(webCamTexture.GetPixels());
		photo.Apply();

		imageHandler(photo);
		cameraShotHandler();
	}
}
