using BRARIMEX;

namespace Brineria.Game
{
	/// <summary>
	/// Time (seconds), time bonus and slots of visit trades of one difficulty from a player level
	/// on.
	/// </summary>
	public class VisitTradeLevelConfig
	{
		public int difficulty;
		public int level;
		public int time;
		public int timeBonus;
		public RangeInt32 slots;
	}
}
