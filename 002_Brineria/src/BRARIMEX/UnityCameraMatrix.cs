using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityProjection = BRARIMEX.Projection;

namespace BRARIMEX {

	/// <summary>
	/// Represents matrix of camera.
	/// </summary>
	public struct UnityCameraMatrix {
		/// <summary>
		/// The default distance of the camera from the point it looks at.
		/// </summary>
		public const Single DEFAULT_DISTANCE = 100f;

		/// <summary>
		/// A fixed Vector2 array with 2 indexes.
		/// </summary>
		private static readonly Vector2[] sizeArray = new Vector2[2];

		/// <summary>
		/// A fixed Vector2 array with 2 indexes.
		/// </summary>
		private static readonly Vector2[] distanceArray = new Vector2[2];

		/// <summary>
		/// A fixed Vector3 array with 8 indexes.
		/// </summary>
		private static readonly Vector3[] v3ArrayOf8 = new Vector3[8];

		/// <summary>
		/// Camera component
		/// </summary>
		public Camera camera;

		/// <summary>
		/// Transfrom component.
		/// </summary>
		public Transform transform;

		/// <summary>
		/// Initialize MainCamera component.
		/// </summary>
		/// <param name="instance">The camera to use.</param>
		public void Initialize(Camera instance) {
			// Every other member reads `camera` or `transform`, so this must run before any of
			// them. A default instance holds null for both.
			this.camera  = instance;
			this.transform = instance.transform;
		}
		
		/// <summary>
		/// The camera is placed `distance` units back along `direction` from `point`, so `point`
		/// ends up straight ahead. `direction` is not normalized here, so a longer vector moves the
		/// camera back further than `distance`.
		/// </summary>
		public void LookAt(Vector3 point, Vector3 direction, Single distance = DEFAULT_DISTANCE) {
			this.transform.position = point - direction*distance;
			this.transform.forward = direction;
		}
		/// <summary>
		/// Changes the direction of the camera using the specified direction.
		/// </summary>
		/// <param name="direction">The new forward direction.</param>
		public void SetDirection(Vector3 direction) {
			this.transform.forward = direction;
		}

		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <returns>The camera's position in world space.</returns>
		public Vector3 GetPosition() {
			return this.transform.position;
		}

		/// <summary>
		/// Converts a 3D world point to a normalized 2D point on the screen.
		/// </summary>
		/// <param name="point">The 3D world point to be converted.</param>
		/// <param name="x">The viewport x position.</param>
		/// <param name="y">The viewport y position.</param>
		public void Project(Vector3 point, out Single x, out Single y) {
			point = this.camera.WorldToViewportPoint(point);
			x = point.x;
			y = point.y;
		}

