/*
 * Reward block of the Kakamora window. It renders static labels and turns the details and collect
 * buttons into SHOW_DETAILS and OPEN events on its Dispatcher, which the parent view forwards to
 * the mediator. It shows the reward queue, the main reward image, the list of possible rewards and
 * the opening price supplied by the mediator.
 */
using Project.Game.UI.uGUI.Elements;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX.Collections;
using UnityEngine.UI;
using Brineria.Game.UI.uGUI.Windows;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	public class KakamoraRewardInfo : Brineria.Game.UI.View<KakamoraRewardInfo.Links>, IStaticRenderer
	{
		public void RenderStatic()
		{
			@_.PossibleRewardsLabel.SetText(TextService.KakamoraEventWindow.PossibleRewardsLabel);
			@_.RewardInfoButton.Label.SetText(TextService.KakamoraEventWindow.ShowAllButton);
			@_.DescriptionLabel.SetText(TextService.KakamoraEventWindow.RewardsDesription);
			@_.CollectRewardButton.Label.SetText(TextService.KakamoraEventWindow.CollectRewardButton);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			@_.RewardInfoButton.SubscribeClick(() => { KakamoraViewEvent.SHOW_DETAILS.Emit(Dispatcher); });
			@_.CollectRewardButton.SubscribeClick(() => { KakamoraViewEvent.OPEN.Emit(Dispatcher); });
			// Every possible-reward item gets hint options with zero vertical offset and a 0.5
			// second wait.
			@_.PossibleRewardsDataGroup.RegisterItemViewHandler += (item) =>
			{
				var hintManager = HintManager.Mono;
				hintManager.UpdateOptions(item, new HintOptions
				{
					yRelativeOffset = 0,
					waitTime = 0.5f
				});
			};
		}

		public void SetAdditinoalRewards(DynamicArray<GameEntity> possibleRewards)
		{
			@_.PossibleRewardsDataGroup.SetData(possibleRewards);
			// The scroll returns to its start on every refresh, so a new list is shown from the
			// first entry.
			@_.PossibleRewardsScroll.HorizontalNormalizedPosition = 0f;
		}

		public void SetRewardQueue(ItemCollectionEntity collection)
		{
			@_.RewardQueue.SetData(collection.Items);
			// The image shows the award item's icon; an item that is not IHaveIcon is passed as
			// null by the as-cast.
			GameResources.NextOverrideSprite(@_.RewardImage, collection.Award.Item.AsObject() as IHaveIcon);
		}

		public void SetPrice(GameEntityCount gameEntityCount)
		{
			// The button shows the price entity's icon and its count as a number.
			GameResources.NextOverrideSprite(@_.CollectRewardButton.Icon, gameEntityCount.entity.AsObject() as IHaveIcon);
			@_.CollectRewardButton.Value.SetText(TextService.Formatters.Numeric(gameEntityCount.count));
		}

		public class Links : UILinksStore
		{
			public IUIText PossibleRewardsLabel { get { return RequireCacheByObject<IUIText>("possible-rewards-label", UIFactory.GetTextFunc); } }
			public GameEntityDataGroup PossibleRewardsDataGroup { get { return RequireView<GameEntityDataGroup>("possible-rewards-data-group"); } }
			public ScrollRectPos PossibleRewardsScroll { get { return GetComponentByObject<ScrollRectPos>("possible-rewards-scroll"); } }
			public KakamoraRewardQueueDataGroup RewardQueue { get { return RequireView<KakamoraRewardQueueDataGroup>("reward-queue"); } }
			public ImageQuick RewardImage { get { return GetComponentByObject<ImageQuick>("reward-image"); } }
			public RectView3D Reward3D { get { return GetComponentByObject<RectView3D>("reward-3d"); } }
			public AnimatedButton RewardInfoButton { get { return RequireLinks<AnimatedButton>("reward-info-button"); } }
			public IUIText DescriptionLabel { get { return RequireCacheByObject<IUIText>("description-label", UIFactory.GetTextFunc); } }
			public AnimatedButton CollectRewardButton { get { return RequireLinks<AnimatedButton>("collect-reward-button"); } }
		}
	}
}
