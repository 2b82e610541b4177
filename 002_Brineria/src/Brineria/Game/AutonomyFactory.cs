/*
 * Supplies preset profiles: nested Behavior builds AutomationBehaviorSettings and Traveling builds
 * AutomationTravelSettings, and each call returns a new instance the caller can change freely.
 * Walk and run speeds are not set here, because AutonomousBehaviorDescription.Initialize
 * overwrites them from the NPC's outfit entity. That method also copies turnSpeed to the engine
 * and to the NavMeshAgent's angular speed. Fields a profile leaves unassigned keep the defaults of
 * the settings classes.
 */
using Promises;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
	using AI;
	using AI.Runtime;
	using Waypoints;

	public static class AutonomyFactory
	{
        public static class Behavior
        {
            public static AutomationBehaviorSettings Wanderer()
            {
                var behaviorSetting = new AutomationBehaviorSettings();
                // canWalk true makes AutonomyBehaviorFactory build a real behavior tree for this
                // profile.
                behaviorSetting.canWalk = true;
                behaviorSetting.canLookAround = true;
                behaviorSetting.lookAroundChance = 0.001f;
                behaviorSetting.canWave = true;

                behaviorSetting.acceleration = 6f;
                behaviorSetting.maxPossibleSpeed = 10f;
                // 720 degrees per second on the NavMeshAgent, against 30 for the boat and pet
                // profiles.
                behaviorSetting.turnSpeed = 720f;
                behaviorSetting.canActionDecor = false;

                return behaviorSetting;
            }

            public static AutomationBehaviorSettings WandererBoat()
            {
                var behaviorSetting = new AutomationBehaviorSettings();
                behaviorSetting.canWalk = true;
                behaviorSetting.canLookAround = false;

                behaviorSetting.acceleration = 6f;
                behaviorSetting.maxPossibleSpeed = 10f;
                behaviorSetting.turnSpeed = 30f;
                behaviorSetting.canActionDecor = false;

                return behaviorSetting;
            }


			public static AutomationBehaviorSettings IdlingBoat()
			{
				var behaviorSetting = new AutomationBehaviorSettings();
				// With canWalk false, AutonomyBehaviorFactory returns an empty behavior, so an NPC
				// using this profile runs no behavior tree.
				behaviorSetting.canWalk = false;
				behaviorSetting.canLookAround = false;

				behaviorSetting.acceleration = 6f;
				behaviorSetting.maxPossibleSpeed = 10f;
				behaviorSetting.turnSpeed = 30f;
				behaviorSetting.canActionDecor = false;

				return behaviorSetting;
			}

            /// <summary>
            /// Holds the same values as IdlingBoat, so a pet also gets an empty behavior from
            /// AutonomyBehaviorFactory.
            /// </summary>
            public static AutomationBehaviorSettings Pet()
            {
                var behaviorSetting = new AutomationBehaviorSettings();

                behaviorSetting.canWalk = false;
                behaviorSetting.canLookAround = false;
                behaviorSetting.acceleration = 6f;
                behaviorSetting.maxPossibleSpeed = 10f;
                behaviorSetting.turnSpeed = 30f;
                behaviorSetting.canActionDecor = false;
                
                return behaviorSetting;
            }
        }

		public static class Traveling
		{
			public static AutomationTravelSettings WanderingProfessional()
			{
				var travelSetting = new AutomationTravelSettings();

				// When GetCapitolEntity returns null, boundBuildingID falls back to 0.
				var boundBuilding = BuildingManager.GetCapitolEntity();

				travelSetting.travelsOnlyRoads = true;
				travelSetting.waypointsLayer = WaypointsLayerCode.Pedestrian;
				// Path waypoints are allowed and Portal waypoints excluded on the pedestrian
				// layer.
				travelSetting.allowedWaypointMask = WaypointType.Path;
				travelSetting.prohibitedWaypointMask = WaypointType.Portal;
				travelSetting.canTeleport = false;
				travelSetting.boundBuildingID = boundBuilding != null ? boundBuilding.ID : 0;
				travelSetting.maxDistanceFromBuilding = 60f;

				return travelSetting;
			}

			public static AutomationTravelSettings Boat()
			{
				var travelSetting = new AutomationTravelSettings();

				travelSetting.waypointsLayer = WaypointsLayerCode.Boat;
				// The flags combine with |, so both Path and Spawn waypoints are allowed; road
				// restriction, prohibited mask and bound building stay at their defaults.
				travelSetting.allowedWaypointMask = WaypointType.Path | WaypointType.Spawn;
				travelSetting.canTeleport = false;

				return travelSetting;
			}

            public static AutomationTravelSettings Animal()
            {
                var travelSetting = new AutomationTravelSettings();

                travelSetting.waypointsLayer = WaypointsLayerCode.Pedestrian;
                travelSetting.allowedWaypointMask = WaypointType.Path | WaypointType.Spawn;
                // Same masks as Boat, but on the pedestrian layer.
                travelSetting.canTeleport = false;

                return travelSetting;
            }
		}
	}
}
