/*
 * Adds convenience overloads over BuildingWaypoints.GetWaypoints that accept a null instance: the
 * void forms then do nothing, and the list-returning forms return a new empty list. Passing
 * WaypointType.None for types or excludes means no filter on that side. The flag-based forms
 * search every stored layer that shares a bit with the requested code.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Wrappers;
using UnityEngine;

namespace Brineria.Game.Waypoints {
    public static class BuildingWaypointsExtensions {
        
        public static void GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer, IList<Waypoint> retVal) {
            if (instance != null) {
                instance.GetWaypoints(layer, WaypointType.None, WaypointType.None, retVal);
            }
        }

        public static void GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer, WaypointType types, IList<Waypoint> retVal) {
            if (instance != null) {
                instance.GetWaypoints(layer, types, WaypointType.None, retVal);
            }
        }

        public static List<Waypoint> GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer) {
            return GetWaypoints(instance, layer, WaypointType.None, WaypointType.None);
        }

        public static List<Waypoint> GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer, WaypointType types) {
            return GetWaypoints(instance, layer, types, WaypointType.None);
        }

        public static List<Waypoint> GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer, WaypointType types, WaypointType excludes) {
            var retVal = new List<Waypoint>();
            if (instance != null) {
                instance.GetWaypoints(layer, types, excludes, retVal);
            }
            return retVal;
        }

        /// <summary>
        /// This predicate form looks up the exact layer key instead of matching layers as a bit
        /// mask, and a null match returns every waypoint in that layer.
        /// </summary>
        public static List<Waypoint> GetWaypoints(this BuildingWaypoints instance, WaypointsLayerCode layer, Predicate<Waypoint> match) {
            var retVal = new List<Waypoint>();
            if (instance != null) {
                instance.GetWaypoints(layer, match, retVal);
            }
            return retVal;
        }

    }
}
