/*
 * Extension helpers that read a PlayerTrade for the trading-task UI: whether the active player can
 * pay for it, who receives reputation, which rewards to show, and what message card to build.
 */
namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    using Brineria.Game.Trades;
    using Brineria.Game.UI.uGUI.Windows.WorldMap;
    using Brineria.MVCS;
    using BRARIMEX.Collections;

    public static class PlayerTradeExtensions
    {
        public static bool IsRequirementsMet(this PlayerTrade trade)
        {
            // CanWithdraw returns a signed result, and any value of zero or more counts as met.
            return trade.CanWithdraw(GameService.ActivePlayer) >= 0;
        }

        public static GameEntity ReputationReceiver(this PlayerTrade trade)
        {
            // Returns the actor of the first reward that doesn't go to the player. If every reward
            // goes to the player, or there are no rewards, it returns GameEntity.Void.
            foreach (var reward in trade.Reward)
            {
                if (!reward.IsPlayerActor)
                {
                    return reward.actor;
                }
            }
            return GameEntity.Void;
        }

        public static void GetVisibleRewards(this PlayerTrade trade, DynamicArray<GameEntityTransfer> buffer)
        {
            foreach (var reward in trade.Reward)
            {
                if (reward.IsPlayerActor)
                {
                    buffer.Add(reward);
                }
                else if (reward.item.entity == GameEntity.XP) // Hide XP Reward
                {
                    buffer.Add(GameEntityTransfer.Player(GameEntity.Reputation, reward.item.count));
                }
            }
        }

        public static MessageInfo MessageInfo(this PlayerTrade playerTrade)
        {
            var result = new MessageInfo();

            var icon = playerTrade.entity.iconPath;
            if (!icon.IsEmpty)
            {
                result.heroIcon = icon;
            }

            var assist = playerTrade.Assist;
            if (assist != null)
            {
                ItemEntity ware;
                if (assist.Entity.AsItem(out ware))
                {
                    // The trade's own icon wins, and the ware's profession icon is used only when
                    // the trade icon is empty. The message falls back from the trade's
                    // descriptions to the ware's text, then to an empty string.
                    result.heroIcon = !icon.IsEmpty ? icon : ware.GetProfCircleIcon();
                    result.profId = ware.ID;
                    result.message = playerTrade.entity.descriptions
                        ?? ware.GetVillagersTradeDescription() ?? string.Empty;
                }
            }

            return result;
        }
    }
}
