/*
 * Runs the notifications opt-in window by wiring the view's confirm and cancel signals to handlers
 * that save the player's choice in settings and close the window. Confirming turns notifications
 * on, adds 5 coins to the active player and queues a rewards splash with priority -1000.
 * Cancelling or the back gesture only turns notifications off and closes the window.
 */
using System;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using static BRARIMEX.EventList;

namespace Assets.Project.Game.UI.uGUI.Windows.NotificationsWindow
{
	public class NotificationsWindow : UIMediator<NotificationsWindowView>, IInjectable, IBackTouchReceiver
	{
		protected SettingsService settings;

		public void Inject(IContext context)
		{
			// Fills settings from the context, so Inject has to run before any handler can fire.
			context.AutoWire(ref settings);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			view.onCancel.AddListener(CancelHandler);
			view.onConfirm.AddListener(ConfirmHandler);
		}

		private void ConfirmHandler()
		{
			settings.SetNotificationsEnabled(true);
			CloseHandler();
			var player = GameService.ActivePlayer;
			// The 5 coins are added at once; the splash queued below only shows the same amount.
			player.ModifyCoins(5, GameTransferGenesis.Game);

			var queueObj = new GameQueueObject
			{
				Priority = -1000,
				Context = WindowService.RewardsSplash,
				Func = x =>
				{
					var window = WindowService.RewardsSplash;
					window.SetRewardsState(new[]
						{new GameEntityCount(GameEntity.Coins, 5)})
						.SetLabels(TextService.ReputationLevelup.RewardTitleText, string.Empty)
						.Open()
						.ToFront();
					// Completing x when the splash closes releases the window queue, so later
					// queued entries wait for this splash.
					window.Events.AddEvent(uGUIObject.EVENT_CLOSE,
						(uGUIObject evt) => { x.Complete(); }, Extra.YOLO);
				}
			};
			// The splash goes through the window queue and does not open right away.
			WindowSystem.Mono.Queue.Enqueue(queueObj);
		}

	

		private void CancelHandler()
		{
			settings.SetNotificationsEnabled(false);
			CloseHandler();
		}

		public void OnBackTouched()
		{
			CancelHandler();
		}

		private void CloseHandler()
		{
			this.Close(true);
		}

	}
}
