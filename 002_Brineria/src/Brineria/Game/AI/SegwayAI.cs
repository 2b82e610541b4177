/*
 * Moves a vehicle AI along road waypoints by repeatedly choosing a random neighbouring waypoint.
 * Update only calls Wander, which works only when wandering and not moving. Wander gathers
 * neighbours of the current waypoint, or the nearest waypoint if there is none, filters them by
 * type masks and by the owner building being a road, and asks the engine for a path. PathFinished
 * records the reached waypoint as current and adds it to a short trail that Wander uses to avoid
 * going back.
 */
using System;
using System.Collections.Generic;
using Game;
using Brineria.Game.Waypoints;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.AI {
    public class SegwayAI : VehicleAI {
        protected const WaypointType DefaultAllowedMask = WaypointType.Path;
        protected const WaypointType DefaultProhibitedMask = WaypointType.Spawn |
                                                             WaypointType.Spawn |
                                                             WaypointType.Portal |
                                                             WaypointType.WorkerInteraction |
                                                             WaypointType.ProfessionalInteracion;

        /// <summary>
        /// The trail holds the last two reached waypoints: after reaching A, B and C it is B, C.
        /// </summary>
        private const int MaxTrailSize = 2;

        protected Waypoint currentWaypoint;

        protected Waypoint CurrentWaypoint {
            get {
                // A disposed waypoint counts as none, so Wander restarts from the nearest
                // waypoint.
                return currentWaypoint == null || currentWaypoint.Disposed ? null : currentWaypoint;
            }
        }
        [SerializeField]
        [EnumFlags]
        public WaypointType travelMask = WaypointType.Path;
        [SerializeField]
        [EnumFlags]
        public WaypointType prohibitedMask = WaypointType.Spawn | 
                                             WaypointType.Spawn | 
                                             WaypointType.Portal | 
                                             WaypointType.WorkerInteraction | 
                                             WaypointType.ProfessionalInteracion;

        protected override void PathFinished(Waypoint wp) {
            base.PathFinished(wp);
            trail.Add(wp);
            if (trail.Count > MaxTrailSize) {
                trail.RemoveAt(0);
            }

            currentWaypoint = wp;
        }
        
        protected override void Update() {
            Wander();
        }

        public override void Reset() {
            base.Reset();
            currentWaypoint = null;
        }

        protected override void Wander() {
            if (!wandering || moving || engine.isTeleporting || wpman == null) return;

            var wp = CurrentWaypoint;
            var waypoints = GetAdjactentWaypoint(wp) ?? EmptyWaypointList;

            // Iterates backwards so RemoveAt does not skip elements.
            for (var i = waypoints.Count - 1; i >= 0; i--) {
                var waypoint = waypoints[i];

                var remove = false;
                // A zero mask turns its check off; otherwise a waypoint needs at least one allowed
                // type bit and no prohibited bit.
                remove |= travelMask != 0 && (travelMask & waypoint.Type) == 0;
                remove |= prohibitedMask != 0 && (prohibitedMask & waypoint.Type) != 0;
                remove |= waypoint.Owner == null || !(waypoint.Owner.Building is IPlacingRoad);
                
                if (remove) waypoints.RemoveAt(i);
            }

            // With nothing left, moving stays false and the next Update tries again.
            if (waypoints.Count == 0) return;

            // Set before SetPath so Wander returns early on later Updates while this path runs.
            moving = true;

            Waypoint newWaypoint;

            if (waypoints.Count > 1) {
                // Prefers a neighbour not in the trail; if all were visited recently, any
                // neighbour is picked.
                var rndUnused = waypoints.GetRandom(x => !trail.Contains(x));
                newWaypoint = rndUnused ?? waypoints.GetRandom();
            }
            else {
                newWaypoint = waypoints[0];
            }

            engine.SetPath(newWaypoint, WpReached, PathFinished);
        }

        /// <summary>
        /// Shared empty fallback; the filter loop never removes from it because it has no elements.
        /// </summary>
        private static readonly List<Waypoint> EmptyWaypointList = new List<Waypoint>(0);
        
        private List<Waypoint> GetAdjactentWaypoint(Waypoint current) {
            if (current == null) {
                // With no current waypoint, the nearest pedestrian-layer waypoint that passes both
                // masks is the only candidate.
                var closest = wpman.FindNearestWaypoint(_transform.position, WaypointsLayerCode.Pedestrian, travelMask, prohibitedMask);
                return closest == null ? null : new List<Waypoint>(1) {closest};
            }

            return wpman.GetAdjancentWaypoints(current);
        }
    }
}
