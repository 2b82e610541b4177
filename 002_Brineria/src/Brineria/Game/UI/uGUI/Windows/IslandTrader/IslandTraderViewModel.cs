/*
 * Holds the trader presence shown in the window, turns button actions into player-service calls,
 * and reports changed trades back by index.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader;

using System;
using Game.Commands;
using Game.Trades;


/// <summary>
/// Модель представления.
/// </summary>
public class IslandTraderViewModel
{
	public PlayerTraderPresence presence;

    public Action<int, PlayerTraderTrade> onItemChanged; 
    
    public void Init(PlayerTraderPresence traderPresence)
    {
        presence = traderPresence;
    }

    /// <summary>
    /// The trade runs as an Exchange deal; on success the player service exchanges it, passing true
    /// when the exchange's DeltaHC is not zero.
    /// </summary>
    public void CompleteTrade(PlayerTraderTrade data)
    {
        var exchange = new Exchange<PlayerTrade>();
        exchange.ContextAsDeal(data.PlayerTrade).Success(trade =>
        {
            GameService.ActivePlayerService.ExchangeTrade(data.PlayerTrade, !(exchange.DeltaHC == 0));
        }).ResolveNew();
    }
    
    /// <summary>
    /// Speeding up uses the trade's cooldown timer as the deal and, on success, calls SpeedupSkip
    /// for the trade.
    /// </summary>
    public void SpeedupItem(PlayerTraderTrade data)
    {
        new Exchange<PlayerGameContract>().ContextAsDeal(data.CooldownTimer).Success(contract =>
        {
            GameService.ActivePlayerService.SpeedupSkip(data.PlayerTrade);
        }).ResolveNew();
    }
    
    public void SkipItem(PlayerTraderTrade data)
    {
        var i = presence.Trades.IndexOf(data);
        GameService.ActivePlayerService.SkipTrade(data.PlayerTrade);
    }

    /// <summary>
    /// Reports only the first entry whose PlayerTrade equals the given trade and reports nothing if
    /// none does; onItemChanged must be assigned before a match is found.
    /// </summary>
    public void UpdateCurrentTrade(PlayerTrade trade)
    {
        for (int i = 0; i < presence.Trades.Count; i++)
        {
            var t = presence.Trades[i];
            if (t.PlayerTrade == trade)
            {
                onItemChanged(i, t);
                break;
            }
        }
    }
}
