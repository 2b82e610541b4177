/*
 * Queues HUD notifiers so only one is shown at a time. Initialize resolves five notifier views by
 * name, initializes each and ties their REQUIRE and COMPLETE events to this controller. A REQUIRE
 * adds the notifier unless it is already waiting, then shows the head of the queue if nothing is
 * showing. A COMPLETE clears the showing flag and shows the next waiting notifier.
 */
using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using System.Collections.Generic;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class NotificatorsController : UILinksStore
	{
		/// <summary>
		/// Holds notifiers waiting to be shown. The one on screen has already been dequeued.
		/// </summary>
		public Queue<INotifier> queue = new Queue<INotifier>();

		/// <summary>
		/// True from ProcessQueue until some notifier emits COMPLETE.
		/// </summary>
		private bool isShowing;

		public INotifier AchievementsNotificator
		{
			get
			{
				return RequireView<AchievementsNotifier>("achievements-notificator", null);
			}
		}

		public INotifier GiftByTheSeaNotificator
		{
			get
			{
				return RequireView<GiftByTheSeaNorifier>("gift-by-the-sea-notificator", null);
			}
		}

		public INotifier MauiChallengeNotificator
		{
			get
			{
				return RequireView<MauiChallengeNotifier>("maui-challenge-notificator", null);
			}
		}

		public INotifier KakamoraNotificator
		{
			get
			{
				return RequireView<KakamoraNotifier>("kakamora-notificator", null);
			}
		}

		public INotifier PetCollectionNotificator
		{
			get
			{
				return RequireView<PetCollectionNotifier>("pet-progress-notificator", null);
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			RegisterNotifier(AchievementsNotificator);
			RegisterNotifier(GiftByTheSeaNotificator);
			RegisterNotifier(MauiChallengeNotificator);
			RegisterNotifier(KakamoraNotificator);
			RegisterNotifier(PetCollectionNotificator);
		}

		private void CompleteHandler(INotifier notifier)
		{
			// Which notifier completed is not checked; any COMPLETE frees the slot.
			isShowing = false;
			bool hasQueued = queue.Count > 0;
			if (hasQueued)
			{
				ProcessQueue();
			}
		}

		private void RequireShowHandler(INotifier notifier)
		{
			// A notifier is queued at most once while it waits. Example: A shows, then B queues;
			// if A asks again while on screen, it queues behind B.
			bool notQueued = !queue.Contains(notifier);
			if (notQueued)
			{
				queue.Enqueue(notifier);
			}
			// Shows at once only when no notice is on screen; otherwise it waits for a
			// completion.
			bool notShowing = !isShowing;
			if (notShowing)
			{
				ProcessQueue();
			}
		}

		private void RegisterNotifier(INotifier notifier)
		{
			// Each notifier is initialized here, before its events are tied.
			notifier.Initialize();
			notifier.Dispatcher.Tie(NotifierEvents.REQUIRE, RequireShowHandler);
			notifier.Dispatcher.Tie(NotifierEvents.COMPLETE, CompleteHandler);
		}

		private void ProcessQueue()
		{
			// The queue is never empty here from these callers. RequireShowHandler always leaves
			// the notifier queued, and CompleteHandler checks the count first.
			INotifier notifier = queue.Dequeue();
			isShowing = true;
			notifier.Show();
		}
	}
}
