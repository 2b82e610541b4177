// Stand-in for WinTouches (FingerGestures' Windows WM_TOUCH input), not available here.
namespace WinTouches
{
	public static class WinTouchInput
	{
		public struct TouchPoint
		{
			public int id;
			public float x;
			public float y;
		}

		public static bool IsInitialized
		{
			get { return false; }
		}

		public static int TouchCount
		{
			get { return 0; }
		}

		/// <summary>
		/// Always fails with a negative code: there is no Windows touch window to register with.
		/// </summary>
		public static int Init()
		{
			return -1;
		}

		public static TouchPoint GetTouch(int index)
		{
			return new TouchPoint { id = -1 };
		}
	}
}
