using System.Collections.Generic;
using Brineria.Game.Controllers;

namespace Brineria.Game.LocalNotifications
{
	/// <summary>
	/// Local notifications on the device. With no device here the scheduled ones are only kept
	/// in a list, and none is ever received.
	/// </summary>
	public class AndroidLocalNotificationsServiceImpl : ILocalNotificationService
	{
		protected readonly List<LocalNotificationVO> scheduled = new List<LocalNotificationVO>();

		public int CancellAllNotifications()
		{
			int count = scheduled.Count;
			scheduled.Clear();
			return count;
		}

		public int RegisterLocalNotification(LocalNotificationVO notification)
		{
			if (notification == null) return 0;
			scheduled.Add(notification);
			return 1;
		}

		public int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications)
		{
			return 0;
		}
	}
}