		/// <summary>
		/// Converts a 3D world point to a normalized 3D point on the screen.
		/// </summary>
		/// <param name="point">The 3D world point to be converted.</param>
		/// <param name="x">The viewport x position.</param>
		/// <param name="y">The viewport y position.</param>
		/// <param name="z">The viewport z position.</param>
		public void Project(Vector3 point, out Single x, out Single y, out Single z) {
			point = this.camera.WorldToViewportPoint(point);
			x = point.x;
			y = point.y;
			z = point.z;
		}
		/// <summary>
		/// Converts a 3D world point to a normalized 3D point on the screen.
		/// </summary>
		/// <param name="point">The 3D world point to be converted.</param>
		public Vector3 Project(Vector3 point) {
			return this.camera.WorldToViewportPoint(point);
		}
		/// <summary>
		/// Converts a 3D world point to a normalized 2D point on the screen.
		/// </summary>
		/// <param name="point">The 3D world point to be converted.</param>
		public Vector2 Project2(Vector3 point) {
			return this.camera.WorldToViewportPoint(point);
		}
		/// <summary>
		/// Relative gives viewport coordinates in the 0..1 range across the view. Absolute gives
		/// pixel coordinates. Depth is dropped in both cases, and any other value throws.
		/// </summary>
		public Vector2 Project2(Vector3 point, CoordinateType coordinate) {
			switch (coordinate) {
				case CoordinateType.Relative:
					return this.camera.WorldToViewportPoint(point);
				case CoordinateType.Absolute:
					return this.camera.WorldToScreenPoint(point);
				default:
					throw new ArgumentOutOfRangeException("coordinate");
			}
		}
		/// <summary>
		/// Converts a 3D vector from either relative, absolute or size space, in to the world space.
		/// </summary>
		/// <param name="point">The point to be converted in to the world space.</param>
		/// <param name="coordinate">The coordinate system to convert from.</param>
		public Vector3 Unproject(Vector3 point, CoordinateType coordinate) {
			// Unlike `Project2`, any other coordinate type is not rejected; the point is returned
			// unchanged.
			switch (coordinate) {
				case CoordinateType.Relative:
					return this.camera.ViewportToWorldPoint(point);
				case CoordinateType.Absolute:
					return this.camera.ScreenToWorldPoint(point);
				default:
					return point;
			}
		}
		/// <summary>
		/// Converts a 2D vector from either relative, absolute or size space, in to the world space.
		/// </summary>
		/// <param name="point">The point to be converted in to the world space.</param>
		/// <param name="z">The Z position in world space, or the far clip plane if it is orthographic.</param>
		/// <param name="coordinate">The coordinate system to convert from.</param>
		public Vector3 Unproject(Vector2 point, Single z, CoordinateType coordinate) {
			// For Relative and Absolute input, `z` is the depth in front of the camera in world
			// units.
			Vector3 v3 = new Vector3(point.x, point.y, z);
			switch (coordinate) {
				case CoordinateType.Relative:
					return this.camera.ViewportToWorldPoint(v3);
				case CoordinateType.Absolute:
					return this.camera.ScreenToWorldPoint(v3);
				default:
					return v3;
			}
		}
		/// <summary>
		/// Converts a 2D vector from either relative, absolute or size space, in to the world space.
		/// </summary>
		/// <param name="x">The x position to be converted in to the world space.</param>
		/// <param name="y">The y position to be converted in to the world space.</param>
		/// <param name="z">The Z position in world space, or the far clip plane if it is orthographic.</param>
		/// <param name="coordinate">The coordinate system to convert from.</param>
		public Vector3 Unproject(Single x, Single y, Single z, CoordinateType coordinate) {
			Vector3 v3 = new Vector3(x, y, z);
			switch (coordinate) {
				case CoordinateType.Relative:
					return this.camera.ViewportToWorldPoint(v3);
				case CoordinateType.Absolute:
					return this.camera.ScreenToWorldPoint(v3);
				default:
					return v3;
			}
		}

