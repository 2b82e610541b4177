/*
 * Abstract base for trade entries; each subclass builds a TradeItem for a given player and trader.
 */
namespace Brineria.Game
{
    public abstract class BaseTradeItemEntity
    {
        public int ID
        {
            get;
            set;
        }

        public ItemTradeType type;

        protected BaseTradeItemEntity()
        {
        }

        public abstract TradeItem GetTrade(Player player, TraderEntity trader);

    }
}
