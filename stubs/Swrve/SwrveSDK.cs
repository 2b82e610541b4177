// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using System;
using System.Collections.Generic;
using SwrveUnity.Messaging;
using SwrveUnity.ResourceManager;

namespace SwrveUnity
{
	/// <summary>
	/// Events, user updates and purchases are dropped. No resources or messages ever arrive, so
	/// the callbacks and listeners are kept but never called.
	/// </summary>
	public class SwrveSDK
	{
		public SwrveResourceManager ResourceManager { get; private set; }
		public ISwrveCustomButtonListener GlobalCustomButtonListener;
		public Action ResourcesUpdatedCallback;
		public ISwrvePushNotificationListener PushNotificationListener;
		public ISwrveMessageListener GlobalMessageListener;

		public string UserId { get; private set; }

		internal void Init(int appId, string apiKey, SwrveConfig config)
		{
			ResourceManager = new SwrveResourceManager();
			UserId = Guid.NewGuid().ToString();
		}

		public bool NamedEvent(string name, Dictionary<string, string> payload = null)
		{
			return false;
		}

		public bool UserUpdate(Dictionary<string, string> attributes)
		{
			return false;
		}

		public bool CurrencyGiven(string givenCurrency, double amount)
		{
			return false;
		}

		public bool Purchase(string item, string currency, int cost, int quantity)
		{
			return false;
		}

		public void IapGooglePlay(string productId, double productPrice, string currency, IapRewards rewards, string purchaseData, string dataSignature)
		{
		}
	}
}
