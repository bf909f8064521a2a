/*
 * Wraps Android calls made through Unity's Java bridge. The static constructor caches the app's
 * internal files directory, Quit sends the current activity to the background, and the permission
 * methods call static methods on a Java checker class. A camera permission request is
 * asynchronous: RequestCameraPermission first spawns a CameraPermissionGranter object that holds
 * the two callbacks, then gives the Java side that object's name, the callback method name and the
 * two result strings that OnPermissionResult compares against.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲーム関連の便利クラス
/// </summary>
public class Game
{
	/// <summary>
	/// このオブジェクトの生存期間中に永続化を許可するフォルダのパス
	/// </summary>
	public static readonly string persistentDataPath = null;

	static Game()
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			// getFilesDir returns a Java File, and getCanonicalPath turns it into an absolute path
			// string; a static constructor runs once, before Game is first used, so the path is
			// read only once.
			persistentDataPath = activity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getCanonicalPath");
		}
	}

	/// <summary>
	/// ゲームを終了させる
	/// </summary>
	public static void Quit(GameObject container, Camera camera)
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			// moveTaskToBack(true) moves the whole task to the background instead of finishing the
			// activity; its boolean result is discarded.
			activity.Call<bool>("moveTaskToBack", true);
		}
	}

	/// <summary>
	/// 解説を表示するか
	/// </summary>
	public static Boolean ShouldExplanationShow()
	{
		using (var checker = new AndroidJavaClass("com.syviria.hea.AndroidPermissionChecker"))
		{
			return checker.CallStatic<Boolean>("shouldExplanationShow");
		}
	}

	/// <summary>
	/// カメラ許可が有りならtrue
	/// </summary>
	public static Boolean CheckCameraPermission()
	{
		using (var checker = new AndroidJavaClass("com.syviria.hea.AndroidPermissionChecker"))
		{
			return checker.CallStatic<Boolean>("check");
		}
	}

	/// <summary>
	/// カメラ許可をリクエストする
	/// </summary>
	public static void RequestCameraPermission(CameraPermissionGranter.PermissionGrantedHandler permissionGrantedHandler, CameraPermissionGranter.PermissionDeniedHandler permissionDeniedHandler)
	{
		// Spawned before the Java call so the receiving object already exists when a result is
		// reported back.
		CameraPermissionGranter.Spawn(permissionGrantedHandler, permissionDeniedHandler);
		using (var checker = new AndroidJavaClass("com.syviria.hea.AndroidPermissionChecker"))
		{
			// typeof(CameraPermissionGranter).Name is the same string Spawn uses as the GameObject
			// name, so the name passed here identifies the spawned receiver.
			checker.CallStatic("request", typeof(CameraPermissionGranter).Name, CameraPermissionGranter.PERMISSION_CALLBACK_NAME, CameraPermissionGranter.PERMISSION_GRANTED_MESSAGE, CameraPermissionGranter.PERMISSION_DENIED_MESSAGE);
		}
	}

	/// <summary>
	/// アプリ設定画面に飛ぶ
	/// </summary>
	public static void OpenAppSetting()
	{
		using (var checker = new AndroidJavaClass("com.syviria.hea.AndroidPermissionChecker"))
		{
			checker.CallStatic("redirect");
		}
	}
	public class CameraPermissionGranter : MonoBehaviour
	{
		public delegate void PermissionGrantedHandler();
		public delegate void PermissionDeniedHandler();

		public const string PERMISSION_CALLBACK_NAME = "OnPermissionResult";
		public const string PERMISSION_GRANTED_MESSAGE = "GRANTED";
		public const string PERMISSION_DENIED_MESSAGE = "DENIED";

		protected PermissionGrantedHandler onPermissionGranted = null;
		protected PermissionDeniedHandler onPermissionDenied = null;

		public static void Spawn(PermissionGrantedHandler permissionGrantedHandler, PermissionDeniedHandler permissionDeniedHandler)
		{
			// Passing the component type to the GameObject constructor attaches the component at
			// once, so GetComponent on the next line finds it.
			var gameObject = new GameObject(typeof(CameraPermissionGranter).Name, typeof(CameraPermissionGranter));
			var granter = gameObject.GetComponent<CameraPermissionGranter>();
			granter.onPermissionGranted = permissionGrantedHandler;
			granter.onPermissionDenied = permissionDeniedHandler;
		}

		protected void Awake()
		{
			// Keeps the receiver alive across scene loads while the permission dialog is pending.
			DontDestroyOnLoad(gameObject);
		}

		protected void OnPermissionResult(String message)
		{
			// Any message other than exactly "GRANTED", including null, is handled as a denial.
			if (message == PERMISSION_GRANTED_MESSAGE)
			{
				this.onPermissionGranted();
			}
			else
			{
				this.onPermissionDenied();
			}
			// Destroyed after either handler runs, so each spawned receiver handles one result.
			Destroy(gameObject);
		}
	}
}
