/*
 * Push notification callbacks, one for receiving a notification and one for opening from it, each
 * given its data as a dictionary.
 */
using System.Collections.Generic;


namespace SwrveUnity
{
	public interface ISwrvePushNotificationListener
	{
		void OnNotificationReceived(Dictionary<string, object> notificationJson);
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}
