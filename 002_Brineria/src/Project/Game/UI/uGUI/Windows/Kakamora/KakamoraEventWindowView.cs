/*
 * Draws the Kakamora event window and gathers its input. Clicks on X and events from the reward
 * widget, the progress bar and each task item are forwarded into this view's Dispatcher, where the
 * mediator handles them. Setters render tasks, reputation progress, tokens, the timer and reward
 * flights. As a fly-resources receiver it maps Kakamora reputation to the progress bar and
 * Kakamora tokens to the token label.
 */
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.WorldMap;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	public class KakamoraEventWindowView : Brineria.Game.UI.View<KakamoraEventWindowView.Links>, IStaticRenderer, IFlyResourcesReceiver
	{
		/// <summary>
		/// Built once in OnInitialize from the token label's rect and returned as the target for
		/// token flights.
		/// </summary>
		protected IFlyResourceDestenation tokenDestination;

		protected override void OnInitialize()
		{
			base.OnInitialize();

			@_.XBtn.SubscribeClick(NotifyClose);
			@_.RewardInfoWidget.Dispatcher.Subscribe().To(Dispatcher);
			// Task items are created by the group, so each newly registered item is bridged into
			// this Dispatcher.
			@_.TasksDataGroup.RegisterItemViewHandler += (item) => item.Dispatcher.Subscribe().To(Dispatcher);
			@_.Progress.Dispatcher.Subscribe().To(Dispatcher);
			tokenDestination = new FlyDestenationPoint(@_.Tokens.GameObject.TryRectTransform());
		}

		public void RenderStatic()
		{
			@_.Progress.Label.SetText(TextService.KakamoraEventWindow.LevelupHint);
			@_.TitleTxt.SetText(TextService.KakamoraEventWindow.Title);
		}

		public void SetReputationProgress(PlayerProf prof)
		{
			var level = prof.Proficiency.Level;
			var currentXP = prof.Proficiency.OffsetXP;
			var requiredXPtoNextLevel = prof.Proficiency.GetNextLevelOffsetXP();
			// Only the first reward of the current level is shown; a null or empty list leaves the
			// reward widget as it was.
			DynamicArray<GameEntityTransfer> rewards = prof.Proficiency.Levels.GetRewards(level);
			if (rewards != null && rewards.Count > 0)
			{
				@_.Progress.Reward.SetData(rewards[0]);
			}

			GameResources.NextOverrideSprite(@_.Progress.Icon, prof.Entity.GetProfCircleIcon());
			@_.Progress.Reputation.Value.SetText(TextService.Formatters.Numeric(level));
			// XP is clamped to the requirement; 120 of 100 shows as 100/100.
			@_.Progress.SetProgress(BRARIMEXMath.Min(currentXP, requiredXPtoNextLevel), requiredXPtoNextLevel);
		}

		public void SetTaskData(DynamicArray<MauiChallengeTaskData> tasks)
		{
			@_.TasksDataGroup.SetData(tasks);
		}

		public void UpdateTokens(int numTokens)
		{
			@_.Tokens.Value.SetText(TextService.Formatters.xNumber(numTokens));
		}

		public KakamoraRewardInfo KakamoraRewardInfo => @_.RewardInfoWidget;

		public void ShowTaskCompleteAnimation(PlayerChallengeTask task)
		{
			// Finds the item whose data wraps this task; with no match, nothing animates.
			KakamoraTaskItemView taskView = @_.TasksDataGroup.GetViewBy(item => item.Data != null && item.Data.challengeTask == task);
			if (taskView != null)
			{
				taskView.ShowCompleteTaskAnimation(this);
			}
		}

		public void ShowReputationLevelupAnimation()
		{
			@_.Progress.Reward.FlyToHUD(this);
		}

		/// <summary>
		/// Entities other than reputation and the Kakamora token return null.
		/// </summary>
		public IFlyResourceDestenation GetDestenationPoint(GameEntity item)
		{
			if (item == GameEntity.KakamoraReputation)
			{
				return @_.Progress;
			}

			if (item.ID == GameConstants.KAKAMORA_TOKEN_ID)
			{
				return tokenDestination;
			}

			return null;
		}

		public void ShowMainRewardAnimation(DynamicArray<GameEntityTransfer> rewards)
		{
			// Every reward bursts from the reward image's centre to the HUD destination for its
			// own entity.
			Vector3 startPoint = @_.RewardInfoWidget._.RewardImage.rectTransform.CenterPoint();

			foreach (var gameEntityEntry in rewards)
			{
				IFlyResourceDestenation destenationPoint = WindowService.PlayerPropertiesHUD.GetDestenationPoint(gameEntityEntry.item.entity);
				WindowService.FlyResources.Burst(gameEntityEntry.item, startPoint, destenationPoint, 0.15f, 2f, false);
			}
		}

		public void UpdateTime(int timeLeft)
		{
			@_.TimeWidget.Value.SetText(TextService.Formatters.GetFullTime(timeLeft));
		}

		/// <summary>
		/// Each property resolves a named child element by key when accessed.
		/// </summary>
		public class Links : UILinksStore
		{
			public IUIText TitleTxt { get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); } }
			public AnimatedButton XBtn { get { return RequireLinks<AnimatedButton>("x-btn"); } }
			public ButtonLinks Tokens { get { return RequireLinks<ButtonLinks>("tokens"); } }
			public KakamoraTaskDataGroup TasksDataGroup { get { return RequireView<KakamoraTaskDataGroup>("tasks-data-group"); } }
			public KakamoraReputationProgress Progress { get { return RequireLinks<KakamoraReputationProgress>("progress"); } }
			public KakamoraRewardInfo RewardInfoWidget { get { return RequireView<KakamoraRewardInfo>("reward-info-widget"); } }
			public ButtonLinks TimeWidget { get { return RequireLinks<ButtonLinks>("time-widget"); } }
		}
	}
}
