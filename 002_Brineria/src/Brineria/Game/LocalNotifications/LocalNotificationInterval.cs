namespace Brineria.Game.LocalNotifications
{
	/// <summary>
	/// How often a local notification repeats.
	/// </summary>
	public enum LocalNotificationInterval
	{
		None
	}
}
