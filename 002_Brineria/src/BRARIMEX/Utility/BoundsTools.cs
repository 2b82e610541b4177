using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class BoundsTools
	{
		public static Vector3 BottomCenter(this Bounds bounds)
		{
			var center = bounds.center;
			return new Vector3(center.x, bounds.min.y, center.z);
		}

		/// <summary>
		/// Writes the eight corners into the first eight slots of points.
		/// </summary>
		public static void GetCornerPoints(this Bounds bounds, Vector3[] points)
		{
			var min = bounds.min;
			var max = bounds.max;
			points[0] = new Vector3(min.x, min.y, min.z);
			points[1] = new Vector3(max.x, min.y, min.z);
			points[2] = new Vector3(min.x, max.y, min.z);
			points[3] = new Vector3(max.x, max.y, min.z);
			points[4] = new Vector3(min.x, min.y, max.z);
			points[5] = new Vector3(max.x, min.y, max.z);
			points[6] = new Vector3(min.x, max.y, max.z);
			points[7] = new Vector3(max.x, max.y, max.z);
		}

		/// <summary>
		/// Appends the eight corners to points.
		/// </summary>
		public static void GetCornerPoints(this Bounds bounds, ICollection<Vector3> points)
		{
			var corners = new Vector3[8];
			GetCornerPoints(bounds, corners);
			for (int i = 0; i < corners.Length; i++)
			{
				points.Add(corners[i]);
			}
		}

		/// <summary>
		/// The smallest box holding every point; an empty box at the origin when there is none.
		/// </summary>
		public static Bounds CreateBounds(this IList<Vector3> points)
		{
			if (points == null || points.Count < 1)
				return new Bounds(Vector3.zero, Vector3.zero);

			var bounds = new Bounds(points[0], Vector3.zero);
			for (int i = 1; i < points.Count; i++)
			{
				bounds.Encapsulate(points[i]);
			}
			return bounds;
		}

		/// <summary>
		/// The box holding the renderers under root, root's own included.
		/// </summary>
		public static Bounds GetRenderBounds(this Transform root)
		{
			if (!root)
				return new Bounds(Vector3.zero, Vector3.zero);

			var components = root.GetComponentsInChildren(typeof(Renderer), true);
			var renderers = new Renderer[components.Length];
			for (int i = 0; i < components.Length; i++)
			{
				renderers[i] = components[i] as Renderer;
			}
			return GetRenderBounds(renderers, null);
		}

		/// <summary>
		/// The box holding root's own renderers and/or those of its children.
		/// </summary>
		public static Bounds GetRenderBounds(this Transform root, bool includeSelf, bool includeChildren)
		{
			if (!root)
				return new Bounds(Vector3.zero, Vector3.zero);

			var components = root.GetComponentsInChildren(typeof(Renderer), true);
			var renderers = new Renderer[components.Length];
			for (int i = 0; i < components.Length; i++)
			{
				renderers[i] = components[i] as Renderer;
			}
			return GetRenderBounds(renderers, x => x.transform == root ? includeSelf : includeChildren);
		}

		/// <summary>
		/// The local box of the shared mesh on transform; an empty box when it has none.
		/// </summary>
		public static Bounds GetSharedMeshBounds(this Transform transform)
		{
			var filter = transform ? transform.GetComponent<MeshFilter>() : null;
			if (!filter || !filter.sharedMesh)
				return new Bounds(Vector3.zero, Vector3.zero);

			return filter.sharedMesh.bounds;
		}

		/// <summary>
		/// The box holding the renderers that match (all when match is null); an empty box at the
		/// origin when none does.
		/// </summary>
		public static Bounds GetRenderBounds(this IList<Renderer> renderers, Predicate<Renderer> match)
		{
			return Encapsulate(renderers, match, x => x.bounds);
		}

		/// <summary>
		/// The box holding the colliders under transform, its own included.
		/// </summary>
		public static Bounds GetColliderBounds(this Transform transform, bool includeInactive = false, bool excludeTrigger = false)
		{
			if (!transform)
				return new Bounds(Vector3.zero, Vector3.zero);

			var colliders = transform.GetComponentsInChildren<Collider>(includeInactive);
			return GetColliderBounds(colliders, x => x != null && (!excludeTrigger || !x.isTrigger));
		}

		/// <summary>
		/// The box holding the colliders that match (all when match is null); an empty box at the
		/// origin when none does.
		/// </summary>
		public static Bounds GetColliderBounds(this IList<Collider> colliders, Predicate<Collider> match)
		{
			return Encapsulate(colliders, match, x => x.bounds);
		}

		static Bounds Encapsulate<T>(IList<T> items, Predicate<T> match, Func<T, Bounds> boundsOf) where T : Component
		{
			bool found = false;
			var bounds = new Bounds(Vector3.zero, Vector3.zero);

			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				if (!item || (match != null && !match(item)))
					continue;

				if (found)
				{
					bounds.Encapsulate(boundsOf(item));
				}
				else
				{
					bounds = boundsOf(item);
					found = true;
				}
			}

			return bounds;
		}

		public static Vector3 TopCenter(this Bounds bounds)
		{
			var center = bounds.center;
			return new Vector3(center.x, bounds.max.y, center.z);
		}
	}
}
