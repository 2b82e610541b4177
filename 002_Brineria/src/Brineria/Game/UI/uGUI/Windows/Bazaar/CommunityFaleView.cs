/*
 * Presents a shop window with category tabs, a list of buyable items, an obsidian counter and a
 * close button, and reports the user's choices outward through two delegates. Callers fill it
 * through InitTabs, UpdateItems, UpdateCategoryName and UpdateObsidianWidget. Tab selections come
 * back through onCategorySelected and buy clicks through onItemBuyClick, both wired once in
 * OnInitialize. Every item view that the data group registers has its onSelected routed to
 * onItemBuyClick. Links resolves each child element by its string key.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Bazaar.Elements;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar
{
  public class CommunityFaleView : View<CommunityFaleView.Links>, IStaticRenderer
  {
    /// <summary>
    /// Four item cards fit in view at once, and UpdateItems uses the same threshold of 4 to decide
    /// on scrolling.
    /// </summary>
    public const int NUM_VISIBLE_ITEMS = 4;
    public System.Action<int> onCategorySelected;
    public System.Action<ItemEntity> onItemBuyClick;

    public void SelectTab(int selectedTab, bool force)
    {
      @_.Categories.Select(selectedTab, force);
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();
      // Events on the item group use bubble routing, so they pass from the item views up to their
      // parents.
      @_.ItemsDataGroup.EventListener.EventRoute = EventRouting.Bubble;
      
      @_.Categories.onSelected += categoryId => this.onCategorySelected(categoryId);
      // Hooking at registration, rather than looping over the current itemViews, covers every view
      // the group registers from now on.
      @_.ItemsDataGroup.RegisterItemViewHandler += item => item.onSelected += itemData => this.onItemBuyClick(itemData);
      @_.CloseButton.SubscribeClick(new System.Action(this.NotifyClose));
    }

    public void RenderStatic()
    {
      @_.TitleText.SetText(TextService.BazaarWidnow.Title);
    }

    public void InitTabs(DynamicArray<TabData> tabs)
    {
      @_.Categories.SetData(tabs);
    }

    public void UpdateItems(DynamicArray<ItemEntity> items)
    {
      @_.ItemsDataGroup.SetData(items);
      // Scrolling is switched on only when the list is longer than the visible cards: 5 items turn
      // it on, and 4 or fewer leave it off.
      @_.ItemsScroll.enabled = items.Count > 4;
    }

    public void UpdateCategoryName(int selectedCategoryId)
    {
      @_.CategoryName.SetText(TextService.BazaarWidnow.CategoryName(selectedCategoryId));
    }

    public override void ReleaseResources()
    {
      base.ReleaseResources();
      // Item views release their own resources, while tab views only have their icon sprite
      // override cleared by passing null.
      foreach (CommunityFaleItem itemView in @_.ItemsDataGroup.itemViews)
        itemView.ReleaseResources();
      foreach (TabItem itemView in @_.Categories.itemViews)
        GameResources.NextOverrideSprite(itemView.@_.Icon, (IHaveIcon) null);
    }

    public void UpdateObsidianWidget(int count)
    {
      @_.ObsidianWidget.Value.SetText(TextService.Formatters.xNumber(count));
    }

    /// <summary>
    /// Plays the purchase effect: one obsidian stone flies from the centre of the counter's icon to
    /// the icon on the bought item's buy button, and one second later that item view runs its
    /// collect animation. Nothing plays when the group has no view for the item.
    /// </summary>
    public void ShowExchangeObsidianAnimation(ItemEntity item)
    {
      CommunityFaleItem itemView = @_.ItemsDataGroup.GetViewBy(item);
      if (itemView == null)
        return;
      Vector3 from = @_.ObsidianWidget.Icon.rectTransform.CenterPoint();
      FlyDestenationPoint destPoint = new FlyDestenationPoint(itemView.@_.BuyButton.Icon.rectTransform);
      WindowService.FlyResources.Burst(new GameEntityCount(GameConstants.OBSIDIAN_STONE, 1), from, destPoint);
      Promises.PromiseHelpers.Delay(1f).Done(() => itemView.ShowCollectAnimation(item));
    }

    /// <summary>
    /// Each property resolves its child element by key through the Require helpers on the bound
    /// hierarchy.
    /// </summary>
    public class Links : UILinksStore
    {
      public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

      public IUIText CategoryName => RequireCacheByObject<IUIText>("category-name-text", UIFactory.GetTextFunc);

      public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button", null);

      public CommunityFaleDataGroup ItemsDataGroup => this.RequireView<CommunityFaleDataGroup>("items-data-group", null);

      public CommunityFaleTabContainer Categories => this.RequireView<CommunityFaleTabContainer>("categories", null);

      public ButtonLinks ObsidianWidget => this.RequireLinks<ButtonLinks>("obsidian-widget", null);

      public ScrollRect ItemsScroll => this.RequireComponentByObject<ScrollRect>("items-scroll", null);
    }
  }
}
