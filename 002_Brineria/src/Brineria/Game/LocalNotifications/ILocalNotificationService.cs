using System.Collections.Generic;
using Brineria.Game.Controllers;

namespace Brineria.Game.LocalNotifications
{
	/// <summary>
	/// The device's local notifications: schedule, cancel, and read the ones received.
	/// </summary>
	public interface ILocalNotificationService
	{
		int CancellAllNotifications();
		int RegisterLocalNotification(LocalNotificationVO notification);
		int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications);
	}
}
