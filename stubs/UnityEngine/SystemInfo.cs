// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Headless"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return Environment.ProcessorCount + " x CPU"; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get { return UnityEngine.Rendering.GraphicsDeviceType.Null; } }
	}

	public static class QualitySettings
	{
		static int s_Level;

		public static float lodBias { get; set; } = 1f;
		public static float shadowDistance { get; set; } = 40f;
		public static int masterTextureLimit { get; set; }

		public static int GetQualityLevel() { return s_Level; }
		/// <summary>
		/// Only stores the index; lodBias, shadowDistance and the other settings keep their values,
		/// while Unity applies the chosen level's settings.
		/// </summary>
		public static void SetQualityLevel(int index) { s_Level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// No movie is played; the result is always false.
			return false;
		}
	}
}
