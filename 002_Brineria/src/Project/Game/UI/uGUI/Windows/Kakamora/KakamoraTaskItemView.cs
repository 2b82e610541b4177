/*
 * Item renderer for one Maui challenge task in the Kakamora window. OnInitialize binds the links
 * to the GameObject and maps each task state to a panel: Progress and Done share the normal panel,
 * and Skipped uses the skipped panel. It also maps Progress and Done to their action button and
 * wires the buttons to emit KakamoraViewEvent events carrying the task's challengeTask. SetData
 * switches panels and fills the texts, the reward group and the requirement counter. While a task
 * is skipped, LateUpdate refreshes the speed-up cost and the remaining time every frame.
 */
using UnityEngine;

using System;

using BRARIMEX;

using DG.Tweening;

using Brineria;
using Brineria.UI;
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.UIComponents;


using Brineria.Game.UI.Windows.MauiChallenge;

using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Windows.TimeControl;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
  public class KakamoraTaskItemView : ItemRenderer<MauiChallengeTaskData>, IStaticRenderer
	{
		/// <summary>
		/// Created with the instance, but bound to scene objects only when OnInitialize calls
		/// InitLinks.
		/// </summary>
		public readonly Links _ = new Links();

		public class Links : UILinksStore
		{
			public NormalState NormalState { get { return RequireLinks<NormalState>("normal-state"); } }
			public SkippedState SkippedState { get { return RequireLinks<SkippedState>("skipped-state"); } }
		}
		
		public class NormalState : UILinksStore
		{
			public ButtonLinks RequirementItem { get { return RequireLinks<ButtonLinks>("requirement-item"); } }

			public IUIText ObjectiveTxt { get { return RequireCacheByObject<IUIText>("objective-txt", UIFactory.GetTextFunc); } }
			public IUIText RewardLabel { get { return RequireCacheByObject<IUIText>("reward-label", UIFactory.GetTextFunc); } }
			public GameEntityCountDataGroup RewardsDataGroup { get { return RequireView<GameEntityCountDataGroup>("rewards-data-group"); } }

			public AnimatedButton ChangeButton{ get { return RequireLinks<AnimatedButton>("change-button"); } }
			public AnimatedButton ConfirmChangeButton { get { return RequireLinks<AnimatedButton>("confirm-change-button"); } }
			public AnimatedButton CompleteTaskButton{ get { return RequireLinks<AnimatedButton>("complete-task-button"); } }
		}

		public class SkippedState : UILinksStore
		{
			public TimeControlView.RushButton SpeedUpButton{ get { return RequireLinks<TimeControlView.RushButton>("speed-up-button"); } }
			public IUIText SkipTimeText { get { return RequireCacheByObject<IUIText>("skip-time-text", UIFactory.GetTextFunc); } }
		}

		/// <summary>
		/// The states collection switches whole panels. The buttonStates collection switches which
		/// single action button a normal task shows.
		/// </summary>
		protected StateCollection states = new ViewCollection();
		protected StateCollection buttonStates = new ViewCollection();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			_.InitLinks(gameObject);

			states.SubmitViewState(MauiChallengeTaskData.TaskState.Progress, _.NormalState);
			states.SubmitViewState(MauiChallengeTaskData.TaskState.Done, _.NormalState);
			states.SubmitViewState(MauiChallengeTaskData.TaskState.Skipped, _.SkippedState);

			buttonStates.SubmitViewState(MauiChallengeTaskData.TaskState.Progress, _.NormalState.ChangeButton);
			buttonStates.SubmitViewState(MauiChallengeTaskData.TaskState.Done, _.NormalState.CompleteTaskButton);

			// Changing a task takes two clicks. This first click only swaps the change button for
			// the confirm button, and the confirm button emits SKIP_TASK.
			_.NormalState.ChangeButton.SubscribeClick(()=>{
			  SwitchChangeState(true);
			});

			_.NormalState.ConfirmChangeButton.SubscribeClick(()=>{
				KakamoraViewEvent.SKIP_TASK.Emit(Data.challengeTask, Dispatcher);
			});
				
			_.NormalState.CompleteTaskButton.SubscribeClick(()=>{
				KakamoraViewEvent.COMPLETE_TASK.Emit(Data.challengeTask, Dispatcher);
			});
			
			_.SkippedState.SpeedUpButton.SubscribeClick(()=>{
				KakamoraViewEvent.SPEEDUP_TASK.Emit(Data.challengeTask, Dispatcher);
			});
		}

    /// <summary>
    /// This acts only on a task in Progress; with Done, Skipped or null data it does nothing.
    /// Passing true shows confirm and hides change, and passing false does the reverse.
    /// </summary>
    public void SwitchChangeState(bool checkState)
    {
      if(Data != null && Data.GetState() == MauiChallengeTaskData.TaskState.Progress)
      {
        _.NormalState.ChangeButton.SetVisible(checkState == false);
        _.NormalState.ConfirmChangeButton.SetVisible(checkState == true);
      }
    }

		public void RenderStatic()
		{
			_.NormalState.RewardLabel.SetText(TextService.KakamoraEventWindow.TaskRewardLabel);
			_.NormalState.ChangeButton.Label.SetText(TextService.KakamoraEventWindow.TaskChangeButton);
			_.NormalState.ConfirmChangeButton.Label.SetText(TextService.KakamoraEventWindow.TaskConfirmChangeButton);
			_.NormalState.CompleteTaskButton.Label.SetText(TextService.KakamoraEventWindow.TaskCompleteButton);
			
			_.SkippedState.SpeedUpButton.RushText.SetText(TextService.CraftContext.Rush);
			_.SkippedState.SpeedUpButton.Label.SetText(TextService.CraftContext.SpeedUp);
		}

		public override void SetData(MauiChallengeTaskData data)
		{
			base.SetData(data);

			var state = data.GetState();
			states.ActivateState(state);
			switch (state)
			{
				case MauiChallengeTaskData.TaskState.Progress:
				case MauiChallengeTaskData.TaskState.Done:
          var normalState = _.NormalState;

					normalState.ObjectiveTxt.SetText(data.objective);
					normalState.RewardsDataGroup.SetData(data.rewards);

          // Built by NPerM from the current amount and the required count, for example now 3 and
          // count 5.
          var requirementString =TextService.Formatters.NPerM(data.requirement.now,data.requirement.require.count);
          GameResources.NextOverrideSprite(normalState.RequirementItem.Icon, data.icon);
          normalState.RequirementItem.Value.SetText(requirementString);
          
          // Confirm is hidden on every SetData, so a pending change confirmation is dropped when
          // the renderer receives data again.
          normalState.ConfirmChangeButton.SetVisible(false);
          
          // buttonStates has entries only for Progress and Done and is activated only in this
          // branch: Progress shows the change button, Done shows the complete button.
          buttonStates.ActivateState(state);

					break;

				case MauiChallengeTaskData.TaskState.Skipped:
          // The skipped panel gets its cost and timer text at once instead of waiting for the next
          // LateUpdate.
          UpdateSkipedState();
					break;
			}
		}
    
    /// <summary>
    /// This runs every frame so the skip timer's time left and coin price stay current.
    /// UpdateSkipedState returns early unless the data is a skipped task with a timer.
    /// </summary>
    protected void LateUpdate()
		{
      UpdateSkipedState();
		}

    private void UpdateSkipedState()
    {
      if(Data == null)
        return;
      if( Data.GetState() != MauiChallengeTaskData.TaskState.Skipped)
        return;
      if(Data.challengeTask.SkipTimer == null)
        return;
      // Price and time are read from the same SkipTimer at each call, so both change as the timer
      // runs down.
      var coinsCost = Data.challengeTask.SkipTimer.GetCoinsPriceToForce();
      _.SkippedState.SpeedUpButton.SetCoinsCost(coinsCost);
      var timeLeftInSecs = Data.challengeTask.SkipTimer.TimeLeft;
      var skipTimeText = TextService.Formatters.GetTimeLeft(timeLeftInSecs, true);
      _.SkippedState.SkipTimeText.SetText(skipTimeText);
    }

		/// <summary>
		/// The collect animation starts from the normal panel's reward group, so it applies to
		/// Progress or Done tasks.
		/// </summary>
		public void ShowCompleteTaskAnimation(IFlyResourcesReceiver receiver)
		{
			_.NormalState.RewardsDataGroup.ShowCollectResourceAnimation(receiver);
		}

	}
}
