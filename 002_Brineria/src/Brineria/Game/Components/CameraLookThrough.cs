/*
 * Each frame, rays are cast from an eye transform to points on every target's bounds. Any object
 * hit outside those bounds, grouped by its root or by an IAlphaContainer's GameObject, gets an
 * AlphaObject set to LookingThrough with the ratio of the ray that hit it. The ray records live in
 * a static list that is reused across frames and sized to each target's ray count, with surplus
 * records going back to a pool. Start resolves the eye transform, Awake publishes the instance as
 * Mono, and RemoveActive turns transparency off again for a hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Game.Components
{
	/// <summary>
	/// Objects which covers specified targets in camera view
	/// Use ViewBlocker objects to setup
	/// Objects will be covered with transparent material
	/// </summary>
	[RequireEditor(typeof(CameraLookThrough))]
	public class CameraLookThrough : MonoBehaviour
	{
		/// <summary>
		/// One ray aimed at a point on the target; distance is the length to that point, and ratio
		/// is copied to AlphaObject.alphaRatio for whatever it hits.
		/// </summary>
		protected class RayRecord
		{
			public Ray ray;
			public float distance;
			public float ratio;
		}

		private static readonly BRARIMEX.Collections.NativeObjectPool<RayRecord>
												raysObjectPool	= new BRARIMEX.Collections.NativeObjectPool<RayRecord>();

		public static LayerMask transparentLayer;
		public static LayerMask viewBlocker;

		[ViewField]
		public HashSet<ObjectWithBounds>	targets	= new HashSet<ObjectWithBounds>();
		public LayerMask					layerMask	= 1;

		// Generates a collection of rays from camPos to target (center or extents of bounds)
		public bool createSideRays	= true;
		public float sideRaysOffset	= 1;

		// Adds auxiliary rays from camPos to the target part located on createSideRays
		public bool createSideRayFan	= true;
		public float sideRayFanDensity	= 0.8f;

		// Transfrom to use as "eye" for raycasting
		public Transform raycastCameraTransform;

		/// <summary>
		/// Shared by every instance; raysIndex counts the records filled during the current
		/// CalculateRays pass.
		/// </summary>
		private static readonly List<RayRecord> rays = new List<RayRecord> ();
		private static int raysIndex;

		static CameraLookThrough()
		{
			BRARIMEX.Factory.Initialize<RayRecord>(delegate { return new RayRecord(); });
		}

		public static CameraLookThrough Mono { get; private set; }

		public void SetTarget(ObjectWithBounds value)
		{
			targets.Clear ();
			AddTarget (value);
		}

		public void AddTarget(ObjectWithBounds value)
		{
			targets.Remove (value);
			targets.Add (value);
		}

		public void RemoveTarget(ObjectWithBounds value)
		{
			targets.Remove (value);

			if (targets.Count < 1)
				ClearActive ();
		}

		public void ClearActive()
		{
			targets.Clear ();
		}

		/// <summary>
		/// Borrows a pooled array, turns LookingThrough off on every AlphaObject found under the
		/// given transform, then returns the array; the targets set is not touched.
		/// </summary>
		public void RemoveActive(Transform value)
		{
			var components = DynamicArray<object>.Lazy.Get ();
			value.gameObject.GetRemoteComponentsInChildren (typeof(AlphaObject), true, components);

			for (int i = 0; i < components.size; i++)
			{
				var obj = components[i] as AlphaObject;

				if (obj == null)
					continue;

				obj.LookingThrough = false;
			}
			DynamicArray<object>.Lazy.Return (components);
		}

		protected virtual void Awake()
		{
			Mono				= this;
			viewBlocker			= LayerMask.NameToLayer ("ViewBloсker");
			transparentLayer	= LayerMask.NameToLayer ("Transparent");
		}

		protected void Start()
		{
			// Eye fallback order: the inspector value, then CameraControl's x-rotation transform,
			// then a Camera on this object or Camera.main.
			if (raycastCameraTransform == null)
			{
				raycastCameraTransform = CameraControl.Mono.xRotateTransform;
			}

			if (raycastCameraTransform == null)
			{
				var camera = this.GetComponentQuick<Camera> () ?? Camera.main;
				if (camera != null)
				{
					raycastCameraTransform = camera.transform;
				}
			}

			playerCameraTransform = CameraControl.Mono.camera.transform;
		}

		protected virtual void Update()
		{
			RecalculateCollisions ();

			CameraXRotation = playerCameraTransform.eulerAngles.x;
		}

		Transform playerCameraTransform;
		public float CameraXRotation;

		private List<Transform> ignored = new List<Transform> ();

		void RecalculateCollisions()
		{
			var targetsCount = targets.Count;

			if (raycastCameraTransform == null || targetsCount < 1)
				return;

			// ignored holds the roots already made transparent this frame, across all targets, so
			// a root hit by many rays is handled once.
			ignored.Clear ();
			var camPos = raycastCameraTransform.position;

			foreach (var target in targets)
			{
				if (!target.Transform ())
					continue;

				var bounds = target.GetBounds ();
				CalculateRays (camPos, bounds);

				// The squared eye-to-center distance is stored on each AlphaObject as
				// cameraDistance.
				var magnitudeToCenter	=  Vector3.SqrMagnitude(camPos - bounds.center);

				for (int i = 0, n = rays.Count; i < n; i++)
				{
					var record		= rays[i];
					// The cast length stops at the ray's target point, so colliders beyond the
					// target are not returned.
					var hits	= Physics.RaycastAll (record.ray, record.distance, (int)layerMask);

					for (int j = 0, m = hits.Length; j < m; j++)
					{
						var hit = hits[j];


						// Hits inside the target's own bounds are skipped, so the target never
						// fades itself.
						if (bounds.Contains (hit.point))
							continue;

						var hitTransform	= hit.collider.transform;
						var transparentRoot	= hitTransform.root;

						if (ignored.Contains (transparentRoot))
							continue;

						if (ContainsInTargets (transparentRoot))
							continue;

						// When an IAlphaContainer lies above the hit collider, its GameObject
						// becomes the unit that fades, and it is checked again against ignored and
						// the targets.
						var remoteParent = hitTransform.gameObject.GetRemoteComponentInParent<IAlphaContainer> () as RemoteComponent;

						if (remoteParent != null)
						{
							transparentRoot	= remoteParent.GameObject.transform;

							if (ignored.Contains (transparentRoot))
								continue;

							if (ContainsInTargets (transparentRoot))
								continue;
						}

						ignored.Add (transparentRoot);

						var alphaObject			= AlphaObject.Require (transparentRoot.gameObject);
						// Because the root is added to ignored first, the earliest ray that
						// reaches it sets alphaRatio; the center, bottom and top rays come first,
						// all with ratio 1.
						alphaObject.alphaRatio	= record.ratio;
						alphaObject.cameraDistance = magnitudeToCenter;
						alphaObject.LookingThrough = true;
					}
				}
			}

			ignored.Clear ();
		}

		/// <summary>
		/// Compares by Transform against each target, so a target whose source is gone never
		/// matches.
		/// </summary>
		public bool ContainsInTargets(Transform value)
		{
			foreach (var target in targets)
			{
				if (target.Transform () == value)
					return true;
			}

			return false;
		}

		protected virtual void OnDestroy()
		{
			Mono = null;
		}

		/// <summary>
		/// Refills the shared list in order: center, bottom and top rays, then one ray to where a
		/// level line from the eye meets the bounds, then optional side edge rays and fans.
		/// Leftover records from a longer previous frame are released at the end.
		/// </summary>
		protected void CalculateRays(Vector3 camPos, Bounds bounds)
		{
			const float minOffset = 0.05f;
			const float extentsRatio	= 1;

			var extents	= bounds.extents * extentsRatio;

			raysIndex = 0;

			// Create one ray at center
			var center = bounds.center;
			CreateRay(camPos, center, ratio: 1);

			// Create auxiliary ray to botom of bounds
			var bottomCenter = new Vector3(center.x, center.y - extents.y, center.z);
			CreateRay(camPos, bottomCenter, ratio: 1);

			// Create auxiliary ray to up of bounds
			var upperCenter = new Vector3(center.x, center.y + extents.y, center.z);
			CreateRay(camPos, upperCenter, ratio: 1);

			// Create additional wide untill we collide with bounds
			// createTargetPoint is middle point on transparent object, a bit above then bottom.
			var createTargetPoint = bottomCenter + Vector3.up * minOffset;
			// The eye point is lowered to the same height as createTargetPoint, so direction lies
			// in the horizontal plane.
			var ulementaryCamPoint = new Vector3(camPos.x, bottomCenter.y + minOffset, camPos.z);

			var direction = createTargetPoint - ulementaryCamPoint;

			Ray direct = new Ray(ulementaryCamPoint, direction);
			float intersectionDepth;

			if (bounds.IntersectRay (direct, out intersectionDepth))
				CreateRay (src: camPos, dst: direct.GetPoint (intersectionDepth), ratio: 1);

			if (createSideRays)
			{
				// Turns direction by a quarter turn about the vertical axis, mapping (x, z) to
				// (-z, x), so the side rays run across the line of sight from the bottom-center
				// point.
				var rightDirection = new Vector3(-direction.z, 0, direction.x);
				var leftDirection = -rightDirection;

				var rightRay = new Ray(createTargetPoint, rightDirection);
				var leftRay = new Ray(createTargetPoint, leftDirection);

				if (bounds.IntersectRay (rightRay, out intersectionDepth))
				{
					var point = rightRay.GetPoint (intersectionDepth - sideRaysOffset);
					CreateRay (src: camPos, dst: point, ratio: 0.01f); // for intensive fan end must be 0

					if (createSideRayFan)
					{
						// Fan size follows the edge distance; with density 0.5 and depth 2,
						// rayCount is 4, giving points at 0.5, 1 and 1.5 with ratios 0.25, 0.5 and
						// 0.75.
						var rayCount = (int)(BRARIMEXMath.Abs(intersectionDepth) / sideRayFanDensity);

						for (var i = 1; i < rayCount; i++)
							CreateRay (src: camPos, dst: rightRay.GetPoint (sideRayFanDensity * i), ratio: (float)i/rayCount);
					}
				}


				if (bounds.IntersectRay (leftRay, out intersectionDepth))
				{
					var point = leftRay.GetPoint (intersectionDepth - sideRaysOffset);
					CreateRay (src: camPos, dst: point, ratio: 0.01f);  // for intensive fan end must be 0

					if (createSideRayFan)
					{
						var rayCount = (int)(BRARIMEXMath.Abs(intersectionDepth) / sideRayFanDensity);

						for (var i = 1; i < rayCount; i++)
							CreateRay (src: camPos, dst: leftRay.GetPoint (sideRayFanDensity * i), ratio: (float)i/rayCount);
					}
				}
			}

			var oldRayCount = rays.Count - raysIndex; // In case we assign less rays this frame than we had previous frame
			for (var i = 0; i < oldRayCount; i ++)
				raysObjectPool.Return (rays[raysIndex + i]);

			if (oldRayCount > 0)
				rays.RemoveRange (raysIndex, oldRayCount);
		}

		/// <summary>
		/// Reuses the record at raysIndex when the list is long enough, otherwise takes one from
		/// the pool and appends it.
		/// </summary>
		protected static RayRecord CreateRay(Vector3 src, Vector3 dst, float ratio)
		{
			var direction = dst - src;

			RayRecord record;

			if (rays.Count > raysIndex)
			{
				record = rays [raysIndex];
			}
			else
			{
				record = raysObjectPool.Get ();
				rays.Add(record);
			}

			raysIndex++;

			record.ratio = ratio;
			record.ray = new Ray (src, direction);
			record.distance = direction.magnitude;
			return record;
		}
	}

}
