using BRARIMEX.Collections;
using UnityEngine;

namespace BRARIMEX.Utility
{
	/// <summary>
	/// Coloured beam standing on a live bottom-centre position, sized by a live size.
	/// </summary>
	public class ColorCylinderGfx : MonoBehaviour, IHavePool
	{
		public readonly LiveValueProxy<Vector3> position = new LiveValueProxy<Vector3>();
		public readonly LiveValueProxy<Vector3> bounds = new LiveValueProxy<Vector3>();

		public Pool Pool { get; set; }

		public Color Color { get; set; }

		protected virtual void LateUpdate()
		{
			transform.position = position.Value;
			transform.localScale = bounds.Value;
		}
	}
}
