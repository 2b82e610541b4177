/*
 * Helpers that measure the world bounds of a Transform or GameObject hierarchy and derive a point
 * from them. Colliders take priority over renderers, and skinned renderers are measured with
 * off-screen updates briefly enabled. GetObjectCenter turns the bounds into the bottom-center
 * point.
 */
using UnityEngine;

using BRARIMEX.Utility;

namespace Brineria.Game.Components
{
	public static class BoundsOperations
	{
		/// <summary>
		/// Extension that returns null for a null wrapper, so callers can test the result without
		/// checking the wrapper first.
		/// </summary>
		public static Transform Transform(this ObjectWithBounds source)
		{
			return source == null ? null : source.Transform;
		}

		/// <summary>
		/// Only Transform and GameObject are measured; null or any other object type gives
		/// default(Bounds), a zero-size box at the origin.
		/// </summary>
		public static Bounds GetBounds(UnityEngine.Object source)
		{
			if(source == null)
				return default(Bounds);

			var trans = source as Transform;
			if(trans != null)
				return GetBounds(trans);

			var obj = source as GameObject;
			if(obj != null)
				return GetBounds(obj.transform);

			return default(Bounds);
		}

		public static Bounds GetBounds(Transform transform)
		{
			if (transform == null)
				return default(Bounds);
			
			// Starting from a zero-size box at the pivot means the result always contains
			// transform.position, even when every collider lies away from it.
			var bounds = new Bounds(transform.position, Vector3.zero);
			bool ignoreRenderers = false;

			var colliders = transform.TraverseComponentsByType(typeof(Collider));
			foreach(Collider collider in colliders)
			{
				bounds.Encapsulate(collider.bounds);
				// Once any collider in the hierarchy is found, renderer bounds are skipped
				// entirely.
				ignoreRenderers = true;
			}

			if(!ignoreRenderers)
			{
				var renderers = transform.TraverseComponentsByType(typeof(Renderer));
				foreach (Renderer render in renderers)
					bounds.Encapsulate(BoundsOperations.GetRendererBounds(render));
			}

			return bounds;
		}

		public static Vector3 GetObjectCenter(Transform transform)
		{
			return GetObjectCenterByBounds(GetBounds (transform));
		}

		/// <summary>
		/// Returns the bottom-center of the box; for center (0, 2, 0) and y extent 1.5 it gives (0,
		/// 0.5, 0).
		/// </summary>
		public static Vector3 GetObjectCenterByBounds(Bounds bounds)
		{
			return new Vector3 (bounds.center.x, (bounds.center.y - bounds.extents.y), bounds.center.z);
		}

		public static Bounds GetRendererBounds(Renderer renderer)
		{
			var skinnedMeshRenderer = renderer as SkinnedMeshRenderer;
			if (skinnedMeshRenderer == null)
			{
				return renderer.bounds;
			}
			// I see that some objects with SkinnedMeshRenderers behind render bounds, for example MergedIglooSnow
			// I think it is because they stay out of camera view most time and are thus optimized
			var oldVal = skinnedMeshRenderer.updateWhenOffscreen;
			skinnedMeshRenderer.updateWhenOffscreen = true;
			var result = skinnedMeshRenderer.bounds;
			// The previous flag is restored, so reading the bounds leaves the renderer's setting
			// unchanged.
			skinnedMeshRenderer.updateWhenOffscreen = oldVal;

			return result;
		}
	}
}
