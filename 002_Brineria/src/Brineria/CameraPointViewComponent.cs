/*
 * Base MonoBehaviour for scene components that act as camera view targets through
 * ICameraPointView; subclasses supply every query and Recalculate, and may extend the empty Awake
 * and OnDestroy hooks.
 */
namespace Brineria 
{
	using BRARIMEX;
	using UnityEngine;

	public abstract class CameraPointViewComponent : MonoBehaviour, ICameraPointView
	{
		public abstract bool Enabled { get; set; }
		public abstract bool GetPoint(out Vector3 value);
		public abstract bool GetPivot(out Vector3 value);
		public abstract bool GetDirection(out Vector3 value);
		public abstract bool GetDistance(out float value);
		public abstract bool GetMaxTime(CameraPointViewConstraintType type, out float value);
		public abstract bool GetMaxVelocity(CameraPointViewConstraintType type, out float value);
		public abstract void Recalculate(CameraControl view);

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Calls to this method are removed by the compiler unless UNITY_EDITOR is defined, and its
		/// body is empty.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		static void SubmitToRegistry(CameraPointViewComponent instnace, bool submit)
		{
		}
	}
}
