/*
 * Mediator for the island trader window. On open it rebuilds the model from presenceData, which
 * must be set beforehand, and renders it together with reputation. Buy and sell clicks both go to
 * CompleteTrade, while speedup and skip have their own model calls. Skip, sold and trade-ready
 * game events update the model's current trade, and the model's onItemChanged re-renders the view
 * without refreshing reputation.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader
{ 
  using Brineria.Game.Trades;
  using Brineria.MVCS;
  using Brineria.Game.UI.uGUI.Controllers;
  using Brineria.UI;
  using BRARIMEX.Serialization;

  public class IslandTraderUI : UIMediator<IslandTraderUIView>
  {
    public PlayerTraderPresence presenceData;

    protected IslandTraderViewModel model = new IslandTraderViewModel();

    protected override void OnInitialize()
    {
      base.OnInitialize();
      view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
      view.onBuyClick = (data)=>
      {
        model.CompleteTrade(data);
      };

      view.onSellClick = (data)=>
      {
        model.CompleteTrade(data);
      };

      view.onSpeedupClick = (data)=>
      {
        model.SpeedupItem(data);
      };

      view.onSkipClick = (data)=>
      {
        model.SkipItem(data);
      };

      model.onItemChanged =(index, data)=>
      {
        UpdateView(false);
      };

      // The trade's OnTrader flag is passed as isTrade, so a skipped trade updates the model only
      // when it is on the trader.
      Context.Game.Tie<PlayerTrade>(PlayerTrade.SKIP, (t)=>
      {
        TradeChangedHandler(t.OnTrader, t);
      });

      Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, TraderSoldHandler);

      Context.Game.Tie<PlayerHomeTraderTradeReadyEvent>
      ((t)=>
      {
        // Home trader ready events always update the model, since isTrade is passed as true.
        TradeChangedHandler(true, t.trade.PlayerTrade);
      });
    }

    protected override void OnOpened()
    {
      base.OnOpened();

      model.Init(presenceData);
      UpdateView(true);
    }

    void TraderSoldHandler(PlayerTrade trade)
    {
      if(trade.OnTrader)
      {
        // The collect animation starts before the model update, and only for trades on the trader.
        view.ShowCollectResourceAnimation(trade);
        TradeChangedHandler(true, trade);
      }
    }

    void TradeChangedHandler(bool isTrade, PlayerTrade trade)
    {
      if(isTrade)
      {
        model.UpdateCurrentTrade(trade);
      }
    }

    void CloseHandler()
    {
      // The window closes first; the quest advances only if the presence, its trader and the
      // trader's entity are all non-null.
      this.Close();
      var presence = model.presence;
      if(presence == null) return;
      var trader = presence.Trader;
      if(trader == null) return;
      var traderEntity = trader.Entity;
      if(traderEntity == null) return;
      QuestService.Advance(UIAdvanceData.OpenTraderBoardWindow(traderEntity.ProfEntity));
    }

    protected void UpdateView(bool updateReputation = true)
    {
      // Item changes pass false here, and opening the window passes true.
      view.SetData(model.presence, updateReputation);
    }
  }
}
