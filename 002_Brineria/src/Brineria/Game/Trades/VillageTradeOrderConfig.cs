using BRARIMEX;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// How many village orders of one kind a level gets and how long they run (seconds).
	/// </summary>
	public struct VillageTradeOrderConfig
	{
		public int level;
		public int count;
		public RangeInt32 time;
		public PlayerTradeType type;
	}
}
