using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brineria.Game.Events;
using Brineria.Game.LocalNotifications;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using SwrveUnity;
using UnityEngine;

namespace Brineria.Game.Controllers
{
	public class ReceivedLocalNotificationVO
	{
		[UsedImplicitly]
		public DateTime fireData;
		[UsedImplicitly]
		public string message;
		[UsedImplicitly]
		public string title;
		public IDictionary extra;
	}
	
	public class LocalNotificationVO: ReceivedLocalNotificationVO
	{
		public LocalNotificationInterval repeatInterval;
		public int priority;

		public override string ToString()
		{
			string str = string.Format("Notification: {0}:{1} fireTime: {2} priority: {3} every:{4}", title, message, fireData.ToString(System.Globalization.CultureInfo.InvariantCulture), priority, repeatInterval);
			if (extra != null)
			{
				using (var writer = BRARIMEX.IO.MemoryWriter.Get())
				{
					{
						writer.Write(' ');
						foreach (var key in extra.Keys)
						{
							writer.Write(key);
							writer.Write(':');
							writer.Write(extra[key]);
							writer.Write(' ');
						}
					}

					str += writer.ToString();
				}
			}
			return str;
		}
	}
	
	public class LocalNotificationsController : IInjectable, IEventInjection, IService
	{
		protected ILocalNotificationService service;
		protected SwrveService swrve;
		protected SettingsService settings;

		protected TimeSpan prevSessionTime;
		protected BRARIMEX.Collections.DynamicArray<ItemCollectionEntity> availableCollections;

		public LocalNotificationsController()
		{
			availableCollections = new BRARIMEX.Collections.DynamicArray<ItemCollectionEntity>();
		}

		protected ILocalNotificationService Service
		{
			get { return service ?? (service = CreateService()); }
		}

		public DateTime SessinStartTime { get; set; }

		public bool IsAvailable
		{
			get
			{
				if (!settings.CanReciveLocalNotifications)
				{
					return false;
				}

				if (!settings.NotificationsEnabled)
				{
					return false;
				}

				return true;
			}
		}

		public void Inject(IContext context)
		{
			context.AutoWire(ref swrve);
			context.AutoWire(ref settings);
		}

		public void InjectEvents(IEventDispatcher dispatcher)
		{
			dispatcher.Tie(SessionEvent.START, OnSessinStart);
			dispatcher.Tie<ItemCollectionEntity>(CollectionEvent.READY, OnCollectionReady);
			dispatcher.Tie(PlayerEvents.SWITCH, Validate);
            dispatcher.Tie(DateOfBirthEvent.VERIFY_SUCCESS, Validate);

			Runtime.Main.OnPause += OnPause;
			Runtime.Main.OnUpdate += OnUpdate;
		}

		public void Validate()
		{
			availableCollections.Clear();

			if (IsAvailable)
			{
				OnUpdate();
			}

			CancelAllLocalNotifications();
		}

		private void OnUpdate()
		{
			if (!IsAvailable)
			{
				return;
			}

			var notifications = BRARIMEX.Collections.DynamicArray<ReceivedLocalNotificationVO>.Lazy.Get();
			Service.GetLocalNotifications(notifications);
			for (int i = 0; i < notifications.size; i++)
			{
				var notification = notifications.array[i];
				if (notification == null)
				{
					continue;
				}
				DispatchEvent("player.notification.local.receive", notification);
			}
			BRARIMEX.Collections.DynamicArray<ReceivedLocalNotificationVO>.Lazy.Return(ref notifications);
		}

		private void OnCollectionReady(ItemCollectionEntity itemCollectionEntity)
		{
			availableCollections.Add(itemCollectionEntity);
		}

		private void DispatchEvent(string playerNotificationLocalReceive, ReceivedLocalNotificationVO notification)
		{
			var result = ToStringDictionary(notification.extra);
			swrve.Event(playerNotificationLocalReceive, result);
		}

		private void OnSessinStart()
		{
			SessinStartTime = DateTime.Now;
		}

