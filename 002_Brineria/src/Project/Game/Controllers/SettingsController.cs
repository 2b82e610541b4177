/*
 * After the date-of-birth form is submitted, queues the notifications window on Android stores
 * when settings allow local notifications. The window opens through the window queue and completes
 * its queue entry when it closes, so windows queued later wait for it.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;
using Brineria.MVCS;
using Brineria.Collections;
using Promises;
using Brineria.UI;
using Brineria.ResourceSystem;
using Brineria.Game;
using Common.Logging;
using Assets.Project.Game.UI.uGUI.Windows.NotificationsWindow;

namespace Project.Game.Controllers {

	public class SettingsController : PlayerAwareService, IApplicationContextAware {
		
		private static readonly ILog log = LogManager.GetLogger(typeof(SettingsController));
		protected Brineria.Game.Controllers.AnalyticsController analytics;
		protected SettingsService settings;

		#region Lazy Services:

		public IApplicationContext ApplicationContext {
			// The context is forwarded to the lazy window lookup, which is resolved only when the
			// queued entry runs.
			set { lazyNotifications.Context = value; }
		}
		protected LazyService< NotificationsWindow > lazyNotifications;
		#endregion

		public override void Inject(IContext context) {
			base.Inject(context);

			context.AutoWire(ref analytics);
			context.AutoWire(ref settings);
			// A missing SettingsService is only logged; OnFormSubmitted then returns early.
			if (settings == null)
				log.Error("SettingsService is null!");
		}

		public override void Extend(IContext context) {
			base.Extend(context);
			context.Tie(Brineria.Game.DateOfBirthEvent.SUBMITTED, OnFormSubmitted);
		}

		private void OnFormSubmitted() {
			if (settings == null || !settings.CanReciveLocalNotifications)
				return;

			switch (GameEnv.ApplicationStore) {
				case AppStore.GooglePlay:
				case AppStore.Amazon:
					break; // Only Android supports this.
				default:
					return; // Early exit
			}

			GameQueue queue = WindowSystem.Mono.Queue;
			GameQueueObject obj = new GameQueueObject { Priority = -10000 };

			obj.Func = (m) => {
				NotificationsWindow win = lazyNotifications.Service;
				if (win == null) {
					log.Error("Unable to find NotificationsWindow!");
					// Completing the entry even when the window is missing keeps the queue from
					// stalling.
					obj.Complete();
					return;
				}

				win.Events.AddEvent(
					Brineria.UI.uGUI.uGUIObject.EVENT_CLOSE,
					(_) => { obj.Complete(); }
				);

				win.Open();
			};

			queue.Enqueue(obj);
		}
	}
}
