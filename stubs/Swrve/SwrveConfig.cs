// Stand-in for the Swrve Unity SDK (analytics, push, messaging): accepts and drops, nothing reaches the network.
using System.Collections.Generic;
using SwrveUnity.Messaging;

namespace SwrveUnity
{
	public class SwrveConfig
	{
		public SwrveOrientation Orientation = SwrveOrientation.Both;
		public bool UseHttpsForContentServer;
		public bool UseHttpsForEventsServer;
		public bool PushNotificationEnabled;
		public HashSet<string> PushNotificationEvents;
		public string GCMSenderId;
		public string GCMPushNotificationTitle;
	}
}
