// Stand-in for the Unity engine (UnityEngine).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only a subset of Unity's event types is here; the listed names keep Unity's numeric values.
	/// </summary>
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Used = 12,
		Ignore = 11
	}

	[Flags]
	public enum EventModifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
		Numeric = 16,
		CapsLock = 32,
		FunctionKey = 64
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}

	public enum TextClipping
	{
		Overflow,
		Clip
	}

	public sealed class Event
	{
		public static Event current { get; set; }

		public EventType type { get; set; }
		public EventModifiers modifiers { get; set; }
		public KeyCode keyCode { get; set; }
		public int button { get; set; }

		public void Use()
		{
			type = EventType.Used;
		}
	}

	[Serializable]
	public sealed class GUIContent
	{
		public GUIContent()
		{
			text = string.Empty;
			tooltip = string.Empty;
		}

		public GUIContent(string text)
		{
			this.text = text;
			tooltip = string.Empty;
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}

		public string text { get; set; }
		public string tooltip { get; set; }
		public Texture image { get; set; }
	}

	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	[Serializable]
	public sealed class GUIStyle
	{
		/// <summary>
		/// Each read builds a new empty style here, whereas Unity hands back one shared instance.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyle()
		{
			normal = new GUIStyleState();
			hover = new GUIStyleState();
			active = new GUIStyleState();
			focused = new GUIStyleState();
			onNormal = new GUIStyleState();
			onHover = new GUIStyleState();
			onActive = new GUIStyleState();
			onFocused = new GUIStyleState();
			name = string.Empty;
		}

		/// <summary>
		/// Copies only the name, font size, fixed size, stretch, word wrap, rich text, clipping,
		/// alignment, font style and normal text color; Unity's copy constructor copies every
		/// setting of the style, including all state backgrounds and colors.
		/// </summary>
		public GUIStyle(GUIStyle other) : this()
		{
			if (other == null) return;
			name = other.name;
			fontSize = other.fontSize;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
			wordWrap = other.wordWrap;
			richText = other.richText;
			clipping = other.clipping;
			alignment = other.alignment;
			fontStyle = other.fontStyle;
			normal.textColor = other.normal.textColor;
		}

		public string name { get; set; }
		public GUIStyleState normal { get; set; }
		public GUIStyleState hover { get; set; }
		public GUIStyleState active { get; set; }
		public GUIStyleState focused { get; set; }
		public GUIStyleState onNormal { get; set; }
		public GUIStyleState onHover { get; set; }
		public GUIStyleState onActive { get; set; }
		public GUIStyleState onFocused { get; set; }
		public int fontSize { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; }
		public bool stretchHeight { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; }
		public TextClipping clipping { get; set; }
		public TextAnchor alignment { get; set; }
		public FontStyle fontStyle { get; set; }

		/// <summary>
		/// Always gives a zero size here; Unity measures the content with the style.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			return Vector2.zero;
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
	}

	public sealed class GUILayoutOption
	{
		internal readonly string m_Kind;
		internal readonly object m_Value;

		internal GUILayoutOption(string kind, object value)
		{
			m_Kind = kind;
			m_Value = value;
		}
	}

	public static class GUI
	{
		static GUISkin s_Skin;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>();
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }

		/// <summary>
		/// Draws nothing in this stub.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style)
		{
		}

		/// <summary>
		/// Never reports a click, unlike Unity, where it returns true on the frame the button is
		/// clicked.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }

		/// <summary>
		/// The GUILayout controls here draw nothing and do no layout: buttons always return false,
		/// and text fields, toggles, sliders, scrollbars, selection grids and scroll views hand
		/// back the value passed in, as if the user never touched them.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }

		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		/// <summary>
		/// Begin and End calls are empty and unchecked here, so unmatched pairs raise no error as
		/// they would in Unity.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void BeginArea(Rect screenRect, GUIStyle style)
		{
		}

		public static void EndArea()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }

		public static void EndScrollView()
		{
		}
	}
}
