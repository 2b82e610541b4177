/*
 * Wraps a PlayerTraderPresence for the foreign trader window. It exposes the first trade's price,
 * a copy of that trade's reward items, the cooldown contract and the trader's profession item.
 * Init must run first, because every getter goes through the stored presence.
 */
namespace Brineria.Game.UI.uGUI.Windows.ForeignTraders
{ 
  using System.Collections.Generic;
  using Brineria.Game.UI.uGUI.Windows.WorldMap;
  using Brineria.Game.Commands;
  using Brineria.Game.Trades;
  using Brineria.Game.UI.uGUI.Windows.IslandTrader;
  using BRARIMEX.Collections;

  public class ForeignTradersViewModel
  {
    public System.Action onTradeSuccess;

    protected PlayerTraderPresence presence;

    protected DynamicArray<GameEntityCount> reward = new DynamicArray<GameEntityCount>();

    public void Init(PlayerTraderPresence presence)
    {
      this.presence = presence;
      // Clearing first keeps a repeated Init from mixing in rewards from a previous presence; with
      // no trade or no reward the list stays empty.
      reward.Clear();

      if(Trade == null) return;
      var tradeReward = Trade.Reward;
      if(tradeReward == null) return;
      
      foreach(var item in tradeReward)
      {
        // Only the inner item of each reward entry is copied into the list that Reward returns.
        reward.Add(item.item);
      }
    }

    public void ConfirmTrade()
    {
      var exchange = new Exchange<ICommerceAgent>();
      // On success the trade passed as context is handed to ExchangeTrade, with a flag that is
      // true whenever the exchange's DeltaHC is not zero.
      exchange.Deal(Trade).Context(Trade).Success((context)=>
      {
        GameService.ActivePlayerService.ExchangeTrade(context as PlayerTrade, exchange.DeltaHC != 0);
      }).ResolveNew();
    }

    /// <summary>
    /// Always the first entry of the presence's trades; Price and Init both rely on it.
    /// </summary>
    protected PlayerTrade Trade { get { return Presence.Trades[0].PlayerTrade; } }

    public IList<GameEntityCount> Price{ get { return Trade.Price; } }

    public PlayerGameContract CooldownTimer{ get { return Presence.CooldownTimer; } }

    public ItemEntity Prof { get { return Presence.GetProf(); } }

    public IList<GameEntityCount> Reward{ get { return reward; } }


    public PlayerTraderPresence Presence { get { return presence; } }
  }
}
