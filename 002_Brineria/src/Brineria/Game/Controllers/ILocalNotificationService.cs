using System.Collections.Generic;

namespace Brineria.Game.Controllers
{
	/// <summary>
	/// Schedules and reads the platform's local notifications; each call returns a count or status.
	/// </summary>
	public interface ILocalNotificationService
	{
		int CancellAllNotifications();
		int RegisterLocalNotification(LocalNotificationVO notification);
		int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications);
	}
}
