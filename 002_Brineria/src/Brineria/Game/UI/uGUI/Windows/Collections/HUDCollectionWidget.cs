/*
 * A HUD popup that slides in to show one collection's items, sorted by how many of each the player
 * owns, and hides itself after five seconds. Show stores the collection, rebuilds the list, moves
 * the widget to y 0 and starts a timer whose completion calls Hide. Hide cancels the timer,
 * returns the widget to the position it had at initialisation and releases the item views. A
 * non-null showPromice marks the widget as shown, and only then does a click emit
 * ShowCollectionEvent. GetResourceDestPoint lets fly effects target the view of a given item.
 */
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.Collections.Elements;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
  public class HUDCollectionWidget : View, IComparer<GameEntityCount>
  {
    public readonly HUDCollectionWidget.Links @_ = new HUDCollectionWidget.Links();
    protected ItemCollectionEntity collection;
    /// <summary>
    /// Anchored position captured in OnInitialize, which Hide restores.
    /// </summary>
    protected Vector2 hidePos;
    /// <summary>
    /// Pending five-second hide timer; null while the widget is hidden.
    /// </summary>
    protected Promises.IPromise showPromice;

    protected override void OnInitialize()
    {
      base.OnInitialize();
      UILinks.InitLinks(@_, this.gameObject);
      EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, (System.Action<uGUIEventListener>) (source => this.WidgetClickHandler()));
      this.hidePos = this.RectTransform.anchoredPosition;
    }

    public void Show(ItemCollectionEntity collectionToShow)
    {
      collection = collectionToShow;
      this.UpdateData();
      this.AppearWidget();
    }

    public void Hide()
    {
      this.ClearPromise();
      this.RectTransform.anchoredPosition = hidePos;
      foreach (CollectionItems itemView in (IEnumerable<CollectionItems>) @_.ItemsDataGroup.itemViews)
        itemView.ReleaseResources();
    }

    private void AppearWidget()
    {
      // Only y changes, and x is kept.
      this.RectTransform.anchoredPosition = new Vector2(this.RectTransform.anchoredPosition.x, 0.0f);
      // Clearing first makes a repeated Show restart the timer instead of leaving an earlier timer
      // to hide the widget sooner.
      this.ClearPromise();
      showPromice = Promises.PromiseHelpers.Delay(5f);
      showPromice.Done(new System.Action(this.Hide));
    }

    private void ClearPromise()
    {
      // The promise is cast to Deferred to clear it, then the field is nulled so that clicks stop
      // emitting events.
      if (showPromice != null)
        ((Promises.Deferred) this.showPromice).Clear();
      showPromice = null;
    }

    private void UpdateData()
    {
      @_.TitileText.SetText(collection.Localize());
      // A pooled array is borrowed, filled, sorted and handed to the data group, then returned to
      // the pool before the method ends.
      DynamicArray<GameEntityCount> items = DynamicArray<GameEntityCount>.Lazy.Get();
      for (int index = 0; index < collection.Items.Count; ++index)
        items.Add((GameEntityCount) collection.Items[index]);
      items.Sort((IComparer<GameEntityCount>) this);
      @_.ItemsDataGroup.SetData(items);
      DynamicArray<GameEntityCount>.Lazy.Return(items);
    }

    private void WidgetClickHandler()
    {
      if (showPromice == null)
        return;
      ((IEventDispatcher) Context.Game).Emit<ShowCollectionEvent>(new ShowCollectionEvent()
      {
        collectionId = collection.ID
      });
    }

    /// <summary>
    /// Skips null views and returns a destination at the first view showing the given entity, or
    /// null when no view matches.
    /// </summary>
    public IFlyResourceDestenation GetResourceDestPoint(GameEntity item)
    {
      IEnumerator<CollectionItems> enumerator = ((IEnumerable<CollectionItems>) @_.ItemsDataGroup.itemViews).GetEnumerator();
      while (((IEnumerator) enumerator).MoveNext())
      {
        CollectionItems collectionItem = enumerator.Current;
        if (!(collectionItem == null) && collectionItem.Data.entity == item)
          return new FlyDestenationPoint(collectionItem.RectTransform);
      }
      return null;
    }

    /// <summary>
    /// Orders by owned count, highest first. With owned counts of 7 and 3, Compare(3-item, 7-item)
    /// = 7 - 3 = 4, so the 7-item sorts earlier.
    /// </summary>
    public int Compare(GameEntityCount x, GameEntityCount y) => y.entity.HaveCount() - x.entity.HaveCount();

    public class Links : UILinksStore
    {
      public IUIText TitileText => this.RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc);

      public CollectionItemsDataGroup ItemsDataGroup => this.RequireComponentByObject<CollectionItemsDataGroup>("items-data-group", null);
    }
  }
}
