/*
 * View of the Kakamora reward info window. Links resolves its elements by object name.
 * RenderStatic fills the fixed title, subtitle and label texts. SetData fills the main reward, the
 * rare item group and the additional reward group from data the mediator supplies. The close
 * button is subscribed once in OnInitialize and raises the close notification that the mediator
 * ties to closing.
 */
using Brineria.Game;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Brineria.Game.UI;
using Project.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
  public class KakamoraRewardInfoWindowView : View<KakamoraRewardInfoWindowView.Links>, IStaticRenderer{

    public class Links: UILinksStore {
      public GameEntityItemView MainReward{ get { return RequireView<GameEntityItemView>("main-reward"); }} 
      public GameEntityConstDataGroup RareItemsDataGroup { get { return RequireView<GameEntityConstDataGroup>("rare-items-data-group"); } }
      public IUIText AdditionalRewardsLabel { get { return RequireCacheByObject<IUIText>("additional-rewards-label", UIFactory.GetTextFunc); } }
      public GameEntityDataGroup AdditionalRewardsDataGroup{ get { return RequireView<GameEntityDataGroup>("additional-rewards-data-group"); }} 
      public ScrollRectPos Scroller{ get { return GetComponentByObject<ScrollRectPos>("scroller"); }}
      public AnimatedButton XBtn { get { return RequireLinks<AnimatedButton>("x-btn"); } }
      public IUIText SubtitleText{ get { return RequireCacheByObject<IUIText>("subtitle-text", UIFactory.GetTextFunc); } }
      public IUIText TitleText{ get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();
      @_.XBtn.SubscribeClick(NotifyClose);
    }

    public void RenderStatic()
    {
      @_.TitleText.SetText(TextService.KakamoraRewardsInfoWindow.Title);
      @_.SubtitleText.SetText(TextService.KakamoraRewardsInfoWindow.SubTitle);
      @_.AdditionalRewardsLabel.SetText(TextService.KakamoraRewardsInfoWindow.AdditionalRewardsTitle);
    }

    /// <summary>
    /// The mediator passes the model's additionalRewards first, the reward collection items as
    /// requiredItems, and the collection's award item last; that item becomes the main reward.
    /// </summary>
    public void SetData(BRARIMEX.Collections.DynamicArray<GameEntity> additionalRewards, BRARIMEX.Collections.DynamicArray<GameEntity> requiredItems, GameEntity item)
    {
      @_.MainReward.SetData(item);
      @_.RareItemsDataGroup.SetData(requiredItems);
      @_.AdditionalRewardsDataGroup.SetData(additionalRewards);
    }

    public void ResetScrollPosition()
    {
      // The mediator calls this after every SetData, so each opening starts at the same vertical
      // normalized position.
      @_.Scroller.VerticalNormalizedPosition = 1.0f;
    }
  }
}
