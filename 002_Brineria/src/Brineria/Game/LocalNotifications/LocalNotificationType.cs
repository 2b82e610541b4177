namespace Brineria.Game.LocalNotifications
{
	/// <summary>
	/// What a local notification is about.
	/// </summary>
	public enum LocalNotificationType
	{
		General,
		Tutorial,
		Building,
		Craft,
		Crop,
		Tree,
		Chest,
		Collection,
		Trader,
		Pet,
		Event,
		Offer,
		Discount
	}
}
