using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX;

namespace Brineria.Game
{
	/// <summary>
	/// A trader slot dealing in one item: count of it (within the range) against priceItem per
	/// unit. On Buy the player pays priceItem and gets the item; on Sell the other way round.
	/// bonus is the reputation it earns.
	/// </summary>
	public abstract class BaseItemTradeItemEntity : BaseTradeItemEntity
	{
		public int bonus;
		public RangeInt32 count;
		public GameEntityCount priceItem;

		public abstract ItemEntity GetItem(Player player, TraderEntity traderEntity);

		public override TradeItem GetTrade(Player player, TraderEntity trader)
		{
			ItemEntity item = GetItem(player, trader);
			if (item == null)
				return new TradeItem { type = type };

			int units = BRARIMEXMath.Max(1, count.Lerp(UnityEngine.Random.value));
			var goods = new GameEntityCount(item, units);
			var payment = new GameEntityCount(priceItem.entity, BRARIMEXMath.Max(1, priceItem.count) * units);
			bool buy = type == ItemTradeType.Buy;

			var job = new JobEntity
			{
				ID = 0,
				price = new List<GameEntityCount> { buy ? payment : goods },
				reward = new List<ProbableRewardItem> { ProbableRewardItem.Player(buy ? goods : payment, true) },
			};

			return new TradeItem
			{
				trade = job,
				type = type,
				reputation = bonus,
				tradeTime = buy ? 0 : CollectionItemTools.Mono.GetFullProduceTime(item) * units,
			};
		}
	}
}
