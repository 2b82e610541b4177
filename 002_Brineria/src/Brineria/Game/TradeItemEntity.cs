/*
 * Builds a TradeItem with reputation 0. A positive trade ID is offset by 10000 for the job lookup,
 * so 5 becomes 10005; otherwise the trade is null.
 */
using Brineria.Game.Jobs;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class TradeItemEntity : BaseTradeItemEntity
    {
        public int tradeID;
        
        public TradeItemEntity()
        {
        }

        public override TradeItem GetTrade(Player player, TraderEntity trader)
        {
            JobEntity trade = tradeID > 0 ? GameData.Jobs.GetByID(tradeID + 10000) : null;

            return new TradeItem
            {
                trade = trade,
                type = type,
                reputation = 0,
            };
        }
    }
}
