/*
 * Shows a foreign trader's offer. The view displays the trader's portrait and description, the
 * price the player must pay, the reward, and a countdown until the offer runs out. SetData copies
 * a ForeignTradersViewModel into the widgets and keeps it, so LateUpdate can poll the model's
 * cooldown timer each frame and raise onClose when time is up. The close and trade buttons only
 * forward clicks through onClose and onTradeClick, so the owner must assign both before the player
 * can click. ReleaseResources undoes the icon override and releases every item view in both data
 * groups.
 */
namespace Brineria.Game.UI.uGUI.Windows.ForeignTraders
{ 
  using Brineria.Game.UI.Symbols;
  using Brineria.Game.UI.uGUI.Elements;
  using Brineria.Game.UI.uGUI.Windows.WorldMap;
  using Brineria.ResourceSystem;
  using Brineria.UI;

  public class ForeignTradersView : View, IStaticRenderer
  {
    /// <summary>
    /// Every link is looked up by its name under the game object, which InitLinks binds in
    /// OnInitialize, so no link is usable before initialization.
    /// </summary>
    public readonly Links @_ = new Links();

    protected ForeignTradersViewModel model;

    public System.Action onClose;
    public System.Action onTradeClick;

    public void ShowRewardAnimation()
    {
      // The collect animation is started with no fly receiver passed.
      @_.RewardDataGroup.ShowCollectResourceAnimation((IFlyResourcesReceiver)null);
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();
      @_.InitLinks(gameObject);

      // Each lambda reads its delegate when the click happens, so a handler assigned after
      // initialization is still called; with no handler assigned, the invoke throws a
      // NullReferenceException.
      @_.CloseButton.SubscribeClick(()=>onClose());

      @_.TradeButton.SubscribeClick(()=>onTradeClick());

      // Each requirement item view gets showHaveCount turned on as it is registered, so every
      // price entry is built with that flag set.
      @_.RequirementsDataGroup.RegisterItemViewHandler += (GameEntityCountItemView item)=>
      {
        item.showHaveCount = true;
      };
    }

    #region IStaticRenderer implementation
    public void RenderStatic()
    {
      @_.TitleText.SetText(TextService.ForeignTraders.Title);
      @_.TradeButton.Label.SetText(TextService.ForeignTraders.TradeButton);
      @_.RewardTitle.SetText(TextService.ForeignTraders.RewardTitle);
    }
    #endregion

    public void SetData(ForeignTradersViewModel viewModel)
    {
      model = viewModel;

      var prof = viewModel.Prof;
      // The portrait comes from the profession's circle icon and goes through the sprite override
      // that ReleaseResources later clears.
      GameResources.NextOverrideSprite(@_.CharWidget.Icon, prof.GetProfCircleIcon());

      @_.CharWidget.Label.SetText(TextService.GetText(prof.GetForeignTraderDescription()));

      @_.RequirementsDataGroup.SetData(viewModel.Price);
      @_.RewardDataGroup.SetData(viewModel.Reward);
    }

    protected void LateUpdate()
    {
      // Nothing updates while the view is inactive, before SetData has run, when the model has no
      // timer, or while the timer is still Pending.
      if(isActiveAndEnabled)
      {
        if(model != null && model.CooldownTimer != null)
        {
          if(model.CooldownTimer.DataState != ContractState.Pending)
          {
            var time = model.CooldownTimer.TimeLeft;
            // Once time left reaches zero or less, onClose is raised instead of refreshing the
            // text, and this repeats on every frame the view stays active.
            if(time <=0) onClose();
            else
            {
              @_.TimeLastsText.SetText(TextService.Formatters.GetTimeLeft(time));
            }
          }
        }
      }
    }

    public override void ReleaseResources()
    {
      base.ReleaseResources();

      // Passing null clears the sprite override that SetData set on the portrait.
      GameResources.NextOverrideSprite(@_.CharWidget.Icon, (IHaveIcon)null);

      foreach(var item in @_.RequirementsDataGroup.itemViews)
      {
        item.ReleaseResources();
      }

      foreach(var item in @_.RewardDataGroup.itemViews)
      {
        item.ReleaseResources();
      }
    }

    public class Links : UILinksStore
    {
      public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }

      public AnimatedButton CloseButton { get { return RequireLinks<AnimatedButton>("close-button"); } }

      public ButtonLinks CharWidget { get { return RequireLinks<ButtonLinks>("char-widget"); } }

      public IUIText TimeLastsText { get { return RequireCacheByObject<IUIText>("time-lasts-text", UIFactory.GetTextFunc); } }

      public GameEntityCountConstDataGroup RequirementsDataGroup { get { return RequireView<GameEntityCountConstDataGroup>("requirements-data-group"); } }
      public GameEntityCountDataGroup RewardDataGroup { get { return RequireView<GameEntityCountDataGroup>("reward-data-group"); } }

      public AnimatedButton TradeButton { get { return RequireLinks<AnimatedButton>("trade-button"); } }

      public IUIText RewardTitle { get { return RequireCacheByObject<IUIText>("reward-title-text", UIFactory.GetTextFunc); } }
    }
  }
}
