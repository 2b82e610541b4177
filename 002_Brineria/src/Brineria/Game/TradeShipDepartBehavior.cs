/*
 * Sails a trade ship from wherever it stands back to its building's origin waypoint, fading the
 * ship and trader out near the end and then despawning both views. Initialize starts the Flow
 * coroutine only when CanStart succeeds. CanStart finds the trader, spawns and attaches its view
 * if it has none, and reads the origin waypoint, curve and speed. Flow enables and reroutes the
 * agent, turns the trader and waits for a complete path. It then drives speed along the curve
 * until within 2 units and finally removes the ship from the player's lazy transports.
 */
using System;
using System.Collections;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using Brineria.IO;
using Brineria.Motion;
using Promises;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game {
    public class TradeShipDepartBehavior : AutonomousBehaviorDescription {
        /// <summary>
        /// Fraction of the route left at which the fade begins: with distance 50, below 10 units.
        /// </summary>
        private const float REMAINING_DISTANCE_ALPHA_PART = 0.2f;
        /// <summary>
        /// Keeps the fade from being started again on each later frame.
        /// </summary>
        protected bool alphaStarted;
        
        protected Vector3 pathStart;
        protected Vector3 pathEnd;

        protected readonly PlayerTrader playerTrader;
        private readonly PlayerBuilding playerBuilding;

        protected RuntimeProfessional runtimeTrader;

        protected ICancelablePromise flowProcess;

        protected NameAnimationCurve curve;
        protected float boatSpeed;
        
        protected float distance;

        public TradeShipDepartBehavior(RuntimeNpc runtimeNpc, PlayerTrader playerTrader, PlayerBuilding playerBuilding) : base(runtimeNpc) {
            this.runtimeNpc = runtimeNpc;
            this.playerTrader = playerTrader;
            this.playerBuilding = playerBuilding;
        }

        /// <summary>
        /// Set to Arriving once the path is computed; nothing here sets Arrived.
        /// </summary>
        public TradeShipArrivalBehavior.FlowStateEnum FlowState { get; set; }

        public override bool FocusOverriden() {
            return true;
        }

        public override void Initialize() {
            if (!CanStart()) {
                return;
            }

            flowProcess = Flow().AsCancelable();
        }

        protected bool CanStart() {
            runtimeTrader = NpcManager.Mono.GetProfessional(playerTrader.Prof);

            if (runtimeTrader == null) {
                return Error("NO_RUNTIME_TRADER");
            }

            if (playerBuilding == null) {
                return Error("NO_PLAYER_BUILDING_PROVIDED_FOR_DEPART_FLOW");
            }

            var placing = playerBuilding.GetPlacingBuilding();

            if (placing == null) {
                return Error("UNABLE_TO_FETCH_PLACING_FROM_PLAYER_BUILDING");
            }

            // Only a freshly spawned trader view is given the ship behavior and attached; an
            // existing view is used as it is.
            if (!runtimeTrader.HasView) {
                var spawnResult = runtimeTrader.TrySpawnView();

                if (spawnResult < 0) {
                    return Error("UNABLE_TO_SPAWN_TRADER " + runtimeNpc);
                }

                runtimeTrader.navMeshAgent.enabled = false;
                var traderBehavior = new TraderShipBehavior(runtimeTrader, runtimeNpc as RuntimeTransport);
                runtimeTrader.BehaviorController.SetNextBehavior(traderBehavior);
                runtimeTrader.BehaviorController.ApplyNextBehavior();

                var attachPointTransform = runtimeNpc.GameObject.transform.GetByName("TRADER_ATTACH_SPOT");
                if (attachPointTransform == null) {
                    Debug.LogError("Trade flow error: Unable to find attach point named TRADER_ATTACH_SPOT");
                    attachPointTransform = runtimeNpc.GameObject.transform;
                }

                runtimeTrader.GameObject.transform.parent = attachPointTransform;
                runtimeTrader.GameObject.transform.localPosition = Vector3.zero;
                runtimeTrader.GameObject.transform.forward = runtimeNpc.GameObject.transform.forward;
            }

            var buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(placing);

            if (buildingWaypoints == null) {
                return Error("UNABLE_TO_INITIALIZE_WAYPOINTS");
            }
            
            var sourceWp = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, x => x.HasTag(GameTags.TRADE_BOAT_ORIGIN));
            
            if (sourceWp == null) {
                return Error("UNABLE_TO_FIND_DESTINATION_WAYPOINT");
            }

            // Starts from the ship's current position rather than a waypoint, so the route works
            // wherever the ship stands.
            pathStart = runtimeNpc.GameObject.transform.position;
            pathEnd = sourceWp.position;

            distance = (pathEnd - pathStart).magnitude;
            
            curve = ConfigFile<MotionConfig>.SafeLoad().GetCurve("TRADE_SHIP_MOVEMENT");
            if (curve == null) {
                Debug.LogError("No curve for trade ship movement, consider adding one");
            }
            
            boatSpeed = GameData.OutfitEntities.GetByID(runtimeNpc.creatureEntity.outfitEntityID).walkSpeed;

            return true;
        }

        public override void Tick() { }

        protected IEnumerator Flow() {
            runtimeNpc.navMeshAgent.enabled = true;

            // A near-zero speed is raised to 1 so the agent can move before the curve sets its
            // speed.
            if (Math.Abs(runtimeNpc.navMeshAgent.speed) < 0.1f) {
                runtimeNpc.navMeshAgent.speed = 1;
            }
            
            // Disable and enable agent to refresh its position.
            runtimeNpc.navMeshAgent.enabled = true;
            runtimeNpc.navMeshAgent.enabled = false;
            runtimeNpc.navMeshAgent.enabled = true;
            
            runtimeNpc.navMeshAgent.SetDestination(pathEnd);
            
            // Points the ship at the target first, so the trader then turns to match the ship's
            // new heading.
            runtimeNpc.GameObject.transform.forward = (pathEnd - runtimeNpc.GameObject.transform.position);
            
            // Waits until the trader has turned to the ship's heading over 0.3.
            yield return runtimeTrader.GameObject.transform.SetHorizontalEuler(runtimeNpc.GameObject.transform.eulerAngles, 0.3f);

            // wait till path complete is calculated
            while (runtimeNpc.navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete || !runtimeNpc.navMeshAgent.hasPath) {
                yield return null;
            }

            FlowState = TradeShipArrivalBehavior.FlowStateEnum.Arriving;

            while (runtimeNpc.navMeshAgent.remainingDistance > 2f) {
                // An infinite remaining distance would give progress of negative infinity, so
                // plain boatSpeed is used instead.
                if (float.IsPositiveInfinity(runtimeNpc.navMeshAgent.remainingDistance)) {
                    runtimeNpc.navMeshAgent.speed = boatSpeed;
                }
                else if (curve != null) {
                    // With distance 40 and 30 left, progress is 0.25.
                    var pos = 1 - runtimeNpc.navMeshAgent.remainingDistance / distance;
                    var l = curve.curve.Evaluate(pos);
                    runtimeNpc.navMeshAgent.speed = l * boatSpeed;
                }

                // The fade begins only once; for distance 40 that is under 8 units left.
                if (runtimeNpc.navMeshAgent.remainingDistance < REMAINING_DISTANCE_ALPHA_PART * distance && !alphaStarted) {
                    alphaStarted = true;
                    AlphaComponent.Begin(runtimeNpc.GameObject, 0, 1);
                    AlphaComponent.Begin(runtimeTrader.GameObject, 0, 1);
                }
                
                yield return null;
            }

            // Both views are despawned once within 2 units of the origin.
            runtimeNpc.TryDespawnView();
            runtimeTrader.TryDespawnView();

            // Remove the ship from lazy transports only after view is despawned from scene.
            var t = runtimeNpc as RuntimeTransport;
            if (t != null) {
                GameService.ActivePlayer.Staff.LazyTransports.Remove((t).model);
            }
        }

        protected bool Error(string message) {
            Debug.LogError(message);
            return false;
        }

        public override void Deinitialize() {
            // Stops the coroutine if the behavior ends mid-trip.
            flowProcess.TryCancel();
        }
    }
}
