namespace UnityEngine.UI
{
	/// <summary>
	/// Exposes properties without inhertiance.
	/// </summary>
	public interface ICanvasScaler
	{
		/// <summary>
		/// Lower-case name mirrors the Unity member so a CanvasScaler-derived class can satisfy it.
		/// </summary>
		float scaleFactor { get; set; }
	}
}
