/*
 * Builds world-to-view matrices by posing one shared, lazily created helper Transform at an eye
 * point facing a direction. It reads that helper's worldToLocalMatrix and flips z with
 * viewIdentity. Each call overwrites the helper's position, rotation and scale.
 */
using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class MatrixTools
	{
		public const float DEFAULT_DISTANCE = 100;

		private static Transform _auxiliaryTransform;
		public static Transform AuxiliaryTransform
		{
			get
			{
				// Unity's bool test also fails for a destroyed object, so a lost helper is
				// recreated.
				if(_auxiliaryTransform)
					return _auxiliaryTransform;
				return _auxiliaryTransform = new GameObject("#[Aux-Transform]").transform;
			}
		}

		private static readonly Matrix4x4 viewIdentity = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1));

		public static Matrix4x4 ViewMatrixLookAt(this Camera camera, Vector3 point, Vector3 direction, float distance = DEFAULT_DISTANCE)
		{
			return ViewMatrixLookAt(camera.transform, point, direction, distance);
		}
		public static Matrix4x4 ViewMatrixLookAt(this Transform transform, Vector3 point, Vector3 direction, float distance = DEFAULT_DISTANCE)
		{
			// A null transform yields only the z-flip matrix.
			if(transform == null)
				return viewIdentity;

			Transform aux = AuxiliaryTransform;
			aux.localScale = transform.lossyScale;
			// The eye sits distance units behind point: point at origin, direction (0,0,1) and
			// distance 100 put it at (0,0,-100).
			aux.position = point - direction * distance;
			aux.forward = direction;
			return viewIdentity * aux.worldToLocalMatrix;
		}

		public static Matrix4x4 ViewMatrixByDirection(this Transform transform, Vector3 position, Vector3 direction)
		{
			if(transform == null)
				return viewIdentity;

			Transform aux = AuxiliaryTransform;
			aux.localScale = transform.lossyScale;
			aux.position = position;
			aux.forward = direction;
			return viewIdentity * aux.worldToLocalMatrix;
		}
	}
}