		private void OnPause(bool pause)
		{
			if (!IsAvailable)
			{
				return;
			}
			CancelAllLocalNotifications();
			if (pause)
			{
				RegisterNotifications();
				prevSessionTime = GameTime.UnixTime();
			}
		}

		protected ILocalNotificationService CreateService()
		{
#if UNITY_EDITOR
			return new DummyLocalNotificationsService();
#else
			return new AndroidLocalNotificationsServiceImpl();
#endif
		}

		private void CancelAllLocalNotifications()
		{
			Service.CancellAllNotifications();
		}
		
		private void RegisterNotifications()
		{
			if (!IsAvailable)
			{
				return;
			}

			var player = GameService.ActivePlayerService;
			if (player == null)
			{
				return;
			}

			using (var notifications = BRARIMEX.Collections.DynamicArray<LocalNotificationVO>.Get())
			{
				FillNotifications(notifications);
				availableCollections.Clear();
				using (var indexesBuffer = BRARIMEX.Collections.DynamicArray<int>.Lazy.Get())
				{
					FixNightTime(notifications);
					GroupNotifications(notifications, indexesBuffer);
					for (int i = 0; i < indexesBuffer.size; i++)
					{
						var notification = notifications[indexesBuffer.array[i]];
						DispatchEvent("player.notification.local.setup", notification);
						Service.RegisterLocalNotification(notification);
					}
				}
			}
		}

		private void FillNotifications(BRARIMEX.Collections.DynamicArray<LocalNotificationVO> notifications)
		{
			var player = GameService.ActivePlayerService;
			if (player == null)
			{
				return;
			}

			LocalNotificationsCollector.Mono.PlayerService = player;
			LocalNotificationsCollector.Mono.PrevSessionTime = prevSessionTime;
			LocalNotificationsCollector.Mono.SessinStartTime = SessinStartTime;
			LocalNotificationsCollector.Mono.AvailableCollections = availableCollections;

			LocalNotificationsCollector.Mono.FillNotifications(notifications);
		}

		private void FixNightTime(BRARIMEX.Collections.DynamicArray<LocalNotificationVO> notifications)
		{
			for (int i = 0; i < notifications.size; i++)
			{
				var notification = notifications.array[i];
				var timeSpan = notification.fireData.TimeOfDay;
				if (timeSpan.TotalHours > 22)
				{
					notification.fireData = notification.fireData.AddHours(33 - timeSpan.TotalHours);
				}
				else if (timeSpan.TotalHours < 9)
				{
					notification.fireData = notification.fireData.AddHours(9 - timeSpan.TotalHours);
				}
			}
		}

		private void GroupNotifications(BRARIMEX.Collections.DynamicArray<LocalNotificationVO> notifications, BRARIMEX.Collections.DynamicArray<int> indexesBuffer)
		{
			var groups = new Dictionary<int, int>();
			for (int i = 0; i < notifications.size; i++)
			{
				var replacement = notifications.array[i];
				var timeSpan = replacement.fireData - DateTime.Now;
				int key = (int) ((timeSpan.TotalMinutes + 1)/60);
				if (groups.ContainsKey(key))
				{
					var existance = notifications[groups[key]];
					if (replacement.priority < existance.priority)
					{
						groups[key] = i;
					}
					else if (replacement.priority == existance.priority)
					{
						if (UnityEngine.Random.value > 0.5f)
						{
							groups[key] = i;
						}
					}
				}
				else
				{
					groups[key] = i;
				}
			}
			foreach (var value in groups.Values)
			{
				indexesBuffer.Add(value);
			}
		}

		private Dictionary<string, string> ToStringDictionary(IDictionary extra)
		{
			var result = new Dictionary<string, string>();
			if (extra == null)
			{
				return result;
			}
			foreach (var key in extra.Keys)
			{
				var value = extra[key];
				result[key.ToString()] = value != null ? value.ToString() : null;
			}
			return result;
		}
	}
}
