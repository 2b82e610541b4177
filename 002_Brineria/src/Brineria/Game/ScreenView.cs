/*
 * Keeps points and rectangles inside a screen region given in normalized 0–1 units, by measuring
 * how far they stick out and shifting them back. Setting Relative only marks it dirty. The next
 * instance Enclose call converts it to pixels from the current Screen size and caches the result,
 * so a screen resize alone does not refresh the cached rect.
 */
using UnityEngine;

namespace Brineria.Game {
	[System.Serializable]
	public class ScreenView {

		#region static
		public static readonly Rect Full = new Rect(0, 0, 1, 1);
		
		protected static ScreenView defaultView;
		
		public static ScreenView Default {
			get { return defaultView ?? (defaultView = new ScreenView());  }
		}
		#endregion
		
		#region objects
		protected Rect absolute;

		[SerializeField]
		protected Rect relative;
		#endregion

		public ScreenView() : this(Full) {
		}

		protected bool isDirty = true;

		public ScreenView(Rect bounds) {
			isDirty = true;
			relative = bounds;
		}

		public Rect Relative { 
			get { return relative; }
			set { 
				if (relative == value) { return; }

				relative = value;
				isDirty = true;
			}
		}

		public Vector2 EnclosePoint(Vector2 point) {
			return point - EnclosePointDelta(point);
		}
		
		public Vector2 EncloseRect(Rect rect) {
			var center = rect.center;
			var delta = EncloseRectDelta(rect);
			return new Vector2(center.x + delta.x, center.y - delta.y);
		}
		
		public Vector2 EnclosePointDelta(Vector2 point) {
			UpdateDirty();
			return EnclosePointDelta(absolute, point);
		}
		
		public Vector2 EncloseRectDelta(Rect rect) {
			UpdateDirty();
			return EncloseRectDelta(absolute, rect);
		}
		
		protected void UpdateDirty(bool force = false) {
			if (!force && !isDirty) { return; }
			
			absolute = ToAbsolute(relative);
			isDirty = false;
		}
		
		/// <summary>
		/// Scales normalized bounds to pixels, e.g. (0.1, 0, 0.5, 1) on an 800x600 screen gives
		/// (80, 0, 400, 600).
		/// </summary>
		public static Rect ToAbsolute(Rect relative) {
			return new Rect(
				relative.xMin * Screen.width,
				relative.yMin * Screen.height,
				relative.width * Screen.width,
				relative.height * Screen.height
			);
		}
		
		
		
		public static Vector2 EnclosePoint(Rect area, Vector2 point) {
			return point - EnclosePointDelta(area, point);
		}
		
		public static Vector2 EncloseRect(Rect area, Rect rect) {
			var center = rect.center;
			var delta = EncloseRectDelta(area, rect);
			return new Vector2(center.x + delta.x, center.y - delta.y);
		}
		
		/// <summary>
		/// Each axis yields the signed overshoot past the nearer edge, or zero when inside; with
		/// xMax 100, x 130 gives 30 and EnclosePoint returns 100.
		/// </summary>
		public static Vector2 EnclosePointDelta(Rect area, Vector2 point) {
			Vector2 delta = Vector2.zero;
			
			if (point.x < area.xMin) {
				delta.x = point.x - area.xMin;
			}
			else if (point.x > area.xMax) {
				delta.x = point.x - area.xMax;
			}
			
			if (point.y < area.yMin) {
				delta.y = point.y - area.yMin;
			}
			else if (point.y > area.yMax) {
				delta.y = point.y - area.yMax;
			}
			
			return delta;
		}
		
		/// <summary>
		/// x holds the correction and y the overshoot, matching EncloseRect, which adds x but
		/// subtracts y. With area y 0..100 and rect y 90..110, delta.y is 10 and the centre goes
		/// from 100 to 90. When a rect sticks out on both sides of an axis, only its min edge is
		/// aligned.
		/// </summary>
		public static Vector2 EncloseRectDelta(Rect area, Rect rect) {
			Vector2 delta = new Vector2 ();
			
			if (rect.xMin < area.xMin) {
				delta.x = area.xMin - rect.xMin;
			}
			else if (rect.xMax > area.xMax) {
				delta.x = area.xMax - rect.xMax;
			}
			
			if (rect.yMin < area.yMin) {
				delta.y = rect.yMin - area.yMin;
			}
			else if (rect.yMax > area.yMax) {
				delta.y = rect.yMax - area.yMax;
			}
			
			return delta;
		}
	}
}
