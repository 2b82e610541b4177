using UnityEngine;

namespace BRARIMEX.Unity.Engine
{
	/// <summary>
	/// Defines and interface for a 2D rect transform
	/// </summary>
	public interface IRectTransform
	{
		/// <summary>
		/// Size is the only settable member; both rects are derived and read-only.
		/// </summary>
		Vector2 Size { get; set; }

		Rect LocalRect { get; }

		Rect Rect { get; }
	}
}
