/*
 * A waypoint category that carries only its unmaskedName string.
 */
namespace Brineria.Game.Waypoints
{
	public class WaypointCategory
	{
		public string unmaskedName;
	}
}
