using UnityEngine;

namespace BRARIMEX
{
	/// <summary>
	/// Camera matrix.
	/// </summary>
	public struct CameraMatrix {
		/// <summary> Camera's looking matrix. </summary>
		public UnityEngine.Matrix4x4 view;

		/// <summary> Camera's projection matrix. </summary>
		public UnityEngine.Matrix4x4 projection;

		/// <summary>
		/// Initializes a new instance of the <see cref="CameraMatrix"/> struct,
		/// using the attributes of the given <see cref="Camera"/> instance.
		/// </summary>
		/// <param name="camera">Camera.</param>
		public CameraMatrix(Camera camera) {
			// Both matrices are copied at this moment. Call Initialize again after the camera
			// moves or changes its projection.
			this.view = camera.worldToCameraMatrix;
			this.projection = camera.projectionMatrix;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRARIMEX.CameraMatrix"/> struct,
		/// using the given <see cref="Camera"/> and <see cref="Matrix4x4"/> view.
		/// </summary>
		/// <param name="camera">Camera.</param>
		/// <param name="view">View.</param>
		public CameraMatrix(Camera camera, Matrix4x4 view) {
			this.view = view;
			this.projection = camera.projectionMatrix;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRARIMEX.CameraMatrix"/> struct,
		/// from the given <see cref="Matrix4x4"/> view and projection.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="projection">Projection.</param>
		public CameraMatrix(Matrix4x4 view, Matrix4x4 projection) {
			this.view = view;
			this.projection = projection;
		}
		
		/// <summary> Initializes the structure data with the given <see cref="camera"/> instance. </summary>
		/// <param name="camera"> World camera reference instance. </param>
		public void Initialize(Camera camera) {
			this.view = camera.worldToCameraMatrix;
			this.projection = camera.projectionMatrix;
		}

		/// <summary> Initializes the structure data with the given <see cref="camera"/> instance and <see cref="viewMatrix"/>. </summary>
		/// <param name="camera"> World camera reference instance. </param>
		/// <param name="viewMatrix"> Custom view matrix. </param>
		public void Initialize(Camera camera, Matrix4x4 viewMatrix) {
			this.view = viewMatrix;
			this.projection = camera.projectionMatrix;
		}

		/// <summary>
		/// Casts a camera from a world coordinates system to the camera's coordinate system by view matrix and projection matrix multiplications.
		/// </summary>
		/// <param name="x">Ratio value between the left and right side of the screen.</param>
		/// <param name="y">Ratio value between the bottom and the top side of the screen.</param>
		public void Project(UnityEngine.Vector3 point, out float x, out float y) {
			// There is no perspective guard here. The view-space point goes straight through
			// MultiplyPoint, which performs the w divide.
			point = view.MultiplyPoint(point);
			point = projection.MultiplyPoint(point);
			// Clip space [-1, 1] maps to [0, 1]. For example, x = -1 gives 0, x = 0 gives 0.5 and
			// x = 1 gives 1. Points outside the view fall outside [0, 1].
			x = (1f + point.x) * 0.5f;
			y = 1 - ((1f - point.y) * 0.5f);
		}
		
		/// <summary>
		/// Casts a camera from a world coordinates system to the camera's coordinate system by view matrix and projection matrix multiplications.
		/// </summary>
		/// <param name="x">Ratio value between the left and right side of the screen.</param>
		/// <param name="y">Ratio value between the bottom and the top side of the screen.</param>
		public void Project(UnityEngine.Vector3 point, out float x, out float y, out float z) {
			point = view.MultiplyPoint(point);
			// Unity view space looks down negative z, so negating gives a positive distance in
			// front of the camera. A point 5 units ahead gives z = 5.
			z = -point.z;
			point = projection.MultiplyPoint(point);
			x = (1f + point.x) * 0.5f;
			y = 1 - ((1f - point.y) * 0.5f);
		}

		/// <summary> Casts the given <see cref="point"/> from world to projection (position multiplication between BRARIMEX.CameraMatrix.view and BRARIMEX.CameraMatrix.projection). </summary>
		/// <param name="point"> The world coordinate space to cast. </param>
		/// <returns> The casted point. </returns>
		public UnityEngine.Vector3 Project(UnityEngine.Vector3 point) {
			float x, y, z;
			Project(point, out x, out y, out z);
			return new UnityEngine.Vector3(x, y, z);
		}

		/// <summary>
		/// Casts a point from a world coordinate system to a camera's coordinate system.
		/// </summary>
		/// <param name="point">The original world's position.</param>
		public UnityEngine.Vector2 Project2(UnityEngine.Vector3 point) {
			float x, y;
			Project(point, out x, out y);
			return new UnityEngine.Vector2(x, y);
		}
		
		/// <summary>
		/// Casts from camera's coordinate system to the given world's coordinate system.
		/// </summary>
		/// <param name="point">The original camera's position.</param>
		public UnityEngine.Vector3 Unproject(UnityEngine.Vector3 point, CoordinateType coordinate) {
			return Unproject(point.x, point.y, point.z, coordinate);
		}

		/// <summary>
		/// Casts from camera's coordinate system to the given world's coordinate system.
		/// </summary>
		/// <param name="point">The original camera's position.</param>
		/// <param name="z">The depth (distance of z axis) to project.</param>
		public UnityEngine.Vector3 Unproject(UnityEngine.Vector2 point, float z, CoordinateType coordinate) {
			return Unproject(point.x, point.y, z, coordinate);
		}
		
		/// <summary>
		/// Casts from a camera's coordinate system to a world's coordinate system by 
		/// multiplication of the inverse matrix of BRARIMEX.CameraMatrix.projection by the 
		/// inverse matrix of BRARIMEX.CameraMatrix.view.
		/// </summary>
		/// <param name="x">Axis value of camera projection.</param>
		/// <param name="y">Axis value of vcamera projection.</param>
		/// <param name="z">Axis value of distance of the camera projection</param>
		/// <param name="coordinate">The type of coordinate the point is y will use in the projection calculation.</param> 
		public UnityEngine.Vector3 Unproject(float x, float y, float z, CoordinateType coordinate) {
			// z = 1 and w = 1 give a homogeneous far-direction vector that the inverse projection
			// turns into a view-space ray.
			var v = new Vector4(0, 0, 1, 1);
			switch (coordinate) {
				// Relative input is a [0, 1] ratio, as Project gives it. For example, (0, 0) becomes
				// (-1, -1) and (0.5, 0.5) becomes (0, 0).
				case CoordinateType.Relative: v.x = (2 * x) - 1; v.y = (2 * y) - 1; break;
				// Absolute input is in pixels. With a width of 800, x = 400 gives 0. Height is
				// handled the same way, with y flipped.
				case CoordinateType.Absolute: v.x = (2 * x / Screen.width) - 1; v.y = (-2 * y / Screen.height) + 1; break;
				// Any other coordinate type returns the input unchanged, with no transform
				// applied.
				default: return new Vector3(x, y, z);
			}

			var viewi = Matrix4x4.Inverse(view);
			var pri = Matrix4x4.Inverse(projection);
			
			// erase the transform
			var t = viewi.GetColumn(3);
			// The camera position is kept in t and cleared from the matrix, so the ray is only
			// rotated and the depth scale below does not move the origin.
			viewi.SetColumn(3, Vector4.zero);
			
			// No division by w follows. The direction is scaled linearly by z and then offset by
			// the camera position.
			v = pri * v;
			v = viewi * v;
			v *= z;
			v += t;
			
			return v;
		}

		/// <summary>
		/// Gets the screen-ratio bounds of the given world points projected by the camera.
		/// </summary>
		/// <param name="points">Positions to cast in the world's coordinates system.</param>
		public void GetProjection(UnityEngine.Vector3[]  points, out float xMin, out float xMax, out float yMin, out float yMax) {
			float x, y;
			// points must hold at least one element. An empty array throws when points[0] is read.
			int count = points.Length;
			Project(points[0], out x, out y);
			xMin = xMax = x;
			yMin = yMax = y;
			for (int i = 1; i < count; i++) {
				Project(points[i], out x, out y);
				if (x < xMin) { xMin = x; }
				if (x > xMax) { xMax = x; }
				if (y < yMin) { yMin = y; }
				if (y > yMax) { yMax = y; }
			}
		}

		public void GetProjection(UnityEngine.Vector3[] points, out float xMin, out float xMax, out float yMin, out float yMax, out float distance) {
			float x, y, z;
			int count = points.Length;
			// This weight turns the running sum into the mean view depth. For example, depths 2
			// and 4 give 3. An empty array makes this infinite and then throws on points[0].
			float weight = 1f / count;
			Project(points[0], out x, out y, out z);
			xMin = xMax = x;
			yMin = yMax = y;
			distance = z * weight;
			for (int i = 1; i < count; i++) {
				Project(points[i], out x, out y, out z);
				if (x < xMin) { xMin = x; }
				if (x > xMax) { xMax = x; }
				if (y < yMin) { yMin = y; }
				if (y > yMax) { yMax = y; }
				distance += z * weight;
			}
		}

		public Projection GetProjection(UnityEngine.Vector3[] points) {
			Projection p;
			p = default(Projection);
			this.GetProjection(points, out p.xMin, out p.xMax, out p.yMin, out p.yMax, out p.z);
			return p;
		}

		/// <summary>
		/// Gets the distance at which the projection of the given points fits the given size.
		/// </summary>
		/// <param name="byWidth">Distance based on the projection's width.</param>
		/// <param name="byHeight">Distance based on the projection's height</param>
		public void GetDistanceToProjectBySize(UnityEngine.Vector3[] points, float width, float height, out float byWidth, out float byHeight) {
			float xMin, xMax, yMin, yMax, z;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out z);
			// Span times mean depth, divided by the target size. For example, depth 10, span 0.5
			// and width 0.25 give 20. A zero size gives an infinite or NaN result, not an
			// exception.
			byWidth = z * (xMax - xMin) / width;
			byHeight = z * (yMax - yMin) / height;
		}

		/// <summary>
		/// Gets the distance at which the projection of the given points fits the given width.
		/// </summary>
		/// <param name="width">Projection's width into the camera's coordinate system.</param>
		public float GetDistanceToProjectByX(UnityEngine.Vector3[] points, float width) {
			float xMin, xMax, yMin, yMax, z;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out z);
			// This uses the same formula as the width case above, applied to the horizontal span
			// only.
			return z * (xMax - xMin) / width;
		}

		/// <summary>
		/// Gets the distance at which the projection of the given points fits the given height.
		/// </summary>
		/// <param name="height">Projection's height into the camera's coordinate system.</param>
		public float GetDistanceToProjectByY(UnityEngine.Vector3[] points, float height) {
			float xMin, xMax, yMin, yMax, z;
			GetProjection(points, out xMin, out xMax, out yMin, out yMax, out z);
			return z * (yMax - yMin) / height;
		}
	}
}
