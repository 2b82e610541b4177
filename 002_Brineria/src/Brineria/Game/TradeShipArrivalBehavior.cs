/*
 * Moves a trade ship from its building's origin waypoint to its destination waypoint on the boat
 * layer, carrying the trader's view. Once the ship has arrived, focusing it opens the foreign
 * traders window. Initialize runs CanStart to find the trader, waypoints, attach point, speed
 * curve and speed, spawns the trader view if needed and gives it a TraderShipBehavior. It then
 * parents that view to the ship and starts the Flow coroutine. Flow resumes from FlowState: None
 * places the ship and waits for a path, Arriving drives speed along the curve to within 2 units,
 * and Arrived lets focus open the window.
 */
using System.Collections;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI.Windows.ForeignTraders;
using Brineria.Game.Waypoints;
using Brineria.IO;
using Brineria.ResourceSystem;
using Brineria.Motion;
using Promises;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game {
    public class TradeShipArrivalBehavior : AutonomousBehaviorDescription {
        protected readonly PlayerTrader playerTrader;
        protected PlayerBuilding playerBuilding;

        protected Vector3 pathStart;
        protected Vector3 pathEnd;

        protected NameAnimationCurve curve;
        protected float distance;

        protected Transform traderAttachPoint;

        protected RuntimeProfessional runtimeTrader;

        /// <summary>
        /// Cancelable handle to the Flow coroutine; Deinitialize cancels it.
        /// </summary>
        protected ICancelablePromise flowProcess;

        protected float boatSpeed;

        protected IPlacingBuilding placingBuilding;
        
        public TradeShipArrivalBehavior(RuntimeNpc runtimeNpc, PlayerTrader playerTrader, PlayerBuilding playerBuilding) : base(runtimeNpc) {
            this.playerTrader = playerTrader;
            this.playerBuilding = playerBuilding;
        }

        public FlowStateEnum FlowState { get; set; }

        /// <summary>
        /// Also used by TradeShipDepartBehavior for its own state.
        /// </summary>
        public enum FlowStateEnum {
            None,
            Arriving,
            Arrived,
        }

        public override void Initialize() {
            if (!CanStart()) {
                return;
            }

            // TrySpawnView signals failure with a negative result.
            if (!runtimeTrader.HasView) {
                var result = runtimeTrader.TrySpawnView();

                if (result < 0) {
                    Debug.LogError("Trade flow error: Failed to spawn trader");
                    return;
                }
            }
            
            // The trader's own agent is turned off so it rides on the ship's transform instead of
            // navigating.
            runtimeTrader.navMeshAgent.enabled = false;
            var traderBehavior = new TraderShipBehavior(runtimeTrader, runtimeNpc as RuntimeTransport);
            runtimeTrader.BehaviorController.SetNextBehavior(traderBehavior);
            runtimeTrader.BehaviorController.ApplyNextBehavior();

            runtimeTrader.GameObject.transform.parent = traderAttachPoint;
            runtimeTrader.GameObject.transform.localPosition = Vector3.zero;
            runtimeTrader.GameObject.transform.forward = runtimeNpc.GameObject.transform.forward;
            
            // Started last, after CanStart has set every field Flow reads.
            flowProcess = Flow().AsCancelable();
        }

        /// <summary>
        /// Fills the fields Flow needs and returns false, with a logged message, at the first
        /// missing piece. A missing attach point or curve is logged but does not stop the flow.
        /// </summary>
        protected virtual bool CanStart() {
            runtimeTrader = NpcManager.Mono.GetProfessional(playerTrader.Prof);
            if (runtimeTrader == null) return Error("NO_RUNTIME_TRADER");
            
            placingBuilding = playerBuilding.GetPlacingBuilding();
            if (placingBuilding == null) return Error("NO_PLACING_FOUND");

            var buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(placingBuilding);
            if (buildingWaypoints == null) return Error("UNABLE_TO_INITIALIZE_WAYPOINTS");

            var destionationWp = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, x => x.HasTag(GameTags.TRADE_BOAT_DESTINATION));
            if (destionationWp == null) return Error("UNABLE_TO_FIND_DESTINATION_WAYPOINT");

            pathEnd = destionationWp.position;

            var sourceWp = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, x => x.HasTag(GameTags.TRADE_BOAT_ORIGIN));
            if (sourceWp == null) return Error("UNABLE_TO_FIND_DESTINATION_WAYPOINT");

            pathStart = sourceWp.position;

            // Straight-line route length, used by Flow as the denominator of progress.
            distance = (pathEnd - pathStart).magnitude;

            traderAttachPoint = runtimeNpc.GameObject.transform.GetByName("TRADER_ATTACH_SPOT");
            if (traderAttachPoint == null) {
                Debug.LogError("Trade flow error: Unable to find attach point named TRADER_ATTACH_SPOT");
                // Falls back to the ship's root so the trader is still carried.
                traderAttachPoint = runtimeNpc.GameObject.transform;
            }
            
            curve = ConfigFile<MotionConfig>.SafeLoad().GetCurve("TRADE_SHIP_MOVEMENT");
            if (curve == null) {
                Debug.LogError("No curve for trade ship movement, consider adding one");
            }
            
            // The ship outfit's walk speed is the top speed that the curve scales.
            boatSpeed = GameData.OutfitEntities.GetByID(runtimeNpc.creatureEntity.outfitEntityID).walkSpeed;

            return true;
        }

        public override void Tick() { }

        public override void Deinitialize() {
            flowProcess?.TryCancel();
        }

        public override bool FocusOverriden() {
            return true;
        }

        public override void ProcessFocus() {
            base.ProcessFocus();

            // The window opens only once the ship has arrived; earlier focus does nothing extra
            // here.
            if (FlowState == FlowStateEnum.Arrived) {
                OpenTradeWindow();
            }
        }

        protected void OpenTradeWindow() {
            // Resolves the trader entity from the professional ID. The window opens only for a
            // trader location in the active city that does not live there.
            var traderEntity = GameData.Traders.GetByKey2(runtimeTrader.model.ProfId);
            var playerTrader = traderEntity == null ? null : GameService.ActivePlayer.Traders.GetTrader(traderEntity);

            if (playerTrader != null) {
                var location = playerTrader.GetTraderLocation(GameService.ActivePlayer.City.ID);
                if (location != null && !location.LivesHere) {
                    var window = WindowService.ForeignTradersWindow;
                    if (window != null) {
                        window.InitWindow(location);
                        FocusService.Mono.UI.Attach(FocusService.ContextWindowKey, window);
                    }
                }
            }
        }

        protected virtual IEnumerator Flow() {
            if (FlowState == FlowStateEnum.None) {
                AlphaComponent.Begin(runtimeNpc.GameObject, 0, 0);
                AlphaComponent.Begin(runtimeTrader.GameObject, 0, 0);
                
                runtimeNpc.GameObject.transform.position = pathStart;
                runtimeNpc.GameObject.transform.forward = (pathEnd - pathStart);
                
                // Disable and enable agent to refresh its position.
                runtimeNpc.navMeshAgent.enabled = true;
                runtimeNpc.navMeshAgent.enabled = false;
                runtimeNpc.navMeshAgent.enabled = true;

                // Waits frame by frame until the re-enabled agent is active and on the NavMesh,
                // which SetDestination needs.
                while (!runtimeNpc.navMeshAgent.isActiveAndEnabled || ! runtimeNpc.navMeshAgent.isOnNavMesh) {
                    yield return null;
                }
                
                runtimeNpc.navMeshAgent.SetDestination(pathEnd);
                AlphaComponent.Begin(runtimeNpc.GameObject, 1, 1);
                AlphaComponent.Begin(runtimeTrader.GameObject, 1, 1);
                
                // wait till path complete is calculated
                while (runtimeNpc.navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete || !runtimeNpc.navMeshAgent.hasPath) {
                    yield return null;
                }

                // Set only after a complete path exists, so the distance loop reads a real
                // remainingDistance.
                FlowState = FlowStateEnum.Arriving;
            }

            // Each stage checks FlowState, so a flow started in Arriving or Arrived skips the
            // earlier stages.
            if (FlowState == FlowStateEnum.Arriving) {
                if (curve == null) {
                    // Without a curve the agent keeps its current speed.
                    while (runtimeNpc.navMeshAgent.remainingDistance > 2f) {
                        yield return null;
                    }
                }
                else {
                    while (runtimeNpc.navMeshAgent.remainingDistance > 2f) {
                        // Progress runs from 0 at the start toward 1 at the end: with distance 50
                        // and 40 left it is 0.2, so speed is curve(0.2) times boatSpeed.
                        var pos = 1 - runtimeNpc.navMeshAgent.remainingDistance / distance;
                        runtimeNpc.navMeshAgent.speed = curve.curve.Evaluate(pos) * boatSpeed;
                        yield return null;
                    }
                }

                // Turns the trader to its outfit's idle heading over 0.3 and waits for that to
                // finish.
                yield return runtimeTrader.GameObject.transform.SetHorizontalEuler(GameData.OutfitEntities.GetByID(runtimeTrader.creatureEntity.outfitEntityID).idleEuler, 0.3f);
                
                FlowState = FlowStateEnum.Arrived;
            }

            // Opens the window at once when the ship is focused, or when the state is Arrived and
            // the trader is focused.
            if (FlowState == FlowStateEnum.Arrived && runtimeTrader.Focuser.IsFocused || runtimeNpc.Focuser.IsFocused) {
                OpenTradeWindow();
            }
        }

        /// <summary>
        /// Jumps straight to the end pose: the ship is at pathEnd, faces along the route and has
        /// its agent off, and the trader turns to idle without waiting.
        /// </summary>
        public void SetArrived() {
            runtimeNpc.navMeshAgent.enabled = false;
            runtimeNpc.GameObject.transform.position = pathEnd;
            runtimeNpc.GameObject.transform.forward = (pathEnd - pathStart);
            runtimeNpc.navMeshAgent.enabled = false;

            if (runtimeTrader.GameObject != null) {
                runtimeTrader.GameObject.transform.SetHorizontalEuler(GameData.OutfitEntities.GetByID(runtimeTrader.creatureEntity.outfitEntityID).idleEuler, 0.3f).AsPromise();
            }
        }

        /// <summary>
        /// Logs and returns false, so CanStart can return it in one line.
        /// </summary>
        protected bool Error(string message) {
            Debug.LogError(message);
            return false;
        }
    }
}
