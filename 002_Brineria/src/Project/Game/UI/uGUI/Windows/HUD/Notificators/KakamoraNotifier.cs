/*
 * Notifier for the Kakamora challenge. On each third-stage quest advance outside the primary
 * tutorial, it reads the player's Kakamora challenge. When that challenge exists and the quest is
 * one of its active quests, it finds the active task with that quest. It has the challenge fill a
 * MauiChallengeTaskData for that task's index, writes icon, progress and objective to the widget,
 * and asks NotificatorsController to show it. Clicking focuses the Kakamora event window, and
 * completion drops the stored challenge.
 */
using Brineria;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using BRARIMEX;
using BRARIMEX.Utility;
using TextService = Brineria.Game.TextService;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class KakamoraNotifier : BaseNotifier
	{
		protected PlayerChallenge challenge;

		protected override void OnInitialize()
		{
			base.OnInitialize();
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
				// The field is overwritten on every non-tutorial quest event, even when the
				// challenge is null or the quest is not one of its own.
				challenge = GameService.ActivePlayer.Challenges.Kakamora;
				bool noChallenge = challenge == null;
				if (!noChallenge)
				{
					bool notActiveQuest = !challenge.IsActiveQuest(quest);
					if (!notActiveQuest)
					{
						// The loop index is the task position that FillTaskView expects; the first
						// task with this quest wins.
						for (int i = 0; i < challenge.ActiveTasks.Count; i++)
						{
							PlayerChallengeTask playerChallengeTask = challenge.ActiveTasks[i];
							bool isQuestTask = playerChallengeTask.quest == quest;
							if (isQuestTask)
							{
								MauiChallengeTaskData mauiChallengeTaskData = new MauiChallengeTaskData();
								challenge.FillTaskView(i, mauiChallengeTaskData);
								UpdateData(mauiChallengeTaskData);
								break;
							}
						}
						// REQUIRE is emitted once the quest is active for the challenge, whether
						// or not the loop found a matching task.
						NotifierEvents.REQUIRE.Emit<INotifier>(this, Dispatcher, null);
					}
				}
			}
		}

		private void UpdateData(MauiChallengeTaskData taskData)
		{
			ItemEntity assignedProfEntity = challenge.Behaviour.GetAssignedProfEntity();
			@_.Icon.NextOverrideSprite(assignedProfEntity.GetProfCircleIcon());
			@_.Progress.SetProgress(taskData.requirement.now, taskData.requirement.require.count);
			@_.ObjectiveText.SetText(taskData.objective);
			// Ready when current progress reaches the requirement. For example, 2 of 4 keeps the
			// bar visible, while 4 of 4 shows the ready marker instead.
			bool isReady = taskData.requirement.now >= taskData.requirement.require.count;
			UnityTools.Activate(@_.Ready, isReady);
			@_.Progress.SetVisible(!isReady);
		}

		protected override void OpenRelatedWindow()
		{
			WindowService.KakamoraEventWindow.Focus(true);
		}

		public override void RenderStatic()
		{
			base.RenderStatic();
			@_.TitleText.SetText(TextService.KakamoraEventWindow.Title);
		}

		protected override void CompleteHandler()
		{
			base.CompleteHandler();
			challenge = null;
		}
	}
}
