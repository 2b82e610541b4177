/*
 * Plain data holder limiting travel by waypoint layer, waypoint type masks, distance from a bound
 * building, teleport permission and zones.
 */
using System.Collections.Generic;
using Brineria.Game.Waypoints;

namespace Brineria.Game {
	#region MAIN_CLASS
	public class AutomationTravelSettings {
		public bool travelsOnlyRoads = false;
		public WaypointsLayerCode waypointsLayer;
		public WaypointType allowedWaypointMask;
		public WaypointType prohibitedWaypointMask;
		public int boundBuildingID;
		public float maxDistanceFromBuilding;
		public bool canTeleport = false;
		public int lockedInZone;
		/// <summary>
		/// Both zone lists have no initializer, so they stay null until assigned.
		/// </summary>
		public List<int> allowedZones;
		public List<int> prohibitedZones;
	}
	#endregion
}
