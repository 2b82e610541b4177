using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// A stored placement; each part is null when the config does not give it.
	/// </summary>
	public class TransformEntity
	{
		public Vector3? position;
		public Vector3? eulerRotation;
		public Vector3? scale;
	}
}
