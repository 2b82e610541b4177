using Brineria.Game.Analytics;

namespace Brineria.Game
{
	/// <summary>
	/// One analytics route: the event pattern it listens to, the transform it applies and the
	/// attributes it adds.
	/// </summary>
	public class RouteInfo
	{
		public string pattern;
		public string transform;
		public RouteInfoAttribute[] attributes;
	}
}
