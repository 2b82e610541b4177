/*
 * Mediator for the ocean fest window. While it is open it holds two visibility tickets, listens
 * for step and expiry events of the ocean fest challenge, and rebuilds the view from the player's
 * challenge. A trade click runs an exchange command. On success the trade is exchanged, the
 * challenge reward is collected, and a rewards splash is queued with rewards captured beforehand.
 * OnClosed releases the tickets and subscriptions.
 */
namespace Project.Game.UI.uGUI.Windows.OceanFest
{
	using System;
	using System.Collections.Generic;
	using System.Reactive.Disposables;
	using Brineria;
	using Brineria.Collections;
	using Brineria.Editor.PrefabGenerator;
	using Brineria.Game;
	using Brineria.Game.Controllers;
	using Brineria.Game.Jobs;
	using Brineria.Game.Trades;
	using Brineria.Game.UI.uGUI.Controllers;
	using Brineria.MVCS;
	using Brineria.ResourceSystem;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Project.Game.UI.uGUI.Elements;
	using Project.Game.UI.uGUI.Windows;
	using Project.Game.UI.uGUI.Windows.HUD;
	using Project.Game.UI.uGUI.Windows.RewardSplash;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using UnityEngine;

	[ComponentPath("Prefabs/UI/Windows/OceanFest/OceanFestWindow")]
	public class OceanFestWindow : UIMediator<OceanFestWindowView>, IBackTouchReceiver
	{
		protected PlayerChallenge oceanChallenge;

		/// <summary>
		/// Each ticket is set active in OnOpened and inactive in OnClosed, so it is held only while
		/// the window is open.
		/// </summary>
		protected Tickets.Ticket.Lazy notVisibleWidgets = ContextWidgetHUD.NotVisibleAll.GetLazy();
		protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();
		protected CompositeDisposable dispose = new CompositeDisposable();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			view.Dispatcher.Tie(OceanFestWindowView.TRADE_CLICKED, TradeClickHandler);
			view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			notVisibleWidgets.IsActive = notVisibleHud.IsActive = true;
			// Start, done and stop share one handler; each Tie result goes into dispose so
			// OnClosed can drop all subscriptions.
			dispose.Add(Context.Game.Tie<PlayerChallenge>(PlayerChallengeEvent.STEP_START, StepDoneHandler));
			dispose.Add(Context.Game.Tie<PlayerChallenge>(PlayerChallengeEvent.STEP_DONE, StepDoneHandler));
			dispose.Add(Context.Game.Tie<PlayerChallenge>(PlayerChallengeEvent.STEP_STOP, StepDoneHandler));
			dispose.Add(Context.Game.Tie<PlayerChallenge>(PlayerChallengeEvent.EXPIRE, ExpireHandler));

			RebuildAll();
		}
		private void CloseHandler()
		{
			UIExtensions.Close(this);
		}

		private void ExpireHandler(PlayerChallenge challenge)
		{
			// Handlers receive any PlayerChallenge, so only the ocean fest type is acted on.
			if(challenge.Type == ChallengeType.OceanFest)
			{
				UIExtensions.Close(this);
			}
		}

		private void StepDoneHandler(PlayerChallenge challenge)
		{
			if(challenge.Type == ChallengeType.OceanFest)
			{
				// When the behaviour reports that no step can start, the window closes instead of
				// rebuilding.
				var canStart = challenge.Behaviour.CanStart();
				if(!canStart)
				{
					UIExtensions.Close(this);
				}
				else
				{
					RebuildAll();
				}
			}
		}

		private void RebuildAll()
		{
			// Each guard returns without touching oceanChallenge or the view, so a missing player
			// or challenge, or a NONE status, leaves earlier content in place.
			Player value = GameService.ActivePlayer;
			if(value == null)
			{
				return;
			}
			var currentChallenge = value.Challenges.Oceanfest;

			if (currentChallenge == null)
			{
				return;
			}

			if(currentChallenge.Status == PlayerChallengeStatus.NONE)
			{
				return;
			}

			oceanChallenge = currentChallenge;

			view.SetData(oceanChallenge);
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			notVisibleWidgets.IsActive = notVisibleHud.IsActive = false;
			oceanChallenge = null;
			dispose.Clear();
		}

		private void TradeClickHandler()
		{
			var trade = OceanFestChallngeTools.Mono.GetTrade(oceanChallenge.StepConfig);
			var playerTrade = new PlayerTrade
			{
				entity = trade,
				Player = GameService.ActivePlayer,
				owner = oceanChallenge
			};

			var exchanger = new Brineria.Game.Commands.Exchange<PlayerTrade>();
			// paid is true when the command's DeltaHC is non-zero; ResolveNew then runs the
			// command.
			exchanger.ContextAsDeal(playerTrade)
				.Success(x => CheckExcahngeComplete(x, exchanger.DeltaHC != 0))
				.ResolveNew();
		}

		private void CheckExcahngeComplete(PlayerTrade trade, bool paid)
		{
			// Rewards are captured before ExchangeTrade and CollectChallengeReward run, so they
			// come from the step that was traded.
			var currentRewards = DynamicArray<ProbableRewardItem>.Lazy.Get();
			oceanChallenge.GetAllCurrentRewards(currentRewards);

			int result = GameService.ActivePlayerService.ExchangeTrade(trade, paid);

			// A negative result from either call ends the flow: an exchange failure is logged, a
			// failed collect returns silently, and no splash opens.
			if(result < 0)
			{
				Debug.LogError("Can't exchange trade, error code: " + result);
				return;
			}

			ChallengeTools.Mono.DispatchTrade(oceanChallenge, trade);

			int collect = ChallengeManager.Mono.CollectChallengeReward(oceanChallenge, false);
			if(collect < 0)
			{
				return;
			}

			DynamicArray<GameEntityTransfer> rewards = currentRewards.Map(new DynamicArray<GameEntityTransfer>(), item => item.delivery);
			DynamicArray<ProbableRewardItem>.Lazy.Return(ref currentRewards);

			OpenReawardWindow(rewards);
		}

		private void OpenReawardWindow(DynamicArray<GameEntityTransfer> rewards)
		{
			// The Func runs when the queue reaches this entry; calling x.Complete on the splash's
			// close event finishes the queue item.
			WindowSystem.Mono.Queue.Enqueue(new GameQueueObject
			{
				Priority = -1000,
				Context = WindowService.RewardsSplash,
				Func = x =>
				{
					RewardsSplash view = WindowService.RewardsSplash;
					view.SetRewardsState(rewards)
						.SetLabels(Brineria.Game.TextService.OceanFest.RewardsTitle, Brineria.Game.TextService.OceanFest.RewardsDescription)
						.ToFront()
						.Focus();
					view.Events.AddEvent(uGUIObject.EVENT_CLOSE, d => x.Complete(), EventList.Extra.YOLO);
				}
			});
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// UpdateTime reads model.Timer, so frames with no challenge or no timer are skipped.
			if(oceanChallenge == null || oceanChallenge.Timer == null)
			{
				return;
			}

			view.UpdateTime();
		}

		public void OnBackTouched()
		{
			CloseHandler();
		}
	}
}
