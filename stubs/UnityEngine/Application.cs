// Stand-in for the Unity engine (UnityEngine).
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "Brineria", "persistent");
		static string s_StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		static string s_DataPath = AppContext.BaseDirectory;
		static string s_TemporaryCachePath = Path.Combine(Path.GetTempPath(), "Brineria", "cache");
		static bool s_InLogCallback;

		public static event LogCallback logMessageReceived;

		public static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath, string temporaryCachePath)
		{
			if (dataPath != null) s_DataPath = dataPath;
			if (streamingAssetsPath != null) s_StreamingAssetsPath = streamingAssetsPath;
			if (persistentDataPath != null) s_PersistentDataPath = persistentDataPath;
			if (temporaryCachePath != null) s_TemporaryCachePath = temporaryCachePath;
		}

		public static string dataPath { get { return s_DataPath; } }
		public static string streamingAssetsPath { get { return s_StreamingAssetsPath; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static string temporaryCachePath { get { return s_TemporaryCachePath; } }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// These values are fixed here, whereas in Unity isEditor is true inside the editor and
		/// isPlaying is false in edit mode.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string productName { get; set; } = "Brineria";
		public static string bundleIdentifier { get; set; } = "com.brineria.game";
		// No network by default; only a test's own call reports one.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }

		public static void LoadLevel(string name) { SceneManager.LoadScene(name, LoadSceneMode.Single); }
		public static void LoadLevelAdditive(string name) { SceneManager.LoadScene(name, LoadSceneMode.Additive); }

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		/// <summary>
		/// This body is empty, whereas Unity opens the URL with the system's default handler.
		/// </summary>
		public static void OpenURL(string url)
		{
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler == null || s_InLogCallback) return;
			s_InLogCallback = true;
			try
			{
				handler(condition, stackTrace, type);
			}
			finally
			{
				s_InLogCallback = false;
			}
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXDashboardPlayer = 4,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		TizenPlayer = 23,
		PS4 = 25,
		XboxOne = 27,
		SamsungTVPlayer = 28,
		tvOS = 31,
		Switch = 32
	}
}
