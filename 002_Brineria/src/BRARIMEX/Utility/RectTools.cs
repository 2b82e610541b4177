/*
 * Converts rects between pixel sizes and 0-to-1 viewport fractions by dividing or multiplying
 * position and size by a canvas size, with overloads that use the screen size.
 */
using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class RectTools
	{
		/// <summary> Converts the rect from screen to viewport coordinates </summary>
		public static Rect RectToViewport(this Rect rect, Vector2 canvas)
		{
			// Rect is a struct copy, so the caller's rect is unchanged; x 192 on a 1920-wide
			// canvas becomes 0.1. A zero dimension gives infinite or NaN values.
			rect.x /= canvas.x;
			rect.y /= canvas.y;
			rect.width /= canvas.x;
			rect.height /= canvas.y;
			return rect;
		}

		public static Rect RectToViewport(this Rect rect, float x, float y)
		{
			rect.x /= x;
			rect.y /= y;
			rect.width /= x;
			rect.height /= y;
			return rect;
		}

		public static Rect RectToViewport(this Rect rect)
		{
			return RectToViewport(rect, Screen.width, Screen.height);
		}

		public static Rect ViewportToRect(this Rect viewport, Vector2 canvas)
		{
			viewport.x *= canvas.x;
			viewport.y *= canvas.y;
			viewport.width *= canvas.x;
			viewport.height *= canvas.y;
			return viewport;
		}

		public static Rect ViewportToRect(this Rect viewport, float x, float y)
		{
			viewport.x *= x;
			viewport.y *= y;
			viewport.width *= x;
			viewport.height *= y;
			return viewport;
		}

		public static Rect ViewportToRect(this Rect viewport)
		{
			return ViewportToRect(viewport, Screen.width, Screen.height);
		}

		public static Vector2 GetPoint(this Rect rect, Vector2 pivot)
		{
			// A pivot of (0.5, 0.5) gives the rect's center and (0, 0) its x, y corner.
			pivot.x = rect.x + pivot.x * rect.width;
			pivot.y = rect.y + pivot.y * rect.height;
			return pivot;
		}
	}
}