		/// <summary>
		/// `points` must hold at least one element, or `points[0]` throws. The `else if` is enough
		/// because a value below `xMin` can never also be above `xMax`.
		/// </summary>
		public void GetProjection(Vector3[] points, out Single xMin, out Single xMax, out Single yMin, out Single yMax) {
			Single x, y;
			var length = points.Length;
			this.Project(points[0], out x, out y);
			xMin = xMax = x;
			yMin = yMax = y;
			for (var i = 1; i < length; i++) {
				this.Project(points[i], out x, out y);
				if (x < xMin) {
					xMin = x;
				} else if (x > xMax) {
					xMax = x;
				}
				if (y < yMin) {
					yMin = y;
				} else if (y > yMax) {
					yMax = y;
				}
			}
		}
		/// <summary>
		/// `distance` is the mean viewport z of the points, which is their depth in front of the
		/// camera. Summing `z*factor` instead of dividing at the end gives the same mean. An empty
		/// array throws on `points[0]`.
		/// </summary>
		public void GetProjection(Vector3[] points, out Single xMin, out Single xMax, out Single yMin, out Single yMax, out Single distance) {
			Single x, y, z;
			var length = points.Length;
			var factor = 1f/length;
			this.Project(points[0], out x, out y, out z);
			xMin = xMax = x;
			yMin = yMax = y;
			distance = z*factor;
			for (var i = 1; i < length; i++) {
				this.Project(points[i], out x, out y, out z);
				if (x < xMin) {
					xMin = x;
				} else if (x > xMax) {
					xMax = x;
				}
				if (y < yMin) {
					yMin = y;
				} else if (y > yMax) {
					yMax = y;
				}
				distance += z*factor;
			}
		}
		public void Recalculate(ref UnityProjection projection, Vector3[] points) {
			this.GetProjection(points, out projection.xMin, out projection.xMax, out projection.yMin, out projection.yMax, out projection.z);
		}
		public void Recalculate(ref UnityProjection projection, IList<Vector3> points) {
			this.GetProjection(points, out projection.xMin, out projection.xMax, out projection.yMin, out projection.yMax, out projection.z);
		}
		public UnityProjection GetProjection(Vector3[] points) {
			UnityProjection projection = default(UnityProjection);
			this.GetProjection(points, out projection.xMin, out projection.xMax, out projection.yMin, out projection.yMax, out projection.z);
			return projection;
		}
		/// <summary>
		/// The bounds are reduced to their 8 corners, so the result is the viewport rectangle that
		/// encloses the whole box.
		/// </summary>
		public UnityProjection GetProjection(Bounds bounds) {
			UnityProjection projection = default(UnityProjection);
			// `v3ArrayOf8` is static and shared by all instances, so two calls running at once
			// would overwrite each other's corners.
			BoundsTools.GetCornerPoints(bounds, v3ArrayOf8);
			GetProjection(v3ArrayOf8, out projection.xMin, out projection.xMax, out projection.yMin, out projection.yMax, out projection.z);
			return projection;
		}
		public UnityProjection GetProjection(IList<Vector3> points) {
			UnityProjection projection = default(UnityProjection);
			this.GetProjection(points, out projection.xMin, out projection.xMax, out projection.yMin, out projection.yMax, out projection.z);
			return projection;
		}
		public void GetProjection(IList<Vector3> points, out Single xMin, out Single xMax, out Single yMin, out Single yMax, out Single distance) {
			Single x, y, z;
			var length = points.Count;
			var factor = 1f/length;
			this.Project(points[0], out x, out y, out z);
			xMin = xMax = x;
			yMin = yMax = y;
			distance = z*factor;
			for (var i = 1; i < length; i++) {
				this.Project(points[i], out x, out y, out z);
				if (x < xMin) {
					xMin = x;
				} else if (x > xMax) {
					xMax = x;
				}
				if (y < yMin) {
					yMin = y;
				} else if (y > yMax) {
					yMax = y;
				}
				distance += z*factor;
			}
		}
		/// <summary>
		/// Projected size scales with 1/depth, so the required depth is current depth × current
		/// extent ÷ wanted extent. For example, points spanning 0.5 of the viewport at depth 20
		/// need depth 20×0.5/0.25 = 40 to span 0.25. A zero `width` or `height` gives infinity.
		/// </summary>
		public void GetDistanceToProjectBySize(Vector3[] points, Single width, Single height, out Single byWidth, out Single byHeight) {
			Single xMin, xMax, yMin, yMax, distance;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out distance);
			byWidth = distance*(xMax - xMin)/width;
			byHeight = distance*(yMax - yMin)/height;
		}
		public Single GetDistanceToProjectByX(Vector3[] points, Single width) {
			Single xMin, xMax, yMin, yMax, distance;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out distance);
			return distance*(xMax - xMin)/width;
		}
		public Single GetDistanceToProjectByY(Vector3[] points, Single height) {
			Single xMin, xMax, yMin, yMax, distance;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out distance);
			return distance*(yMax - yMin)/height;
		}
		/// <summary>
		/// Gets the ray through the center of the viewport.
		/// </summary>
		/// <returns>A <see cref="Ray"/> from a viewport point.</returns>
		public Ray GetViewRay() {
			return this.camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		}
		/// <summary>
		/// Gets the ray through the given viewport point.
		/// </summary>
		/// <returns>A <see cref="Ray"/> from a viewport point.</returns>
		public Ray GetViewRay(Vector2 pivot) {
			return this.camera.ViewportPointToRay(pivot);
		}
		/// <summary>
		/// Gets the direction of the camera.
		/// </summary>
		/// <returns>A <see cref="Vector3"/> the camera's forward direction</returns>
		public Vector3 GetDirection() {
			return this.transform.forward;
		}
		/// <summary>
		/// Distance from a world point to the camera position.
		/// </summary>
		/// <param name="point">A point or vector in world space.</param>
		public Single GetDistance(Vector3 point) {
			return Vector3.Distance(point, this.transform.position);
		}
		/// <summary>
		/// Distance point to camera plate.
		/// </summary>
		/// <param name="point">A point in world space.</param>
		/// <returns><see cref="Single"/> distance.</returns>
		public Single GetProjectionDistance(Vector3 point) {
			// The offset is projected onto the forward axis, which gives depth along the view
			// direction rather than straight-line distance. Taking the magnitude means a point
			// behind the camera also yields a positive value.
			return Vector3.Project(point - this.transform.position, this.transform.forward).magnitude;
		}
		/// <summary>
		/// Gets the world space center and size of a projection.
		/// </summary>
		/// <param name="projection">The projection to convert.</param>
		/// <param name="center">The center in world space.</param>
		/// <param name="size">The size in world space.</param>
		/// <param name="offset">Additional 2d offset</param>
		public void GetRect3D(ref UnityProjection projection, out Vector3 center, out Vector2 size, Vector2 offset = default(Vector2)) {
			// `offset` shifts the viewport rectangle in viewport units. The size is then measured
			// between unprojected edge midpoints at depth `projection.z`.
			var view = projection.GetView(true);
			view.x += offset.x;
			view.y += offset.y;
			center = Unproject(RectTools.GetPoint(view, new Vector2(0.5f, 0.5f)), projection.z, CoordinateType.Relative);
			var hb = Unproject(RectTools.GetPoint(view, new Vector2(0.5f, 0.0f)), projection.z, CoordinateType.Relative);
			var ht = Unproject(RectTools.GetPoint(view, new Vector2(0.5f, 1.0f)), projection.z, CoordinateType.Relative);
			var vl = Unproject(RectTools.GetPoint(view, new Vector2(0.0f, 0.5f)), projection.z, CoordinateType.Relative);
			var vr = Unproject(RectTools.GetPoint(view, new Vector2(1.0f, 0.5f)), projection.z, CoordinateType.Relative);
			size.x = Vector3.Distance(vl, vr);
			size.y = Vector3.Distance(hb, ht);
		}
		public Vector2 GetSize(Rect view, Single distance, CoordinateType coordinate) {
			var hb = Unproject(RectTools.GetPoint(view, new Vector2(0.5f, 0.0f)), distance, coordinate);
			var ht = Unproject(RectTools.GetPoint(view, new Vector2(0.5f, 1.0f)), distance, coordinate);
			var vl = Unproject(RectTools.GetPoint(view, new Vector2(0.0f, 0.5f)), distance, coordinate);
			var vr = Unproject(RectTools.GetPoint(view, new Vector2(1.0f, 0.5f)), distance, coordinate);
			return new Vector2(Vector3.Distance(vl, vr), Vector3.Distance(hb, ht));
		}
		/// <summary>
		/// Gets the size of bounds in the camera's local space.
		/// </summary>
		/// <param name="bounds">The bounds in world space.</param>
		/// <returns>A <see cref="Vector2"/> value.</returns>
		public Vector2 GetSize3D(Bounds bounds) {
			// The size is taken in the camera's local space, so any scale on the camera's
			// transform changes the result. The z extent is dropped when the value is returned as
			// `Vector2`.
			BoundsTools.GetCornerPoints(bounds, v3ArrayOf8);
			for (var i = 0; i < 8; i++) {
				v3ArrayOf8[i] = this.transform.InverseTransformPoint(v3ArrayOf8[i]);
			}
			bounds = BoundsTools.CreateBounds(v3ArrayOf8);
			return bounds.size;
		}
		/// <summary>
		/// Gets the size of points in the camera's local space.
		/// </summary>
		/// <param name="points">The points in world space.</param>
		/// <param name="center">The center of the points in world space.</param>
		/// <param name="minDistance">The nearest local depth.</param>
		/// <param name="maxDistance">The farthest local depth.</param>
		/// <returns>A <see cref="Vector2"/> value.</returns>
		public Vector2 GetSize3D(IList<Vector3> points, out Vector3 center, out Single minDistance, out Single maxDistance) {
			Bounds bounds;
			using (var localPoints = DynamicArray<Vector3>.Get()) {
				localPoints.AddRange(points);
				// With no points, `minDistance` stays `Single.MaxValue` and `maxDistance` stays
				// `Single.MinValue`.
				minDistance = Single.MaxValue;
				maxDistance = Single.MinValue;
				for (var i = 0; i < localPoints.size; i++) {
					localPoints.array[i] = this.transform.InverseTransformPoint(localPoints.array[i]);
					var value = localPoints.array[i].z;
					if (value < minDistance) {
						minDistance = value;
					}
					if (value > maxDistance) {
						maxDistance = value;
					}
				}
				bounds = BoundsTools.CreateBounds(localPoints);
			}
			// The bounds were built in local space, so their center is mapped back to world space.
			center = this.transform.TransformPoint(bounds.center);
			return bounds.size;
		}
		
		public Vector2 GetProjectionSize3D(IList<Vector3> points, out Vector3 center, out Single distance) {
			Bounds bounds;
			using (var localPoints = DynamicArray<Vector3>.Get()) {
				localPoints.AddRange(points);
				distance = Single.MaxValue;
				for (var i = 0; i < localPoints.size; i++) {
					localPoints.array[i] = this.transform.InverseTransformPoint(localPoints.array[i]);
					if (localPoints.array[i].z < distance) {
						distance = localPoints.array[i].z;
					}
				}
				// In perspective, each point's x and y are scaled down to the depth of the nearest
				// point. For example, with the nearest depth at 10, a point at depth 20 and x 4
				// becomes x 2. A point at local z 0 makes the factor infinite. Orthographic views
				// skip this step because their projection does not depend on depth.
				if (!this.camera.orthographic) {
					for (var i = 0; i < localPoints.size; i++) {
						var factor = distance/localPoints.array[i].z;
						localPoints.array[i].x *= factor;
						localPoints.array[i].y *= factor;
					}
				}
				bounds = BoundsTools.CreateBounds(localPoints);
			}
			center = bounds.center;
			center = this.transform.TransformPoint(center);
			return bounds.size;
		}
		public Vector3 GetCenter(Rect view, Single distance, CoordinateType coordinate) {
			return this.Unproject(BRARIMEXMath.GetPoint(view, 0.5f, 0.5f), distance, coordinate);
		}
		public Vector3 GetPoint(Rect view, Single distance, CoordinateType coordinate, Vector2 pivot) {
			pivot = BRARIMEXMath.GetPoint(view, pivot.x, pivot.y);
			return this.Unproject(pivot.x, pivot.y, distance, coordinate);
		}
		/// <summary>
		/// Gets the distance by frustrum.
		/// </summary>
		/// <returns>The distance by frustrum.</returns>
		/// <param name="height">Height.</param>
		public Single DistanceByFrustrum(Single height) {
			// This gives the depth at which a height fills the vertical field of view. With fov
			// 60°, tan 30° ≈ 0.577, so height 10 needs about 8.66.
			return height/2f/Mathf.Tan(this.camera.fieldOfView/2f*Mathf.Deg2Rad);
		}
		/// <summary>
		/// `min` and `max` are sizes, and each is converted to the distance at which it would fill
		/// the view. The larger of the width and height distances is used as a lower bound on
		/// `distance`, then the max-size distance as an upper bound. The upper bound is applied
		/// second, so it wins if the two bounds conflict. Infinite results are ignored.
		/// </summary>
		public Single FitProjectionDistanceBySize(Single distance, Vector2 min, Vector2 max) {
			this.GetDistancesToProjectBySizes(min, max, out min, out max);
			var result = default(Single?);
			if (!Single.IsInfinity(min.x) && !Single.IsNaN(min.x)) {
				result = min.x;
			}
			if (!Single.IsInfinity(min.y)) {
				if (!result.HasValue || result.HasValue && result.Value < min.y) {
					result = min.y;
				}
			}
			if (result.HasValue && distance < result.Value) {
				distance = result.Value;
			}
			result = default(Single?);
			if (!Single.IsInfinity(max.x) && !Single.IsNaN(max.x)) {
				result = max.x;
			}
			if (!Single.IsInfinity(max.y)) {
				if (!result.HasValue || result.HasValue && result.Value < max.y) {
					result = max.y;
				}
			}
			if (result.HasValue && distance > result.Value) {
				distance = result.Value;
			}
			return distance;
		}
		public void GetDistancesToProjectBySizes(Vector2 minSize, Vector2 maxSize, out Vector2 minDistance, out Vector2 maxDistance) {
			// `sizeArray` and `distanceArray` are static and shared. Their results are copied out
			// right away, before another call can overwrite them.
			sizeArray[0] = minSize;
			sizeArray[1] = maxSize;
			this.GetDistancesToProjectBySizes(sizeArray, distanceArray, 0, 2);
			minDistance = distanceArray[0];
			maxDistance = distanceArray[1];
		}
		public void GetDistancesToProjectBySizes(Vector2[] sizes, Vector2[] distances, Int32 index, Int32 count) {
			// Height factor = 0.5/tan(fov/2). At fov 60° this is about 0.866, so a size 10 tall
			// fills the view at depth 8.66. The width factor divides by the aspect ratio because
			// `fieldOfView` is vertical.
			var byHeightFactor = 0.5f/Mathf.Tan(this.camera.fieldOfView/2*Mathf.Deg2Rad);
			var byWidthFactor = byHeightFactor/this.camera.aspect;
			// `count` acts as an exclusive end index, not a number of elements: entries from
			// `index` up to `count` are written.
			for (; index < count; index++) {
				distances[index].x = sizes[index].x*byWidthFactor;
				distances[index].y = sizes[index].y*byHeightFactor;
			}
		}
	}
}
