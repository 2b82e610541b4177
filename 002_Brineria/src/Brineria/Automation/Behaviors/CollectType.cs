namespace Brineria.Automation.Behaviors
{
	/// <summary>
	/// How a collected item leaves the scene: flying to the HUD or to its storage, or rising in
	/// place.
	/// </summary>
	public enum CollectType
	{
		FlyToHUD,
		FlyToStorage,
		RiseUp
	}
}
