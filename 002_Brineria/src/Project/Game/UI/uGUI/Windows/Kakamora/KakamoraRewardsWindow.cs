/*
 * Mediator for the Kakamora rewards window, which shows a collected reward and lets the player
 * spend tokens to open another. The reward and canGetMore fields are set before the window opens,
 * and UpdateView reads them on every open. A COLLECT_YET_ANOTHER event starts a token exchange
 * deal. On success, the agent's first reward replaces the current one, the token count updates,
 * and after the spend animation the view is released and redrawn. The hide-all-HUDs ticket stays
 * active between open and close.
 */
using UnityEngine;
using DG.Tweening;

using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.UI;

using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.Controllers;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
  public class KakamoraRewardsWindow : UIMediator<KakamoraRewardsWindowView>, IBackTouchReceiver
  {
    public GameEntityTransfer reward;
    public bool canGetMore;
    protected KakamoraViewModel model;
    protected Brineria.Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleAllHUDs.GetLazy();

    protected override void OnInitialize()
    {
      base.OnInitialize();
      model = Context.Game.Get<KakamoraViewModel>();

      view.Dispatcher.Tie(Brineria.Game.UIEvents.CLOSE, CloseHandler);
      view.Dispatcher.Tie(KakamoraViewEvent.COLLECT_YET_ANOTHER, CollectAnotherRewardHandler);
    }

    void UpdateView()
    {
      // The rare flag and the remaining collection count are looked up from the model for the
      // current reward's entity at every redraw.
      view.SetStartState(reward, model.IsRareItem(reward.item.entity), model.GetCollectionItemsLasts());
      view.SetCanOpenMore(canGetMore, model.GetOpenCoconatPrice());
      view.UpdateTockens(model.AvailableTokens);
    }

    void CollectAnotherRewardHandler()
    {
      // Only a Success callback is registered on the exchange, so this mediator reacts only to a
      // successful deal.
      new Exchange<ICommerceAgent>()
        .ContextAsDeal( model.Behavior.GetTokenExchangeDeal() )
        .Success(CheckOpenCoconatSuccess)
        .ResolveNew();
    }

    void CheckOpenCoconatSuccess(ICommerceAgent commerceAgent)
    {
    	// Rewards are read from the agent before CollectTokenExchangeReward runs. The pooled array
    	// is returned on both branches.
    	var rewards = DynamicArray<GameEntityTransfer>.Lazy.Get();
      commerceAgent.GetReward(rewards);
      var exchangeStatus = model.Behavior.CollectTokenExchangeReward(commerceAgent);

      if(exchangeStatus < 0)
      {
        Debug.LogError("Can't open coconat!");
      }
      else
      {
        // Another opening is offered only while the main reward is not ready to collect. For
        // example, IsReadyToCollectMainReward true gives canGetMore false.
        RestartKakamoraRewardFlow(rewards[0], !model.IsReadyToCollectMainReward);
      }
      DynamicArray<GameEntityTransfer>.Lazy.Return(ref rewards);
    }

    void RestartKakamoraRewardFlow(GameEntityTransfer newReward, bool canStartAnother)
    {
  		reward = newReward;
  		canGetMore = canStartAnother;
      // Tokens are updated at once, before the animation, while the rest of the view waits for the
      // animation to finish.
      view.UpdateTockens(model.AvailableTokens);
      view.ShowSpendTokenAnimation(model.GetOpenCoconatPrice()).Done(
          () => {
          view.ReleaseResources();
          UpdateView();
        });
    }

    protected override void OnOpened()
    {
      base.OnOpened();
      notVisibleHud.IsActive = true;
      UpdateView();
    }

    protected override void OnClosed()
    {
      base.OnClosed();
      notVisibleHud.IsActive = false;
    }

    void CloseHandler()
    { 
      this.Close(true);
    }

    public void OnBackTouched()
    {
      CloseHandler();
    }
  }
}
