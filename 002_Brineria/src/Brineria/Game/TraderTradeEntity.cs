using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// One trade a trader offers in the listed cities.
	/// </summary>
	public class TraderTradeEntity : IHaveID
	{
		public int orderIndex;
		public RangeInt32 cooldownTime;
		public DynamicArray<int> cities;
		public DynamicArray<BaseTradeItemEntity> items;

		public int ID { get; set; }

		/// <summary>
		/// One of the listed items, picked at random, made into a trade for the player.
		/// </summary>
		public TradeItem GetTrade(Player player, PlayerTrader trader)
		{
			if (items == null || items.size == 0)
			{
				return new TradeItem();
			}

			BaseTradeItemEntity item = items.array[UnityEngine.Random.Range(0, items.size)];
			return item.GetTrade(player, trader.Entity);
		}
	}
}
