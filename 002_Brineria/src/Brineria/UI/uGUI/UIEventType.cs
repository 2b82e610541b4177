namespace Brineria.UI.uGUI
{
	/// <summary>
	/// The kind of pointer event a listener last received, with the press and release halves
	/// folded together.
	/// </summary>
	public enum UIEventType
	{
		None,
		Hover,
		Press,
		Select,
		Click,
		Drag,
		DoubleClick
	}
}
