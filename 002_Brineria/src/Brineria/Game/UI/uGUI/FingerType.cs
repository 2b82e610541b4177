namespace Brineria.Game.UI.uGUI
{
	/// <summary>
	/// The styles of the tutorial finger.
	/// </summary>
	public enum FingerType
	{
		Arrow,
		Pointer,
		Pulse,
		PulseSmall,
		Tap
	}
}
