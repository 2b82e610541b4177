namespace CityBuilder.Roads
{
	/// <summary>
	/// Which way traffic may pass a crossing.
	/// </summary>
	public enum TrafficControllerState
	{
		Along,
		Across
	}
}
