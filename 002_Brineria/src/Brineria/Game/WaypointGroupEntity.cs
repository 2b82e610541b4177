using System.Collections.Generic;

namespace Brineria.Game
{
	/// <summary>
	/// A named group of waypoints (an interaction's points).
	/// </summary>
	public class WaypointGroupEntity
	{
		public int id;
		public string name;
		public List<ModulePointEntity> points;
	}
}
