/*
 * Keeps a traffic controller at each X or T junction road cell and flips all of them together
 * between the Across and Along phases on a timer. Start registers roads that are already placed,
 * then roads added later. Each road gets two callbacks: an index watch that adds or drops its
 * controller as the road type changes, and a hidden callback that drops it on hiding and restores
 * it on unhiding. CanPass reads a cell's current phase to decide whether a mover may enter that
 * crossing.
 */
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria.IO;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.AI {

    /// <summary>
    /// Phase holder for one junction cell: road is the road that registered it and state is its
    /// current phase.
    /// </summary>
    public class TrafficController {
        public IPlacingRoad road;
        public TrafficControllerState state;
    }

    public class TrafficControlService : MonoBehaviour {

        /// <summary>
        /// Seconds accumulated since the last phase flip, reset to zero on each flip.
        /// </summary>
        private float timePassed;
        public float switchTime = 10.0f;
        /// <summary>
        /// Count of registered controllers, raised on each add and lowered only on a successful
        /// remove, so it follows controllers.Count.
        /// </summary>
        public int N;

        /// <summary>
        /// Keyed by junction cell; adds are guarded by ContainsKey, so a cell holds at most one
        /// controller.
        /// </summary>
        private Dictionary<GridCell, TrafficController> controllers = new Dictionary<GridCell, TrafficController>();

        private RoadSettingConfig roadConfig {
            get { return ConfigService.RoadsConfig; }
        }

        private IBuildingManager buildman;

        private void Awake() {
            Services.Bind<TrafficControlService>().ToConstant(this);
        }

        private void Start() {
            buildman = Services.Get<IBuildingManager>();

            foreach (IPlacingBuilding building in buildman.PlacedBuildings) {
                ProcessItem(building);
            }

            // Only added items are registered here; removals in the collection are ignored by this
            // handler.
            buildman.PlacedBuildings.OnCollectionChanged += (a, b) => {
                if (b.NewItems == null) {
                    return;
                }

                foreach (IPlacingBuilding o in b.NewItems) {
                    ProcessItem(o);
                }
            };
        }

        private void Update() {
            timePassed += Time.deltaTime;

            // Example: with switchTime 10 at 60 fps, about 600 frames pass before one flip, and
            // any time past 10 seconds is dropped by the reset.
            if (timePassed < switchTime) {
                return;
            }

            timePassed = 0.0f;

            foreach (KeyValuePair<GridCell, TrafficController> pair in controllers) {
                pair.Value.state = pair.Value.state == TrafficControllerState.Across
                    ? TrafficControllerState.Along
                    : TrafficControllerState.Across;
            }
        }

        private void ProcessItem(IPlacingBuilding item) {
            if (!(item is IPlacingRoad)) {
                return;
            }

            var road = (IPlacingRoad) item;

            // Recomputes the road type from the index: a non-junction type drops any controller at
            // the cell, and a junction type adds one only if the cell has none.
            PlacingRoadWatch.RoadIndex(road, (r, y) => {
                RoadType type = roadConfig.GetRoadTypeByIndex(((IPlacingRoad) r).RoadIndex);
                
                GridCell cell = road.RoadPosition;
                
                bool containsKey = controllers.ContainsKey(cell);

                if (type != RoadType.Xroad && type != RoadType.Ttype) {
                    if (controllers.Remove(cell)) {
                        N--;
                    }
                    return;
                }

                if (containsKey) {
                    return;
                }

                controllers.Add(cell, new TrafficController {road = road});
                N++;
            }, true);

            road.Hidden((o, e) => {
                var pb = o as IPlacingBuilding;
                GridCell cell = GridCell.FromPosition(pb.Position);
                // Hiding removes the controller and unhiding adds it again for an X or T junction
                // cell that has none yet.
                if (pb.Hidden) {
                    if (controllers.Remove(cell)) {
                        N--;
                    }
                    return;
                }

                RoadType type = roadConfig.GetRoadTypeByIndex(road.RoadIndex);
                if (controllers.ContainsKey(cell) || (type != RoadType.Xroad && type != RoadType.Ttype)) {
                    return;
                }

                controllers.Add(cell, new TrafficController {road = road});
                N++;
            });
        }

        public bool IsCrossing(GridCell cell) {
            return controllers.ContainsKey(cell);
        }

        public bool CanPass(GridCell crossing, GridCell from) {
            TrafficController controller;

            // Cells without a controller never block a mover.
            if (!controllers.TryGetValue(crossing, out controller)) {
                return true;
            }

            GridCell dir = from;

            // Only the X difference is used. Example: for crossing (5,5), a mover from (4,5) gives
            // 1 and needs Along, while one from (5,4) gives 0 and needs Across.
            float dist = new Vector2(crossing.X - dir.X, crossing.Y - dir.Y).x;

            if (Mathf.Abs(dist) > 0.0f) {
                if (controller.state != TrafficControllerState.Along) {
                    return false;
                }
            } else if (controller.state != TrafficControllerState.Across) {
                return false;
            }

            return true;
        }
    }
}
