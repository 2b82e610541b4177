/*
 * HUD notifier for achievements. At initialize it gets the AchievementsViewModel from the game
 * context and listens for achievement-done and third-stage quest-advance events. Outside the
 * primary tutorial, a quest that maps to an achievement is stored. Its data then fills the widget:
 * ready marker, progress bar, icon, title and description. The notifier then asks
 * NotificatorsController to show it. Both events can arrive for one quest, and the controller's
 * queue does not add a notifier that is already waiting. Clicking emits OPEN_ACHIEVEMENT for the
 * stored achievement, and completion clears it.
 */
using Brineria;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.OceanFest;
using System;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class AchievementsNotifier : BaseNotifier
	{
		protected AchievementsViewModel model;
		protected AchievementEntity achievement;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// The view model is read once here and reused for every later update.
			model = ServiceLocatorExtensions.Get<AchievementsViewModel>(Context.Game, null);
			Context.Game.Tie<QuestData>(AchievementEvent.ACHIEVEMENT_DONE, ResolveState);
			Context.Game.Tie<PlayerQuestEvent>(PlayerQuestEvent.ADVANCE_THIRD, ResolveQuestState);
		}

		private void ResolveQuestState(PlayerQuestEvent obj)
		{
			ResolveState(obj.quest);
		}

		private void ResolveState(QuestData quest)
		{
			bool isPrimaryTutorial = GameService.IsPrimaryTutorial();
			if (!isPrimaryTutorial)
			{
				// Quests that are not achievement quests are ignored and keep the achievement
				// shown and opened later.
				AchievementEntity matched;
				bool notAchievementQuest = !quest.QuestEntity.IsAchievementQuest(out matched);
				if (!notAchievementQuest)
				{
					achievement = matched;
					UpdateData();
					NotifierEvents.REQUIRE.Emit<INotifier>(this, Dispatcher, null);
				}
			}
		}

		private void UpdateData()
		{
			// The model fills a fresh AchievementsData. Its state alone decides the widgets: Ready
			// shows only the ready marker, InProgress shows only the bar, and any other state
			// hides both.
			AchievementsData achievementsData = model.FillAchievementData(achievement, new AchievementsData());
			UnityTools.Activate(@_.Ready, achievementsData.state == ViewState.Ready);
			@_.Progress.SetVisible(achievementsData.state == ViewState.InProgress);
			bool inProgress = achievementsData.state == ViewState.InProgress;
			if (inProgress)
			{
				// The bar is given the progress pair as current and required values.
				@_.Progress.SetProgress(achievementsData.progress.min, achievementsData.progress.max);
			}
			@_.Icon.NextOverrideSprite(achievementsData.mainIcon);
			@_.TitleText.SetText(achievementsData.title);
			@_.ObjectiveText.SetText(achievementsData.description);
		}

		protected override void OpenRelatedWindow()
		{
			// achievement is null before any matching event and after CompleteHandler; a click
			// then does nothing.
			bool noAchievement = achievement == null;
			if (!noAchievement)
			{
				AchievementsNotifierEvent.OPEN_ACHIEVEMENT.Emit(achievement, null);
			}
		}

		public override void RenderStatic()
		{
			base.RenderStatic();
			@_.Progress.Label.SetText(TextService.AchievementsUI.ProgressLabel);
		}

		protected override void CompleteHandler()
		{
			base.CompleteHandler();
			// Cleared after base has emitted COMPLETE, so the next event starts from no stored
			// achievement.
			achievement = null;
		}
	}
}
