// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using UnityEngine;

namespace SwrveUnity
{
	public class SwrveComponent : MonoBehaviour
	{
		public bool InitialiseOnStart = true;
		public SwrveConfig Config = new SwrveConfig();

		public SwrveSDK SDK { get; private set; }

		public void Init(int appId, string apiKey)
		{
			if (SDK == null)
				SDK = new SwrveSDK();
			SDK.Init(appId, apiKey, Config);
		}
	}
}
