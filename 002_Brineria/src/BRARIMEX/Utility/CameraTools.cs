using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class CameraTools
	{
		private static Camera auxCamera;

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
