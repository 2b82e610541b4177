using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class CameraTools
	{
		private static Camera auxCamera;

		/// <summary>
		/// The screen rect that holds all eight corners of bounds as the camera sees them.
		/// </summary>
		public static Rect WorldToScreenRect(this Camera camera, Bounds bounds)
		{
			Vector3 min = bounds.min, max = bounds.max;
			Vector2 low = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 high = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				Vector2 point = camera.WorldToScreenPoint(corner);
				low = Vector2.Min(low, point);
				high = Vector2.Max(high, point);
			}
			return Rect.MinMaxRect(low.x, low.y, high.x, high.y);
		}

		/// <summary>
		/// A matrix over a hidden copy of camera: moving it (LookAt and the like) measures views
		/// without touching the real camera.
		/// </summary>
		public static UnityCameraMatrix GetAuxMatrix(this Camera camera)
		{
			return GetAuxMatrix(camera, camera.transform);
		}

		/// <summary>
		/// The hidden copy takes its position and rotation from pose instead of the camera.
		/// </summary>
		public static UnityCameraMatrix GetAuxMatrix(this Camera camera, Transform pose)
		{
			if (!auxCamera)
			{
				var gameObject = new GameObject("#aux-camera");
				gameObject.hideFlags = HideFlags.HideAndDontSave;
				auxCamera = gameObject.AddComponent<Camera>();
				auxCamera.enabled = false;
			}

			auxCamera.orthographic = camera.orthographic;
			auxCamera.orthographicSize = camera.orthographicSize;
			auxCamera.fieldOfView = camera.fieldOfView;
			auxCamera.nearClipPlane = camera.nearClipPlane;
			auxCamera.farClipPlane = camera.farClipPlane;
			auxCamera.rect = camera.rect;
			auxCamera.transform.position = pose.position;
			auxCamera.transform.rotation = pose.rotation;

			var matrix = new UnityCameraMatrix();
			matrix.Initialize(auxCamera);
			return matrix;
		}
	}
}
