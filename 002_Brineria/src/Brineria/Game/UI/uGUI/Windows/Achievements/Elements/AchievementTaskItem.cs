/*
 * Renders one achievement row from an AchievementsData: title, description, icon, reward, a
 * progress slider and a row of level pips. The row's state decides whether the blinking claim
 * button shows. That button's click goes out through onClaimRewardClick, which the window view
 * sets when the item is registered.
 */
using System;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.Symbols;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.UI;
using Brineria.Game.Controllers;
using Brineria.Game.Data;
using Brineria.ResourceSystem;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Achievements.Elements
{
	public class AchievementTaskItem : ItemRenderer<AchievementsData>, IStaticRenderer
	{
		public class Links : UILinksStore
		{
			public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);
			public IUIText DescriptionText => RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc);
			public ButtonLinks AchievementIcon => RequireLinks<ButtonLinks>("achievement-icon");
			public SliderLinks Progress => RequireLinks<SliderLinks>("progress");
			public Brineria.Game.UI.uGUI.Elements.GameEntityTransferItemView Reward => RequireView<Brineria.Game.UI.uGUI.Elements.GameEntityTransferItemView>("reward");
			public AchievementProgressDataGroup StepsDataGroup => RequireView<AchievementProgressDataGroup>("in-progress-state");
			public AnimatedButton ReadyState => RequireLinks<AnimatedButton>("ready-state");
		}

		public Action onClaimRewardClick;
		public readonly Links _ = new Links();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_.InitLinks(gameObject);

			// The slider works in fractions, so SetData writes progress.min / progress.max into
			// this 0 to 1 range.
			_.Progress.Slider.minValue = 0f;
			_.Progress.Slider.maxValue = 1f;

			_.ReadyState.SubscribeClick(() =>
			{
				onClaimRewardClick.Invoke();
			});

			EventListener.EventRoute = EventRouting.Bubble;
		}

		public void RenderStatic()
		{
			_.ReadyState.Label.SetText(TextService.AchievementsUI.ClaimButton);
		}

		public override void SetData(AchievementsData data)
		{
			base.SetData(data);

			// Reapplies the claim button label on every bind.
			RenderStatic();

			_.TitleText.SetText(data.title);
			_.DescriptionText.SetText(data.description);

			GameResources.NextOverrideSprite(_.AchievementIcon.Icon, data.mainIcon);

			_.Reward.HintEnabled = false;
			_.Reward.SetData(data.reward);

			// The Achieved branch's text and slider value are kept; the progress range further
			// down is only shown for the other states.
			_.StepsDataGroup.gameObject.SetActive(true);

			switch(data.state)
			{
				// Only Ready shows the claim button and makes it blink; ResolveAutomationBody in
				// AchievementsUI finds claimable rows by checking whether this button is active.
				case ViewState.InProgress:
					_.ReadyState.GameObject.SetActive(false);
					_.ReadyState.SetBlinking(false);
					break;
				case ViewState.Ready:
					_.ReadyState.GameObject.SetActive(true);
					_.ReadyState.SetBlinking(true);
					break;
				case ViewState.Achieved:
					_.ReadyState.GameObject.SetActive(false);
					_.ReadyState.SetBlinking(false);
					_.Progress.ValueText.text = TextService.AchievementsUI.CompleteLabel;
					_.Progress.Slider.value = 1f;
					break;
			}

			_.Reward.gameObject.SetActive(data.state != ViewState.Achieved);

			if(data.state != ViewState.Achieved)
			{
				// Example: progress 3 of 10 shows the NPerM text for 3 and 10 and sets the slider
				// to 0.3.
				_.Progress.ValueText.text = TextService.Formatters.NPerM(data.progress.min, data.progress.max);
				_.Progress.Slider.value = (float)data.progress.min / (float)data.progress.max;
			}

			var tempProgress = DynamicArray<bool>.Lazy.Get();
			// One pip per level up to steps.max, marked reached for indices below steps.min; steps
			// 2 of 5 gives true, true, false, false, false.
			for(int i = 0; i < data.steps.max; i++)
			{
				tempProgress.Add(i < data.steps.min);
			}

			_.StepsDataGroup.SetData(tempProgress);
			// The temporary array goes back to the pool right after the group is set, so it is
			// valid only during that call.
			DynamicArray<bool>.Lazy.Return(tempProgress);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();

			// Passing null clears the icon override set in SetData.
			GameResources.NextOverrideSprite(_.AchievementIcon.Icon, null);
			_.Reward.ReleaseResources();
		}
	}
}
