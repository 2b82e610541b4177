using UnityEngine;

namespace BRARIMEX.Unity.Engine
{
	/// <summary>
	/// Defines an interface for a 3D transform
	/// </summary>
	public interface ITransform
	{
		/// <summary>
		/// Position is in world space, while the three local values are relative to the parent.
		/// </summary>
		Vector3 Position { get; set; }

		Vector3 LocalPosition { get; set; }

		Vector3 LocalEuler { get; set; }

		Vector3 LocalScale { get; set; }
	}
}
