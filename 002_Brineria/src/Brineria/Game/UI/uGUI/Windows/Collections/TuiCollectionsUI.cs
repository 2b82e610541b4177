/*
 * Mediates a collections window: it fills the view from a CollectionViewModel for its
 * collectionType, forwards exchange clicks to the model and reacts when the model reports an
 * exchange. During the primary tutorial the window refuses to close by button, back touch or click
 * outside, and after an exchange it closes itself instead of refreshing. Opening limits the player
 * HUD to player values, and closing restores all HUD elements and resets assistCollection and
 * selectedCollectionId. For automation it clicks the exchange button of the first unlocked and
 * ready collection, or the close button when that collection has no view.
 */
using Brineria.Automation;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using System;
using System.Linq;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
  public class TuiCollectionsUI : UIMediator<CollectionUIView>, IBackTouchReceiver
  {
    public GameEntity assistCollection;
    public CollectionType collectionType = CollectionType.Tui;
    protected CollectionViewModel model = new CollectionViewModel();
    /// <summary>
    /// A value of -1 means no collection is selected; SelectCollection sets it and OnClosed resets
    /// it.
    /// </summary>
    protected int selectedCollectionId = -1;

    protected override void OnInitialize()
    {
      base.OnInitialize();
      view.onCollectionExchangeClick += new System.Action<CollectionItemData>(this.CollectionExchangeClickHandler);
      view.onClose += new System.Action(this.CloseHandler);
      model.Initialize();
      model.onCollectionExchanged += new System.Action<ItemCollectionEntity>(this.CollectionExchangedHandler);
    }

    protected override void OnClosed()
    {
      base.OnClosed();
      assistCollection = GameEntity.Void;
      selectedCollectionId = -1;
      WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
    }

    protected override void OnOpened()
    {
      base.OnOpened();
      UpdateData();
      WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
    }

    public void CloseHandler()
    {
      // Closing is blocked during the primary tutorial; otherwise the window closes and UI focus
      // is blurred.
      if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
        return;
      this.Close(true);
      FocusService.Mono.UI.Blur(null);
    }

    public void SelectCollection(int collectionId)
    {
      selectedCollectionId = collectionId;
    }

    private void CollectionExchangeClickHandler(CollectionItemData collectionData)
    {
      model.ExchangeCollection(collectionData.collection);
    }

    protected override void OnClickOut(uGUIEventListener source)
    {
      if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
        return;
      this.CloseHandler();
    }

    private void CollectionExchangedHandler(ItemCollectionEntity collection)
    {
      // An exchange of the assisted collection clears assistCollection, and the exchange animation
      // plays before the view is refreshed or the window is closed.
      if (!assistCollection.IsEmpty && collection == assistCollection.AsCollection())
        assistCollection = GameEntity.Void;
      view.ShowExchangeAnimation(collection);
      if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
      {
        // Calling Close directly bypasses CloseHandler, whose tutorial check would block closing
        // here.
        this.Close();
      }
      else
      {
        UpdateData();
      }
    }

    protected void UpdateData()
    {
      // CollectionType.None means the window was given no type, so it logs an error and tries to
      // close, which the tutorial check can still block.
      if (this.collectionType == CollectionType.None)
      {
        Debug.LogError("Collections window not initialized by collection type");
        this.CloseHandler();
      }
      else
      {
        model.UpdateData(this.collectionType);
        view.SetupCollections(model.collections);
      }
    }

    /// <summary>
    /// Automation is offered only while the window is visible.
    /// </summary>
    public override bool IsAutomationAvailable() => Visible;

    protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
    {
      // If no collection is both unlocked and ready, the default value goes to GetViewBy, and
      // whenever GetViewBy finds no view the close button is clicked instead.
      CollectionItemData collection = this.model.collections.FirstOrDefault<CollectionItemData>((Func<CollectionItemData, bool>) (x => x.isUnlocked && x.isReady));
      if (this.view.@_.ItemsDataGroup.GetViewBy(collection) == null)
      {
        GameObject closeButton = this.view.@_.CloseButton.GameObject;
        ConcreteButtonClick closeClick = this.windowUnit.concreteButtonClick.UseButton(closeButton);
        closeClick.Execute(actor);
        // Each branch executes its click for the actor and then returns that click.
        return closeClick;
      }
      GameObject exchangeButton = this.view.@_.ItemsDataGroup.GetViewBy(collection).@_.ChangeEnabledButton.GameObject;
      ConcreteButtonClick exchangeClick = this.windowUnit.concreteButtonClick.UseButton(exchangeButton);
      exchangeClick.Execute(actor);
      return exchangeClick;
    }

    public void OnBackTouched() => this.CloseHandler();
  }
}
