/*
 * Describes a box in the object's local space by center and size, turns its eight corners into
 * world positions through the transform, and derives a world axis-aligned Bounds from them. In the
 * editor, it draws both the oriented box and that Bounds.
 */
using UnityEngine;
namespace Brineria.Components
{
	public class BoundingBox : MonoBehaviour
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1,1,1);
		protected readonly Vector3[] points = new Vector3[8];

		public Bounds Bounds
		{
			get
			{
				UpdatePoints();

				var bounds = new Bounds(points[0], new Vector3(0,0,0));

				for (int i = 1; i < 8; i++)
					bounds.Encapsulate(points[i]);

				return bounds;
			}
		}

		/// <summary>
		/// Returns the internal array, which is overwritten by every access to Points or Bounds;
		/// copy it to keep the values.
		/// </summary>
		public Vector3[] Points
		{
			get
			{
				UpdatePoints();

				return points;
			}
		}

		protected void UpdatePoints()
		{
			var t = transform;

			var s = size * 0.5f;

			// Corners 0 to 3 form the -z face and 4 to 7 the +z face, each listed in order around
			// its face, which the gizmo edge loops rely on.
			points[0] = new Vector3(center.x - s.x, center.y + s.y, center.z - s.z);
			points[1] = new Vector3(center.x + s.x, center.y + s.y, center.z - s.z);
			points[2] = new Vector3(center.x + s.x, center.y - s.y, center.z - s.z);
			points[3] = new Vector3(center.x - s.x, center.y - s.y, center.z - s.z);
			points[4] = new Vector3(center.x - s.x, center.y + s.y, center.z + s.z);
			points[5] = new Vector3(center.x + s.x, center.y + s.y, center.z + s.z);
			points[6] = new Vector3(center.x + s.x, center.y - s.y, center.z + s.z);
			points[7] = new Vector3(center.x - s.x, center.y - s.y, center.z + s.z);

			for (int i = 0; i < 8; i++)
				points[i] = t.TransformPoint(points[i]);

		}

		protected void OnDrawGizmosSelected()
		{
			UpdatePoints();

			var bounds = Bounds;

			var color = Gizmos.color = enabled ? new Color32(145, 244, 139, 210) : new Color32(84, 200, 77, 140);

			for (int i = 0; i < 4; ++i) Gizmos.DrawLine(points[i], points[(i + 1) % 4]);
			for (int i = 0; i < 4; ++i) Gizmos.DrawLine(points[i + 4], points[(i + 1) % 4 + 4]);
			for (int i = 0; i < 4; ++i) Gizmos.DrawLine(points[i], points[i + 4]);

			// Color32 alpha is a byte, so 210 becomes 42 and 140 becomes 28.
			color.a *= 0.2f;

			Gizmos.color = color;
			Gizmos.DrawWireCube(bounds.center, bounds.size);
		}
	}
}
