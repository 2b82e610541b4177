using UnityEngine;

namespace UnityEngine.UI
{
	/// <summary>
	/// Exposes properties without inhertiance.
	/// </summary>
	public interface ICanvas
	{
		/// <summary>
		/// Members keep Unity's lower-case names so a Canvas-derived class can satisfy them without
		/// renaming.
		/// </summary>
		float scaleFactor { get; set; }

		Camera worldCamera { get; set; }

		RenderMode renderMode { get; set; }

		Rect pixelRect { get; }
	}
}
