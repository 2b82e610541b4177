using Brineria.Game.Components;
using UnityEngine;

namespace Scripts
{
	/// <summary>
	/// Something the camera can follow: its transform (null once destroyed), the bounds the camera
	/// keeps in view, and a flag it is told while followed.
	/// </summary>
	public interface IFollowTarget
	{
		Transform Transform { get; }
		ObjectWithBounds ObjectWithBounds { get; }
		void SetFollowing(bool value);
	}
}
