// Stand-in for the Unity engine (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position;
		Vector2 m_RawPosition;
		Vector2 m_PositionDelta;
		float m_TimeDelta;
		int m_TapCount;
		TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
		public Vector2 rawPosition { get { return m_RawPosition; } set { m_RawPosition = value; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } set { m_PositionDelta = value; } }
		public float deltaTime { get { return m_TimeDelta; } set { m_TimeDelta = value; } }
		public int tapCount { get { return m_TapCount; } set { m_TapCount = value; } }
		public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
	}

	public static class Input
	{
		/// <summary>
		/// Input state lives only in these static collections, not in devices as in Unity; EndFrame
		/// clears just the per-frame down and up flags and the scroll delta, while ResetInput also
		/// clears held keys, buttons, touches and the mouse position.
		/// </summary>
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		static readonly bool[] s_Buttons = new bool[3];
		static readonly bool[] s_ButtonsDown = new bool[3];
		static readonly bool[] s_ButtonsUp = new bool[3];

		public static Vector3 mousePosition { get; private set; }
		public static Vector2 mouseScrollDelta { get; private set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		/// <summary>
		/// Always true here; in Unity it depends on the device.
		/// </summary>
		public static bool touchSupported { get { return true; } }
		public static int touchCount { get { return s_Touches.Count; } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_ButtonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_ButtonsUp[button]; }

		internal static void EndFrame()
		{
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			for (int i = 0; i < 3; i++) s_ButtonsDown[i] = s_ButtonsUp[i] = false;
			mouseScrollDelta = Vector2.zero;
		}

		public static void ResetInput()
		{
			EndFrame();
			s_Touches.Clear();
			s_Keys.Clear();
			for (int i = 0; i < 3; i++) s_Buttons[i] = false;
			mousePosition = Vector3.zero;
		}
	}
}
