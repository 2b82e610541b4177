/*
 * Notification service with no effect: cancelling and registering each return 1, and fetching
 * leaves the given list untouched and returns 0.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brineria.Game.LocalNotifications;

namespace Brineria.Game.Controllers
{
	public class DummyLocalNotificationsService: ILocalNotificationService
	{
		public int CancellAllNotifications()
		{
			return 1;
		}

		public int RegisterLocalNotification(LocalNotificationVO notification)
		{
			return 1;
		}

		public int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications)
		{
			return 0;
		}
	}
}
