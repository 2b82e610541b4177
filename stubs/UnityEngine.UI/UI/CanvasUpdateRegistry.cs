// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class CanvasUpdateRegistry
	{
		/// <summary>
		/// Ignores the element here; Unity queues it for the next layout rebuild.
		/// </summary>
		public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
		{
		}

		public static bool IsRebuildingLayout()
		{
			return false;
		}
	}

	public class GraphicRegistry
	{
		private static readonly Dictionary<Canvas, List<Graphic>> m_Graphics = new Dictionary<Canvas, List<Graphic>>();
		private static readonly List<Graphic> s_EmptyList = new List<Graphic>();

		public static void RegisterGraphicForCanvas(Canvas c, Graphic graphic)
		{
			if (c == null)
				return;
			List<Graphic> graphics;
			if (!m_Graphics.TryGetValue(c, out graphics))
				m_Graphics.Add(c, graphics = new List<Graphic>());
			if (!graphics.Contains(graphic))
				graphics.Add(graphic);
		}

		public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic)
		{
			if (c == null)
				return;
			List<Graphic> graphics;
			if (m_Graphics.TryGetValue(c, out graphics))
			{
				graphics.Remove(graphic);
				if (graphics.Count == 0)
					m_Graphics.Remove(c);
			}
		}

		public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
		{
			List<Graphic> graphics;
			if (canvas != null && m_Graphics.TryGetValue(canvas, out graphics))
				return graphics;
			return s_EmptyList;
		}
	}

	/// <summary>
	/// Both methods are empty in this stub, so no layout is ever rebuilt, unlike Unity.
	/// </summary>
	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
