/*
 * Runs the Kakamora event window. OnInitialize resolves KakamoraViewModel and binds the view's
 * dispatcher events to handlers once. OnOpened hides the HUD through a ticket and subscribes to
 * challenge and collection game events. If the model cannot be invalidated, it closes at once.
 * Otherwise it watches player properties for the token count and fills the view. Purchases go
 * through Exchange builders whose Success callbacks collect rewards and enqueue reward
 * presentation on the window system queue. OnClosed releases the ticket and clears the game
 * subscriptions, so every open registers them again.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using JetBrains.Annotations;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	/// <summary>
	///     Контроллер окна "Кокоят Какаморы"
	///     Генератор событий для этого окна - <see cref="KakamoraViewModel.Behavior" />
	/// </summary>
	public class KakamoraEventWindow : UIMediator<KakamoraEventWindowView>, IBackTouchReceiver
	{
		/// <summary>
		/// Resolved once in OnInitialize and read by every handler and by LateUpdate, so
		/// initialization must precede opening.
		/// </summary>
		protected KakamoraViewModel model;
		/// <summary>
		/// Holds only the per-open game subscriptions. Clear disposes them but keeps the composite
		/// usable for the next open.
		/// </summary>
		protected CompositeDisposable dispose = new CompositeDisposable();
		/// <summary>
		/// Set active while the window is open and inactive in OnClosed.
		/// </summary>
		protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			model = Context.Game.Get<KakamoraViewModel>();
			// Dispatcher ties are made once for the mediator's lifetime, unlike the game-event
			// ties in OnOpened, which are renewed on each open.
			view.Dispatcher.Tie(Brineria.Game.UIEvents.CLOSE, CloseHandler);
			view.Dispatcher.Tie(KakamoraViewEvent.OPEN, OpenCoconatHandler);
			view.Dispatcher.Tie<PlayerChallengeTask>(KakamoraViewEvent.SKIP_TASK, SkipTaskHandler);
			view.Dispatcher.Tie<PlayerChallengeTask>(KakamoraViewEvent.SPEEDUP_TASK, SpeedupTaskHandler);
			view.Dispatcher.Tie<PlayerChallengeTask>(KakamoraViewEvent.COMPLETE_TASK, CompleteTaskHandler);
			view.Dispatcher.Tie(KakamoraViewEvent.CAN_LEVELUP_REPUTATION, ReputationLevelupHandler);
			view.Dispatcher.Tie(KakamoraViewEvent.SHOW_DETAILS, ShowDetailsHandler);
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			notVisibleHud.IsActive = true;
			// Expiry of the challenge closes the window; the event argument is ignored.
			dispose.Add(Context.Game.Tie(PlayerChallengeEvent.EXPIRE, (PlayerChallenge evt) => CloseHandler()));
			// Starting or skipping a task both rebuild the task block from fresh model data.
			dispose.Add(Context.Game.Tie<PlayerChallengeEvent>(Brineria.Game.PlayerChallengeEvent.TASK_START, UpdateTaskBlock));
			dispose.Add(Context.Game.Tie<PlayerChallengeEvent>(Brineria.Game.PlayerChallengeEvent.TASK_SKIP, UpdateTaskBlock));
			// Partial and ready collection progress share one handler, which also checks whether
			// the main reward can now be exchanged.
			dispose.Add(Context.Game.Tie<ItemCollectionEntity>(CollectionEvent.PARTIAL, CollectionProgressHandler));
			dispose.Add(Context.Game.Tie<ItemCollectionEntity>(CollectionEvent.READY, CollectionProgressHandler));
			// On failure the window closes before the player-property watch and RebuildView run,
			// so no view data is filled.
			if (model.Invalidate().IsFailed)
			{
				CloseHandler();
				return;
			}

			// Any player property change re-renders the token count.
			dispose.Add(model.Player.WatchAnyProperty((sender, args) => { view.UpdateTokens(model.AvailableTokens); }));
			RebuildView();
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			// Without a challenge or timer, the time label keeps its last text.
			if (model.Challenge == null || model.Challenge.Timer == null)
				return;
			view.UpdateTime(model.Challenge.Timer.TimeLeft);
		}

		private void RebuildView()
		{
			view.SetTaskData(model.tasks);
			view.SetReputationProgress(model.KakamoraProf);
			view.KakamoraRewardInfo.SetRewardQueue(model.Behavior.GetRewardCollection());
			// Pooled buffer returned at the end of this method. It holds the collection's items
			// first, then additionalRewards; for example, 3 items plus 2 extras give 5 entries.
			DynamicArray<GameEntity> possibleRewards = DynamicArray<GameEntity>.Lazy.Get();
			ItemCollectionEntity collection = model.Behavior.GetRewardCollection();
			collection.Items.Map(possibleRewards, itemCount => (GameEntity) itemCount.Item);
			possibleRewards.AddRange(model.additionalRewards);
			view.KakamoraRewardInfo.SetAdditinoalRewards(possibleRewards);
			DynamicArray<GameEntity>.Lazy.Return(ref possibleRewards);
			view.UpdateTokens(model.AvailableTokens);
			view.KakamoraRewardInfo.SetPrice(model.GetOpenCoconatPrice());
		}

		private void CompleteTaskHandler(PlayerChallengeTask task)
		{
			// Incomplete tasks get neither the animation nor the reward.
			if (task.IsComplete == false)
			{
				return;
			}

			view.ShowTaskCompleteAnimation(task);
			model.Behavior.CollectQuestReward(task);
		}

		private void ReputationLevelupHandler()
		{
			view.ShowReputationLevelupAnimation();
			view.UpdateTokens(model.AvailableTokens);
		}

		private void SkipTaskHandler(PlayerChallengeTask task)
		{
			// The window's task list is refreshed by the TASK_SKIP subscription rather than here.
			ChallengeManager.Mono.SkipTask(task);
		}

		private void SpeedupTaskHandler(PlayerChallengeTask task)
		{
			// A task without a skip-timer contract cannot be sped up.
			var contract = task.SkipTimer;
			if (contract == null) return;

			var service = GameService.ActivePlayerService;

			// The coin price is taken at click time. On success the contract is forced using
			// task.SkipTimer, read again inside the callback.
			var coins = contract.GetCoinsPriceToForce();
			var deal = Deal.PriceOnly(new GameEntityCount(Brineria.Game.GameEntity.Coins, coins));

			new Exchange<PlayerChallengeTask>()
				.Context(task)
				.Deal(deal)
				.Success((ctx) => { service.ForceContract(task.SkipTimer, true); })
				.ResolveNew();
		}

		private void OpenCoconatHandler()
		{
			// The price comes from the behavior's token exchange deal; the outcome is handled by
			// CheckOpenCoconatSuccess.
			new Exchange<ICommerceAgent>()
				.ContextAsDeal(model.Behavior.GetTokenExchangeDeal())
				.Success(CheckOpenCoconatSuccess)
				.ResolveNew();
		}

		private void CheckOpenCoconatSuccess(ICommerceAgent commerceAgent)
		{
			// получим коллекцию со всеми призами из кокоята
			var rewardTmp = DynamicArray<GameEntityTransfer>.Lazy.Get();
			// The reward is read from the agent into a pooled buffer before the exchange reward is
			// collected.
			commerceAgent.GetReward(rewardTmp);

			int qResult = model.Behavior.CollectTokenExchangeReward(commerceAgent);
			// A negative result logs an error and skips the reward flow; the buffer is returned in
			// both cases.
			if (qResult < 0)
			{
				Debug.LogError("Can't open coconat!");
			}
			else
			{
				ShowKakamoraRewardFlow(rewardTmp);
			}

			DynamicArray<GameEntityTransfer>.Lazy.Return(ref rewardTmp);
		}

		private void ShowKakamoraRewardFlow(DynamicArray<GameEntityTransfer> rewards)
		{
			// Copied because the queued function runs later, after the pooled buffer has been
			// returned by CheckOpenCoconatSuccess.
			var rewardsTmp = new DynamicArray<GameEntityTransfer>(rewards);
			// обновим количество иконок
			view.UpdateTokens(model.AvailableTokens);
			// добавим очередь которая будет отображать magoya превью
			WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
			{
				Priority = -1000,
				Context = this,
				Func = (ctx) =>
				{
					// Only the first reward entry is shown. canGetMore is true while the main
					// reward is not yet ready, and the queue item completes when the rewards
					// window closes.
					var window = WindowService.KakamoraRewardsWindow;
					window.reward = rewardsTmp[0];
					window.canGetMore = model.IsReadyToCollectMainReward == false;
					window.ToFront().Focus();
					window.Events.AddEvent(uGUIObject.EVENT_CLOSE, (uGUIObject d) => { ctx.Complete(); }, EventList.Extra.YOLO);
				}
			});
		}

		private void CollectionProgressHandler(ItemCollectionEntity collection)
		{
			// Compares each queue item's visible check mark with whether the player owns the item.
			// For example, a hidden check with HaveCount 1 triggers the open animation.
			var itemViews = view.KakamoraRewardInfo._.RewardQueue.itemViews;
			foreach (var itemRenderer in itemViews)
			{
				// hierarchival true - если визуально фиксируется что компонента включена
				bool hierarchival = UnityTools.GetActive(itemRenderer._.Check.gameObject);
				GameEntity item = (GameEntity) itemRenderer.Data;
				// quantitative true - если фиксируется что в игре объект числится
				var quantitative = item.HaveCount() > 0;
				// если результаты изменились, то запустим анимацию
				if (hierarchival != quantitative)
				{
					itemRenderer.ShowOpenAnimation();
				}
			}

			// Once the collection is complete, it is exchanged for the main reward.
			if (model.IsReadyToCollectMainReward)
			{
				ExchangeCollection();
			}
		}

		public void ExchangeCollection()
		{
			var rewardCollection = model.Behavior.GetRewardCollection();
			new Exchange<ItemCollectionEntity>()
				.ContextAsDeal(rewardCollection)
				.Success(CheckExchangeCompleteHandler)
				.ResolveNew();
		}

		private void CheckExchangeCompleteHandler(ItemCollectionEntity collection)
		{
			WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
			{
				Priority = 0,
				Context = this,
				Func = (ctx) =>
				{
					// A positive remaining time completes the queue item without showing a reward
					// and leaves the window open.
					int remainTime = GameService.ActivePlayerService.ExchangeCollection(collection);
					if (remainTime > 0)
					{
						ctx.Complete();
						return;
					}

					// On exchange, the collection's reward is animated, the queue item completes,
					// and the window closes.
					var rewardTmp = DynamicArray<GameEntityTransfer>.Lazy.Get();
					collection.GetReward(rewardTmp);
					view.ShowMainRewardAnimation(rewardTmp);
					DynamicArray<GameEntityTransfer>.Lazy.Return(ref rewardTmp);

					ctx.Complete();
					CloseHandler();
				}
			});
		}

		private void ShowDetailsHandler()
		{
			WindowService.KakamoraRewardInfoWindow.Open().ToFront();
		}


		private void UpdateTaskBlock(PlayerChallengeEvent evt)
		{
			// The model's tasks are refreshed before the view reads model.tasks.
			model.UpdateTasks();
			view.SetTaskData(model.tasks);
		}

		private void CloseHandler()
		{
			this.Close();
		}

		protected override void OnClosed()
		{
			base.OnClosed();

			// Releases the HUD ticket and disposes this open's game subscriptions.
			notVisibleHud.IsActive = false;
			dispose.Clear();
		}

		/// <summary>
		/// The back gesture closes the window just like the X button.
		/// </summary>
		public void OnBackTouched()
		{
			CloseHandler();
		}
	}
}
