using Brineria.MVCS;
using Brineria.Analytics;
using Brineria.Game.IAP;

using BRARIMEX.IO;
using BRARIMEX.ServiceLocation;

using SwrveUnity;
using SwrveUnity.Messaging;
using SwrveUnity.ResourceManager;

using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

namespace Brineria.Game
{
	public class SwrveService : ISwrvePushNotificationListener, ISwrveCustomButtonListener, ISwrveMessageListener, IInitializingService, IService
	{
		public SwrveResourceManager ResourceManager => swrveSDK == null ? null : swrveSDK.ResourceManager;

		protected SwrveSDK swrveSDK;
		public SwrveService()
		{
		}

		public void AfterPropertiesSet(IContext context)
		{
			int appID;
			string apiKey;
			GetSwrveKeys(out appID, out apiKey);

			if (string.IsNullOrEmpty(apiKey)) return;

			// DO NOT :: dispose of this object after you have called Init(). Need this object for some reason
			var swrveGameObject = new GameObject("[swrve]");
			var swrveComponent = swrveGameObject.AddComponent<SwrveComponent>();
			swrveComponent.InitialiseOnStart = false;

			// apply configs to the sdk
			swrveComponent.Config = GetSwrveConfig();

			GameObject.DontDestroyOnLoad(swrveGameObject);

			swrveComponent.Init(appID, apiKey);

			// grab a reference to the proper sdk object
			swrveSDK = swrveComponent.SDK;
			swrveSDK.GlobalCustomButtonListener = this;
			swrveSDK.ResourcesUpdatedCallback = ResourcesUpdatedCallback;
			swrveSDK.PushNotificationListener = this;
			swrveSDK.GlobalMessageListener = this;

			SwrveLog.Level = SwrveLog.LogLevel.Error;
		}

		public string UserID => swrveSDK == null ? null : swrveSDK.UserId;

		public void Event(string name, Dictionary<string, string> attributes = null)
		{
			if (swrveSDK == null) return;

#if DEBUG_ANALYTICS_SWRVE
			PrintEvent(name, attributes);
#endif

			swrveSDK.NamedEvent(name, attributes);
		}
		public void User(Dictionary<string, string> attributes)
		{
			if (swrveSDK == null) return;

			swrveSDK.UserUpdate(attributes);
		}
		public void CurrencyGiven(string currency, double amount)
		{
			if (swrveSDK == null) return;

#if DEBUG_ANALYTICS_SWRVE
			PrintCurrencyGiven(currency, amount);
#endif

			swrveSDK.CurrencyGiven(currency, amount);
		}
		public void Purchase(AnalyticsItem item, AnalyticsItem price)
		{
			if (swrveSDK == null) return;

#if DEBUG_ANALYTICS_SWRVE
			PrintPurchase(item, price);
#endif

			swrveSDK.Purchase(item.name, price.name, price.quantity, item.quantity);
		}
		public void Payment(IStoreProduct product, IStoreTransaction transaction, IList<AnalyticsItem> currencies, IList<AnalyticsItem> items)
		{
			if (swrveSDK == null) return;

			var productID = product.ID;
			var currencyCode = product.CurrencyCode;

			double price;
			double.TryParse(product.Price, out price);

			var rewards = AsRewards(currencies, items);
			swrveSDK.IapGooglePlay(productID, price, currencyCode, rewards, transaction.Data, transaction.Signature);
		}

		public void SetUserYears(int years)
		{
			UnityEngine.Debug.Log("SwrveService::SetUserYears => years = " + years);
		}

		public void OnNotificationReceived(Dictionary<string, object> notificationJson)
		{
			var attributes = new Dictionary<string, string>();
			foreach (var kv in notificationJson) attributes[kv.Key] = kv.Value == null ? string.Empty : kv.Value.ToString();

			Event("player.notification.remote.receive", attributes);
		}
		public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
		{
			var attributes = new Dictionary<string, string>();
			foreach (var kv in notificationJson) attributes[kv.Key] = kv.Value == null ? string.Empty : kv.Value.ToString();

			Event("player.notification.remote.open", attributes);
		}
		public void OnAction(string customAction)
		{
			AppMessageEvent.APP_MESSAGE.Emit(customAction);
		}

		private void ResourcesUpdatedCallback()
		{
			SwrveResourceEvent.UPDATED.Emit();
		}

		private static IapRewards AsRewards(IList<AnalyticsItem> currencies, IList<AnalyticsItem> items)
		{
			var rewards = new IapRewards();
			if (currencies != null)
			{
				for (int i = 0, count = currencies.Count; i < count; i++)
				{
					var currency = currencies[i];
					rewards.AddCurrency(currency.name, currency.quantity);
				}
			}
			if (items != null)
			{
				for (int i = 0, count = items.Count; i < count; i++)
				{
					var item = items[i];
					rewards.AddItem(item.name, item.quantity);
				}
			}
			return rewards;
		}
		private static void GetSwrveKeys(out int appID, out string apiKey)
		{
			appID = 0;
			apiKey = null;

#if USE_SWRVE_PP
			appID = 0;
			apiKey = "YOUR_SWRVE_PP_API_KEY";
#elif UNITY_ANDROID || UNITY_EDITOR
			appID = 0;
			apiKey = "YOUR_SWRVE_API_KEY";
#elif UNITY_IOS
			appID = 0;
			apiKey = "YOUR_SWRVE_IOS_API_KEY";
#endif
		}

		private static SwrveConfig GetSwrveConfig()
		{
			var config = new SwrveConfig();
			config.Orientation = SwrveOrientation.Landscape;
		    config.UseHttpsForContentServer = true;
			config.UseHttpsForEventsServer = true;
			config.PushNotificationEnabled = true;
			config.PushNotificationEvents = new HashSet<string>() { "custom_event" };
			config.GCMSenderId = "YOUR_GCM_SENDER_ID";
			config.GCMPushNotificationTitle = Application.productName;
			return config;
		}

		[Conditional("DEBUG_ANALYTICS_SWRVE")]
		private static void Print(string name)
		{
			var message = "Swrve >> " + name;
		}

		[Conditional("DEBUG_ANALYTICS_SWRVE")]
		private static void PrintCurrencyGiven(string currency, double amount)
		{
			using (var h = MemoryWriter.Get())
			{
				h.Write("Swrve CurrencyGiven >> ");
				h.Write(currency); h.Write(": ");
				h.Write(amount);
			}
		}
		[Conditional("DEBUG_ANALYTICS_SWRVE")]
		private static void PrintPurchase(AnalyticsItem item, AnalyticsItem price)
		{
			using (var h = MemoryWriter.Get())
			{
				h.Write("Swrve Purchase >> ");
				h.Write(item.name); h.Write(": "); h.Write(item.quantity); h.Write(" | ");
				h.Write(price.name); h.Write(": "); h.Write(price.quantity);
			}
		}

		[Conditional("DEBUG_ANALYTICS_SWRVE")]
		private static void PrintEvent(string name, string attributes)
		{
			var message = "Swrve Event >> " + name + " " + attributes;
		}
		[Conditional("DEBUG_ANALYTICS_SWRVE")]
		private static void PrintEvent(string name, ICollection attributes)
		{
			var message = TinyJson.ToJson(attributes, true);
		}

		///
		/// ISwrveMessageListener
		///
		public void OnShow(SwrveMessageFormat format)
		{
		}

		public void OnShowing(SwrveMessageFormat format)
		{
		}

		public void OnDismiss(SwrveMessageFormat format)
		{
		}
	}
}
