namespace Project.Game.UI.uGUI.Windows.OceanFest
{
	using Brineria.Game;

	/// <summary>
	/// One step of the festival track: its main reward and where the player stands on it.
	/// </summary>
	public class OceanFestStep
	{
		public GameEntityCount entity;
		public bool isComplete;
		public bool isCurrent;
	}
}
