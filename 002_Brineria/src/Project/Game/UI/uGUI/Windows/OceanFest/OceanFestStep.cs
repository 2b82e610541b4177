using Brineria.Game;

namespace Project.Game.UI.uGUI.Windows.OceanFest
{
	/// <summary>
	/// One step of the ocean festival as shown: its main reward and whether it is done or current.
	/// </summary>
	public class OceanFestStep
	{
		public GameEntityCount entity;
		public bool isComplete;
		public bool isCurrent;
	}
}
