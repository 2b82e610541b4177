using UnityEngine;

namespace BRARIMEX
{
	/// <summary>
	/// Viewport-relative bounds of projected points and their mean view depth.
	/// </summary>
	public struct Projection
	{
		public float xMin;
		public float xMax;
		public float yMin;
		public float yMax;
		public float z;

		public float Width
		{
			get { return xMax - xMin; }
		}

		public float Height
		{
			get { return yMax - yMin; }
		}

		/// <summary>
		/// With clamp, the view is cut to the visible 0..1 viewport.
		/// </summary>
		public Rect GetView(bool clamp = false)
		{
			if (!clamp)
				return new Rect(xMin, yMin, Width, Height);

			var x0 = BRARIMEXMath.Clamp01(xMin);
			var x1 = BRARIMEXMath.Clamp01(xMax);
			var y0 = BRARIMEXMath.Clamp01(yMin);
			var y1 = BRARIMEXMath.Clamp01(yMax);
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		public Vector2 GetSize(float width, float height)
		{
			return new Vector2(Width * width, Height * height);
		}

		/// <summary>
		/// The screen rectangle in pixels, with the origin at the top left.
		/// </summary>
		public Rect GetRect()
		{
			float width = Screen.width;
			float height = Screen.height;
			return new Rect(xMin * width, (1f - yMax) * height, Width * width, Height * height);
		}

		/// <summary>
		/// Distances at which the projection would take the given relative sizes: the span times
		/// the depth over the size, per axis.
		/// </summary>
		public void GetDistancesToProjectBySizes(Vector2 minSizes, Vector2 maxSizes, out Vector2 min, out Vector2 max)
		{
			min = new Vector2(z * Width / minSizes.x, z * Height / minSizes.y);
			max = new Vector2(z * Width / maxSizes.x, z * Height / maxSizes.y);
		}
	}
}
