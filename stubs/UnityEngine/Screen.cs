// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			// The refresh rate is fixed at 60 here.
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		/// <summary>
		/// Only the current resolution is listed, unlike Unity's list of supported modes.
		/// </summary>
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// preferredRefreshRate is ignored.
			SetResolution(width, height, fullscreen);
		}
	}

	public class Display
	{
		static readonly Display s_Main = new Display();

		public static Display main { get { return s_Main; } }
		public static Display[] displays { get { return new[] { s_Main }; } }

		public int renderingWidth { get { return Screen.width; } }
		public int renderingHeight { get { return Screen.height; } }
		public int systemWidth { get { return Screen.width; } }
		public int systemHeight { get { return Screen.height; } }
	}
}
