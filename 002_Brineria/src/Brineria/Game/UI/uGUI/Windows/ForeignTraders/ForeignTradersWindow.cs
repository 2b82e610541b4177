/*
 * Mediator for the foreign traders window. InitWindow feeds a presence into the model, each
 * repaint pushes the model to the view, and opening reports the trader as activated. Closing
 * happens through focus: the view's close request and a sold foreign trade both blur UI focus,
 * losing focus closes the window, and the quest service is advanced with the trader's profession.
 */
namespace Brineria.Game.UI.uGUI.Windows.ForeignTraders
{ 
  using Controllers;
  using Brineria.MVCS;
  using Brineria.Game.Trades;
  using Brineria.UI;
  using BRARIMEX.Serialization;

  public class ForeignTradersWindow : UIMediator<ForeignTradersView>
  {
    protected ForeignTradersViewModel model = new ForeignTradersViewModel();

    protected override void OnInitialize()
    {
      base.OnInitialize();

      view.onClose += ViewCloseHandler;
      view.onTradeClick += () => model.ConfirmTrade();

      // Every SOLD trade event arrives here; only foreign-trader trades start the reward animation
      // and close the window.
      Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, ItemSoldHandler);
    }

    void ItemSoldHandler(PlayerTrade trade)
    {
      if(trade.IsForeignTrader())
      {
        view.ShowRewardAnimation();
        ViewCloseHandler();
      }
    }

    protected override void OnRepaint()
    {
      base.OnRepaint();
      view.SetData(model);
    }

    protected override void OnOpened()
    {
      base.OnOpened();
      TradersManager.TraderWasActivated(model.Presence);
    }

    protected override void OnGotFocus(FocusScope scope)
    {
      base.OnGotFocus(scope);
      // Gaining focus opens the window and losing focus closes it, so open and close follow the
      // focus service.
      this.Open();
    }

    protected override void OnLostFocus(FocusScope scope)
    {
      base.OnLostFocus(scope);
      this.Close();
    }

		public void InitWindow(PlayerTraderPresence presence) 
    {
      model.Init(presence);
		}

    private void ViewCloseHandler()
    {
      FocusService.Mono.UI.Blur(false);
      QuestService.Advance(UIAdvanceData.OpenVisitTraderWindow(model.Prof));
    }
  }
}
