/*
 * View for the ocean fest window. SetData fills the title, the character widget, the current goal
 * (price item, caption, generic rewards and main reward) and a strip with one main reward per
 * step, each marked complete or current. The give button emits TRADE_CLICKED for the mediator and
 * is gated by CanTryExchange on the held model. Reward lists are built in pooled DynamicArray
 * buffers that SetData returns before it exits.
 */
namespace Project.Game.UI.uGUI.Windows.OceanFest
{
	using Brineria;
	using Brineria.Editor.PrefabGenerator;
	using Brineria.Game;
	using Brineria.Game.Jobs;
	using Brineria.Game.UI;
	using Brineria.Game.UI.Symbols;
	using Brineria.Game.UI.uGUI.Elements;
	using Brineria.Game.UI.uGUI.Windows.WorldMap;
	using Brineria.MVCS;
	using Brineria.ResourceSystem;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Brineria.UI.uGUI.Elements;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using Brineria.Game.UI.Windows.MauiChallenge;

	[ComponentPath("Prefabs/UI/Windows/OceanFest/OceanFestWindow")]
	public class OceanFestWindowView : View<OceanFestWindowView.Links>, IStaticRenderer
	{
		public static EventID TRADE_CLICKED = "TRADE_CLICKED";
		/// <summary>
		/// Set by SetData and read by the give button's check and by UpdateTime, so both need
		/// SetData to have run first.
		/// </summary>
		protected PlayerChallenge model;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			@_.CurrentGoal.Item.showHaveCount = true;
			@_.XButton.SubscribeClick(NotifyClose);
			// The second delegate decides from the current model whether the command can run.
			@_.CurrentGoal.GiveButton.SubscribeClick(Command.Create(() =>
			{
				Dispatcher.EmitID(TRADE_CLICKED);
			}, () => MauiChallengeExt.CanTryExchange(model)));
		}

		public void RenderStatic()
		{
			@_.CurrentGoal.GiveButton.Label.SetText(TextService.OceanFest.GiveButton);
		}

		public void UpdateTime()
		{
			@_.TimeWidget.Value.SetText(TextService.Formatters.GetFullTime(model.Timer.TimeLeft));
		}

		public void SetData(PlayerChallenge challenge)
		{
			model = challenge;

			JobEntity trade = challenge.GetCurrentTrade();

			@_.TitleLabel.SetText(challenge.Config.Localize());
			// GetCurrentTrade returns null for behaviours other than ocean fest, so this line
			// expects an OceanFest challenge.
			@_.CharWidget.Label.SetText(TextService.GetText(trade.descriptions));
			var item = GameData.Items.GetByID(trade.professionalID);
			@_.CharWidget.Icon.NextOverrideSprite(item.GetProfCircleIcon());

			// Exactly one price entry is expected; after the error is logged, only the first entry
			// is used.
			if(trade.price.Count != 1)
			{
				Debug.LogError("Invalid number of price item for Ocean Fest");
			}

			var price = trade.price[0];

			@_.CurrentGoal.Item.SetData(price);

			var currentRewards = DynamicArray<ProbableRewardItem>.Lazy.Get();
			challenge.GetAllCurrentRewards(currentRewards);

			var genericRewards = DynamicArray<ProbableRewardItem>.Lazy.Get();
			// genericRewards gets the untyped, non-coin entries for the list, while the main
			// reward is picked from the full current set.
			currentRewards.GetGenericRewards(genericRewards);
			@_.CurrentGoal.Rewards.SetData(genericRewards);
			@_.CurrentGoal.MainReward.SetData(currentRewards.GetMainReward());

			string goal = TextService.GetText(trade.caption);
			// The trade caption is a format string whose {0} becomes the localized name of the
			// price entity.
			string text = string.Format(goal, price.entity.Localize());
			@_.CurrentGoal.TitleLabel.SetText(text);

			DynamicArray<ProbableRewardItem>.Lazy.Return(ref genericRewards);
			DynamicArray<ProbableRewardItem>.Lazy.Return(ref currentRewards);

			currentRewards = DynamicArray<ProbableRewardItem>.Lazy.Get();
			var steps = DynamicArray<OceanFestStep>.Lazy.Get();

			int totalSteps = model.Config.steps.Count;
			for(int stepId = 0; stepId < totalSteps; ++stepId)
			{
				// GetAllRewards appends, so the shared buffer is cleared per step. With 4 steps
				// and CurrentStep 2, steps 0 and 1 are complete, step 2 is current and step 3 is
				// neither.
				currentRewards.Clear();

				model.GetAllRewards(currentRewards, stepId);
				var mainReward = currentRewards.GetMainReward();

				steps.Add(new OceanFestStep
				{
					entity = mainReward.Reward,
					isComplete = model.CurrentStep > stepId,
					isCurrent = stepId == model.CurrentStep,
				});
			}

			@_.RewardsGroup.SetData(steps);
			DynamicArray<OceanFestStep>.Lazy.Return(ref steps);
			DynamicArray<ProbableRewardItem>.Lazy.Return(ref currentRewards);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();

			// Each child group and item view releases its own resources, and the character icon
			// sprite is cleared as well.
			@_.RewardsGroup.ReleaseResources();
			@_.CurrentGoal.Rewards.ReleaseResources();
			@_.CurrentGoal.Item.ReleaseResources();
			@_.CurrentGoal.MainReward.ReleaseResources();

			@_.CharWidget.Icon.ClearSprite();
		}

		public class Links : UILinksStore
		{
			public IUIText TitleLabel { get { return RequireCacheByObject<IUIText>("title-label", UIFactory.GetTextFunc); } }
			public ButtonLinks TimeWidget { get { return RequireLinks<ButtonLinks>("time-widget"); } }
			public AnimatedButton XButton { get { return RequireLinks<AnimatedButton>("x-button"); } }
			public ButtonLinks CharWidget { get { return RequireLinks<ButtonLinks>("char-widget"); } }
			public OceanFestStepsDataGroup RewardsGroup { get { return RequireView<OceanFestStepsDataGroup>("rewards-group"); } }
			public CurrentGoalLinks CurrentGoal { get { return RequireLinks<CurrentGoalLinks>("current-goal"); } }
		}

		public class CurrentGoalLinks : UILinksStore
		{
			public IUIText TitleLabel { get { return RequireCacheByObject<IUIText>("title-label", UIFactory.GetTextFunc); } }
			public GameEntityCountItemView Item { get { return RequireView<GameEntityCountItemView>("item"); } }
			public AnimatedButton GiveButton { get { return RequireLinks<AnimatedButton>("give-button"); } }
			public OceanFestReardsDataGroup Rewards { get { return RequireView<OceanFestReardsDataGroup>("rewards"); } }
			public ProbableRewardItemItemView MainReward { get { return RequireView<ProbableRewardItemItemView>("main-reward"); } }
		}
	}

	public class OceanFestReardsDataGroup : Brineria.Game.UI.uGUI.UIComponents.DataGroup<OceanFestReardsItemView, Brineria.Game.Jobs.ProbableRewardItem> { }
}
