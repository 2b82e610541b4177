using BRARIMEX.Collections;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// The village orders of every kind for one player level.
	/// </summary>
	public class VillageTradeLevelConfig
	{
		public int level;
		public DynamicArray<VillageTradeOrderConfig> orders;

		/// <summary>
		/// The order of this kind; an empty order (count 0) when the level has none.
		/// </summary>
		public VillageTradeOrderConfig GetOrder(PlayerTradeType type)
		{
			if (orders != null)
			{
				for (int i = 0; i < orders.size; i++)
				{
					if (orders.array[i].type == type)
						return orders.array[i];
				}
			}
			return new VillageTradeOrderConfig { level = level, type = type };
		}
	}
}
