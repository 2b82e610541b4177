using System;
using System.Collections.Generic;

namespace Brineria.Game.Controllers
{
	/// <summary>
	/// Keeps the scheduled notifications in memory, with no device behind them; a notification whose
	/// fire time has passed is handed out once by GetLocalNotifications.
	/// </summary>
	public class AndroidLocalNotificationsServiceImpl : ILocalNotificationService
	{
		private readonly List<LocalNotificationVO> scheduled = new List<LocalNotificationVO>();

		public int CancellAllNotifications()
		{
			int count = scheduled.Count;
			scheduled.Clear();
			return count;
		}

		public int RegisterLocalNotification(LocalNotificationVO notification)
		{
			if (notification == null)
			{
				return 0;
			}
			scheduled.Add(notification);
			return 1;
		}

		public int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications)
		{
			var now = DateTime.Now;
			int count = 0;
			for (int i = 0; i < scheduled.Count; )
			{
				var notification = scheduled[i];
				if (notification.fireData > now)
				{
					i++;
					continue;
				}
				scheduled.RemoveAt(i);
				notifications.Add(notification);
				count++;
			}
			return count;
		}
	}
}
