/*
 * Builds and maintains the waypoint graph for one placed building, stored as lists grouped by
 * layer code. The graph is rebuilt when the instance is constructed. It is also rebuilt when edit
 * mode changes, when the matching wrapper finishes construction, opens or closes, and when one of
 * its decors is updated. Each rebuild runs RecalculateWaypoints, which disposes the old waypoints
 * and calls CreateWaypoints. That method collects each runtime module's named points and its decor
 * points, links portals across modules, links module exits to nearby entrances, and splits the
 * result by layer. A decor state change instead patches only that decor's waypoints inside the
 * list stored under layer key 1. The static event handlers stay hooked until Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Roads;
using Brineria.Game.Config;
using Brineria.Game.Data;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;
using ListExtensions = BRARIMEX.Extensions.ListExtensions;

namespace Brineria.Game.Waypoints {
    public class BuildingWaypoints {

        /// <summary>
        /// Waypoints per layer, keyed by the integer value of each waypoint's Layer.
        /// RecalculateWaypoints replaces it wholesale or clears it when no building data exists,
        /// and DecorStateChanged patches it in place.
        /// </summary>
        protected Dictionary<int, List<Waypoint>> waypoints;
        protected PlacingWrapper wrapper;
        protected IPlacingBuilding building;
        /// <summary>
        /// Subscription returned by building.Editing; disposing it stops the EditModeChanged
        /// callbacks.
        /// </summary>
        private IDisposable editingWatch;
        /// <summary>
        /// Kept in a field so Dispose can unsubscribe the same delegate instance; a new lambda
        /// written there would not match and would stay hooked.
        /// </summary>
        private Action<PlacingWrapper> decorUpdated;
        public BuildingWaypoints(IPlacingBuilding building, PlacingWrapper wrapper) {
            this.building = building;
            this.wrapper = wrapper;
            // Each event handler is hooked once here. The static wrapper events keep this instance
            // reachable until Dispose unhooks them.
            editingWatch = building.Editing(EditModeChanged, true);
            PlacingWrapper.BuildingConstructionFinished += OnBuildingConstructionChanged;
            PlacingWrapper.BuildingClosed += OnBuildingConstructionChanged;
            PlacingWrapper.BuildingOpened += OnBuildingConstructionChanged;
            // DecorUpdated is static and fires for every wrapper, so only updates whose
            // placingBuilding is this instance's building trigger a rebuild.
            decorUpdated = (a) => {
                if (a.placingBuilding == building) {
                    RecalculateWaypoints();
                }
            };
            PlacingWrapper.DecorUpdated += decorUpdated;
            // Builds the initial graph at once, so Waypoints and CanBeWandered hold values right
            // after construction.
            RecalculateWaypoints();
        }

        public IPlacingBuilding Building {
            get { return building; }
        }

        public PlacingWrapper Wrapper {
            get { return wrapper; }
        }

        [ViewField]
        public Dictionary<int, List<Waypoint>> Waypoints {
            get { return waypoints; }
            set { waypoints = value; }
        }

        /// <summary>
        /// Set by RecalculateWaypoints. It is true only after a rebuild that produced waypoints
        /// while not in edit mode, and only when the player building entity is open or the building
        /// is a PlacingRoad. It is false whenever CreateWaypoints returns null.
        /// </summary>
        public bool CanBeWandered { get; set; }

        private void OnBuildingConstructionChanged(PlacingWrapper placingWrapper) {
            // The construction, open and close events are static and fire for every building; the
            // reference check limits rebuilds to this instance's wrapper.
            if (wrapper != null && wrapper == placingWrapper) {
                RecalculateWaypoints();
            }
        }

        private void EditModeChanged(object source, PropertyChangedEventArgs e) {
            // This local shadows the field: the wrapper comes from the event source, not from this
            // instance.
            PlacingWrapper wrapper = (source as IPlacingBuilding).PlacingWrapper;
            if (wrapper == null) {
                return;
            }

            Promises.ICancelablePromise pendingTicket = wrapper.movementTicket;
            // While a movement ticket is still pending for a non-road source, the rebuild is
            // deferred until that ticket completes. Roads, and buildings with no pending movement,
            // rebuild immediately.
            if (pendingTicket != null && Promise.IsPending(pendingTicket) && !(source is IPlacingRoad)) {
                pendingTicket.Done(RecalculateWaypoints);
            } else {
                RecalculateWaypoints();
            }
        }

        public void RecalculateWaypoints() {
            // Disposes the previous waypoints first; the dictionary itself stays in place until it
            // is replaced or cleared below.
            DestroyWaypoints();

            // Edit mode is read once and drives both CanBeWandered and the decor point activation
            // below.
            bool isInEditMode = this.wrapper.placingBuilding.Editing;
            Dictionary<int, List<Waypoint>> createdWaypoints = CreateWaypoints();

            if (createdWaypoints == null) {
                // Clearing rather than nulling keeps the same dictionary instance, so code holding
                // a reference to it sees it empty.
                if (waypoints != null) {
                    waypoints.Clear();
                }
                CanBeWandered = false;
            } else {
                waypoints = createdWaypoints;

                CanBeWandered = !isInEditMode && (building.PlayerBuildingEntity.IsOpen || building is PlacingRoad);
            }

            ComplexBuilding complexBuilding = this.wrapper.complexBuilding;
            if (complexBuilding == null) {
                return;
            }

            for (int i = 0, max = complexBuilding.modules.Count; i < max; ++i) {
                RuntimeBuildingModule module = complexBuilding.modules[i];
                if (module == null) {
                    continue;
                }

                // Decor points are active only outside edit mode; null module slots are skipped.
                module.SetDecorPointsActive(!isInEditMode);
            }
        }

        /// <summary>
        /// Produces a default point layout in footprint-local space, where SpaceX and SpaceY are
        /// scaled by 10. For every category except Recreation it adds four corner points inset by
        /// 1, linked as the loop 0-1-3-2-0. For example, SpaceX 2 and SpaceY 3 give corners
        /// (1,0,1), (1,0,29), (19,0,1) and (19,0,29).
        /// </summary>
        private List<ModulePointEntity> GenerateWaypointData() {
            IPlacingBuilding building = this.building;
            List<ModulePointEntity> retVal = new List<ModulePointEntity>();

            if (building.BuildingEntity.Category != BuildingClass.Recreation) {
                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_0",
                    position = new UnityEngine.Vector3(1, 0, 1),
                    waypointType = WaypointType.Entrance | WaypointType.Exit,
                    adjacent = new List<string> {
                        "generated_waypoint_1",
                        "generated_waypoint_2"
                    },
                    type = ModulePointType.Waypoint
                });

                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_1",
                    position = new UnityEngine.Vector3(1, 0, building.SpaceY * 10 - 1),
                    waypointType = WaypointType.Entrance | WaypointType.Exit,
                    adjacent = new List<string> {
                        "generated_waypoint_0",
                        "generated_waypoint_3"
                    },
                    type = ModulePointType.Waypoint
                });

                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_2",
                    position = new UnityEngine.Vector3(building.SpaceX * 10 - 1, 0, 1),
                    waypointType = WaypointType.Entrance | WaypointType.Exit,
                    adjacent = new List<string> {
                        "generated_waypoint_0",
                        "generated_waypoint_3"
                    },
                    type = ModulePointType.Waypoint
                });

                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_3",
                    position = new UnityEngine.Vector3(building.SpaceX * 10 - 1, 0, building.SpaceY * 10 - 1),
                    waypointType = WaypointType.Entrance | WaypointType.Exit,
                    adjacent = new List<string> {
                        "generated_waypoint_1",
                        "generated_waypoint_2"
                    },
                    type = ModulePointType.Waypoint
                });
            }

            if (building.BuildingEntity.Category == BuildingClass.Decoration ||
                building.BuildingEntity.Category == BuildingClass.Business) {
                // Decoration and Business buildings also get a spawn point at the footprint centre
                // and an action point on the far edge; in the example these are (10,0,15) and
                // (10,0,29).
                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_spawn",
                    position = new UnityEngine.Vector3(building.SpaceX * 5, 0, building.SpaceY * 5),
                    waypointType = WaypointType.Path | WaypointType.Spawn,
                    adjacent = new List<string> {
                        "generated_waypoint_action",
                    },
                    type = ModulePointType.Waypoint
                });

                retVal.Add(new ModulePointEntity {
                    name = "generated_waypoint_action",
                    position = new UnityEngine.Vector3(building.SpaceX * 5, 0, building.SpaceY * 10 - 1),
                    waypointType = WaypointType.Entrance | WaypointType.Exit | WaypointType.Path,
                    adjacent = new List<string> {
                        "generated_waypoint_1",
                        "generated_waypoint_3",
                        "generated_waypoint_spawn"
                    },
                    type = ModulePointType.Waypoint
                });

                // Indices 1 and 3 hold corners 1 and 3, which exist here because Decoration and
                // Business are not Recreation; adding the action point to them makes those links
                // two-way.
                retVal[1].adjacent.Add("generated_waypoint_action");
                retVal[3].adjacent.Add("generated_waypoint_action");
            }

            return retVal;
        }

        /// <summary>
        /// Collects waypoints from regular and contract decors only; extra decors are not included
        /// here. Always returns 0.
        /// </summary>
        private int GenerateDecorWaypoints(RuntimeBuildingModule rtModule, IList<Waypoint> buffer) {
            GenerateWaypoints(rtModule, rtModule.decors, buffer);
            GenerateWaypoints(rtModule, rtModule.contractDecors, buffer);
            return 0;
        }

        private void GenerateWaypoints(RuntimeBuildingModule rtModule, List<Decor> decors, IList<Waypoint> buffer) {
            for (int j = 0, jMax = decors.Count; j < jMax; ++j) {
                Decor decor = decors[j];
                if (decor == null) {
                    continue;
                }
                // Removing before adding leaves this handler subscribed once per decor, even when
                // the module is rebuilt repeatedly.
                decor.OnStateChanged -= DecorStateChanged;
                decor.OnStateChanged += DecorStateChanged;
                // Plain assignment replaces any previous activity handler rather than adding to
                // it.
                decor.OnActivityChanged = DecorActivityChanged;

                decor.currentWaypoints.TryClear();

                // The decor's existing list is reused when present, otherwise a new one is
                // created; either way it goes back to the decor through SetCurrentWaypoints.
                List<Waypoint> currentWaypoints = decor.currentWaypoints ?? new List<Waypoint>();

                GetDecorWaypoints(rtModule, decor, currentWaypoints);

                decor.SetCurrentWaypoints(currentWaypoints);

                if (currentWaypoints != null) {
                    buffer.AddRange(currentWaypoints);
                }
            }
        }

        /// <summary>
        /// Creates world-space waypoints for the decor's current state and view, then links them by
        /// name. Returns -1 when there is no state or the view name is empty, 1 for state index 0,
        /// -2 when the view has no points, and 0 after adding points. Only the 0 case adds anything
        /// to buffer.
        /// </summary>
        private int GetDecorWaypoints(RuntimeBuildingModule rtModule, Decor decor, IList<Waypoint> buffer) {
            DecorStateEntity state = decor.CurrentStateEntity;

            if (state == null) {
                return -1;
            }

            if (state.index == 0) {
                return 1;
            }

            int viewIndex = decor.CurrentViewIndex;

            string view = state.GetView(viewIndex);
            if (view.IsNullOrEmpty()) {
                return -1;
            }
            WaypointGroupEntity viewWaypoint = state.GetViewWaypoint(viewIndex);
            if (viewWaypoint == null || viewWaypoint.points == null || viewWaypoint.points.Count == 0) {
                return -2;
            }

            Transform decorTransform = decor.Transform;

            var wpCollection = new Dictionary<string, Waypoint>();
            for (int i = 0, iMax = viewWaypoint.points.Count; i < iMax; ++i) {
                ModulePointEntity entity = viewWaypoint.points[i];
                // Every decor point is typed as Path before its waypoint is built, whatever type
                // the data holds.
                entity.waypointType = WaypointType.Path;
                Waypoint newWaypoint = new Waypoint(this, entity, decor, rtModule);
                buffer.Add(newWaypoint);
                wpCollection[newWaypoint.Name] = newWaypoint;
                // Converts the decor-local position and rotation to world space using the decor's
                // transform.
                newWaypoint.position = decorTransform.TransformPoint(newWaypoint.position);
                newWaypoint.rotation = decorTransform.rotation * newWaypoint.rotation;
            }

            // Linking runs as a second pass so that every point of the group exists before names
            // are resolved. The dictionary indexer is used here, so every adjacent name must match
            // a point in the same group.
            for (int i = 0, iMax = viewWaypoint.points.Count; i < iMax; ++i) {
                ModulePointEntity entity = viewWaypoint.points[i];
                for (int j = 0, jMax = entity.adjacent.Count; j < jMax; ++j) {
                    string adjacentEntityName = entity.adjacent[j];
                    wpCollection[entity.name].adjancent.Add(wpCollection[adjacentEntityName]);
                }

                Waypoint currentWp = wpCollection[entity.name];

                // Rest waypoints are optional: names not found in this group are ignored.
                if (currentWp.Group != null) {
                    for (int j = 0; j < currentWp.Entity.restWaypoints.Count; ++j) {
                        string entityName = currentWp.Entity.restWaypoints[j];
                        Waypoint adjWp = wpCollection.TryGet(entityName);
                        if (adjWp != null) {
                            currentWp.Group.AddWaypoint(adjWp);
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// A true value sets hasActivity directly. A false value recomputes it as whether any
        /// module still reports HasActivity, so one decor going idle does not clear activity held
        /// elsewhere in the building.
        /// </summary>
        private void DecorActivityChanged(Decor decor, bool value) {
            if (wrapper == null || wrapper.placingBuilding == null ||
                wrapper.placingBuilding.PlayerBuildingEntity == null) {
                return;
            }
            PlayerBuilding playerBuilding = wrapper.placingBuilding.PlayerBuildingEntity;
            if (value) {
                playerBuilding.hasActivity = true;
            } else {
                bool activity = false;
                if (wrapper.complexBuilding != null && wrapper.complexBuilding.modules != null) {
                    for (int i = 0, max = wrapper.complexBuilding.modules.Count; i < max; ++i) {
                        RuntimeBuildingModule module = wrapper.complexBuilding.modules[i];
                        if (!module.HasActivity) {
                            continue;
                        }

                        activity = true;
                        break;
                    }
                }
                playerBuilding.hasActivity = activity;
            }
        }

        /// <summary>
        /// Rebuilds only the changed decor's waypoints instead of the whole building. They are read
        /// from and written back to the list under layer key 1, and the indexer requires that key
        /// to exist.
        /// </summary>
        private void DecorStateChanged(Decor decor) {
            if (waypoints == null) {
                return;
            }
            List<Waypoint> decorWaypoints = waypoints[1];

            RuntimeBuildingModule foundModule = null;
            // The owning module is the first whose regular, contract or extra decor list contains
            // the decor; if no module does, nothing changes.
            List<RuntimeBuildingModule> modules = wrapper != null && wrapper.complexBuilding != null
                ? wrapper.complexBuilding.modules : null;
            if (modules != null) {
                for (int i = 0; i < modules.Count; ++i) {
                    RuntimeBuildingModule module = modules[i];
                    bool found = module.decors.Contains(decor);
                    found |= module.contractDecors.Contains(decor);
                    found |= module.extraDecors.Contains(decor);
                    if (!found) {
                        continue;
                    }
                    foundModule = module;
                    break;
                }
            }

            if (foundModule == null) {
                return;
            }

            List<Waypoint> currentWaypoints = decor.currentWaypoints;
            if (currentWaypoints != null) {
                // Each old waypoint is disposed, removed from the layer list and unlinked from
                // every remaining waypoint in that list, so no neighbour keeps a link to it.
                for (int i = 0, max = currentWaypoints.Count; i < max; ++i) {
                    Waypoint wp = currentWaypoints[i];
                    wp.Dispose();
                    decorWaypoints.Remove(wp);
                    for (int j = 0, jMax = decorWaypoints.Count; j < jMax; ++j) {
                        Waypoint dwp = decorWaypoints[j];
                        dwp.adjancent.Remove(wp);
                    }
                }
            }
            decor.currentWaypoints.TryClear();

            List<Waypoint> waypointList = decor.currentWaypoints ?? new List<Waypoint>();

            // The regenerated points are linked to rtModule.waypoints, the module-only list set by
            // CreateWaypointsForModule, before they are appended to the layer list.
            GetDecorWaypoints(foundModule, decor, waypointList);

            decor.SetCurrentWaypoints(waypointList);
            ConnectDecors(waypointList, foundModule.waypoints);

            decorWaypoints.AddRange(waypointList);
        }

        /// <summary>
        /// Links each decor waypoint both ways to the module waypoint that
        /// WaypointManager.FindNearestWaypoint picks. A decor point with no nearest point stays
        /// unlinked from the module.
        /// </summary>
        private void ConnectDecors(IList<Waypoint> decorPoints, IList<Waypoint> modulePoints) {
            for (int i = 0, max = decorPoints.Count; i < max; ++i) {
                Waypoint decorWp = decorPoints[i];
                Waypoint nearest = WaypointManager.FindNearestWaypoint(decorWp, modulePoints);
                if (nearest == null) {
                    continue;
                }
                nearest.adjancent.Add(decorWp);
                decorWp.adjancent.Add(nearest);
            }
        }

        /// <summary>
        /// Builds one module's waypoints in world space, stores them on rtModule.waypoints, links
        /// them by name and then adds the module's decor waypoints. In buffer, the module points
        /// come first and the decor points follow.
        /// </summary>
        void CreateWaypointsForModule(RuntimeBuildingModule rtModule, IList<Waypoint> buffer) {
            var waypoints = new List<Waypoint>();
            List<ModulePointEntity> points = rtModule.module.entity.Points;
            GameObject go = rtModule.GameObject;
            // ReferenceEquals tests for a true null reference and bypasses Unity's overloaded
            // equality. The transform check below uses Unity's == instead, so it also treats
            // destroyed objects as null.
            if (ReferenceEquals(go, null)) {
                return ;
            }

            var wpCollection = new Dictionary<string, Waypoint>();
            Transform moduleTransform = go.transform;
            for (int i = 0, max = points.Count; i < max; ++i) {
                ModulePointEntity entity = points[i];
                if (!entity.IsWaypoint) {
                    continue;
                }
                Waypoint newWaypoint = new Waypoint(this, entity, rtModule) {
                    alphaContainer = building.BuildingIconManager
                };
                // Names must be unique per module: a duplicate is logged and kept out of both the
                // list and the lookup, so links by that name resolve to the first point.
                if (!wpCollection.ContainsKey(newWaypoint.Name)) {
                    waypoints.Add(newWaypoint);
                    wpCollection.Add(newWaypoint.Name, newWaypoint);
                } else {
                    Debug.LogError("Duplicate waypoint name on module: " + rtModule.module.entity + "!");
                }

                if(moduleTransform == null) {
                    continue;
                }
                newWaypoint.position = moduleTransform.TransformPoint(newWaypoint.position);
                newWaypoint.rotation = moduleTransform.rotation * newWaypoint.rotation;
            }

            // This module-only list is what DecorStateChanged later connects rebuilt decor points
            // to.
            rtModule.waypoints = waypoints;

            buffer.AddRange(waypoints);

            foreach (KeyValuePair<string, Waypoint> pair in wpCollection) {
                Waypoint waypoint = pair.Value;
                ModulePointEntity entity = waypoint.Entity;
                List<string> adjecent = entity.adjacent;
                for (int j = 0, jMax = adjecent.Count; j < jMax; ++j) {
                    string adjacentEntityName = adjecent[j];
                    // Unknown adjacent names are skipped here, whereas GetDecorWaypoints requires
                    // every name to resolve.
                    Waypoint adjacentWaypoint = wpCollection.TryGet(adjacentEntityName);
                    if (adjacentWaypoint != null) {
                        waypoint.adjancent.Add(adjacentWaypoint);
                    }
                }

                if (waypoint.Group != null) {
                    for (int j = 0; j < waypoint.Entity.restWaypoints.Count; ++j) {
                        string entityName = waypoint.Entity.restWaypoints[j];
                        Waypoint adjWp = wpCollection.TryGet(entityName);
                        if (adjWp != null) {
                            waypoint.Group.AddWaypoint(adjWp);
                        }
                    }
                }
            }

            // Decor points are gathered in a pooled array and copied into buffer before the array
            // goes back to the pool.
            DynamicArray<Waypoint> decorPoints = DynamicArray<Waypoint>.Lazy.Get();
            GenerateDecorWaypoints(rtModule, decorPoints);
            ConnectDecors(decorPoints, waypoints);
            buffer.AddRange(decorPoints);
            DynamicArray<Waypoint>.Lazy.Return(decorPoints);
        }

        /// <summary>
        /// Always returns -1 and adds nothing. As a result, CreateWaypoints leaves the Pedestrian
        /// list empty when no module supplies one.
        /// </summary>
        int CreateGeneratedPedestrianWaypoints(PlacingWrapper placingWrapper, IList<Waypoint> result) {
            return -1;
        }

        /// <summary>
        /// Every portal waypoint gets a one-way link to every other portal across all modules, so
        /// together the links run both ways; 3 portals give 6 links.
        /// </summary>
        private void ConnectPortals(IList<Waypoint> allWaypoints) {
            DynamicArray<Waypoint> portalWaypoints = DynamicArray<Waypoint>.Lazy.Get();
            for (int i = 0; i < allWaypoints.Count; ++i) {
                Waypoint wp = allWaypoints[i];
                if ((wp.Type & WaypointType.Portal) > 0) {
                    portalWaypoints.Add(wp);
                }
            }
            for (int i = 0; i < portalWaypoints.Count; ++i) {
                Waypoint wp0 = portalWaypoints[i];
                for (int j = 0; j < portalWaypoints.Count; ++j) {
                    Waypoint wp1 = portalWaypoints[j];
                    if (wp0 != wp1) {
                        wp0.adjancent.Add(wp1);
                    }
                }
            }
            DynamicArray<Waypoint>.Lazy.Return(portalWaypoints);
        }

        /// <summary>
        /// Links each module exit one way to every module entrance closer than 1 unit. An exit at
        /// (0,0,10) and an entrance at (0,0,10.5) are 0.5 apart and get linked; points exactly 1.0
        /// apart do not, because the test is strict.
        /// </summary>
        private void ConnectModules(IList<Waypoint> allWaypoints) {
            DynamicArray<Waypoint> entwp = DynamicArray<Waypoint>.Lazy.Get();
            DynamicArray<Waypoint> exitwp = DynamicArray<Waypoint>.Lazy.Get();
            for (int i = 0, max = allWaypoints.Count; i < max; ++i) {
                Waypoint wp = allWaypoints[i];
                if ((wp.Type & WaypointType.ModuleEntrance) != WaypointType.None) {
                    entwp.Add(wp);
                }
                if ((wp.Type & WaypointType.ModuleExit) != WaypointType.None) {
                    exitwp.Add(wp);
                }
            }

            for (int i = 0, max = exitwp.Count; i < max; ++i) {
                Waypoint exit = exitwp[i];
                for (int j = 0, jMax = entwp.Count; j < jMax; ++j) {
                    Waypoint entry = entwp[j];
                    if (entry != exit && Vector3.Distance(entry.position, exit.position) < 1.0f) {
                        exit.adjancent.Add(entry);
                    }
                }
            }
            DynamicArray<Waypoint>.Lazy.Return(entwp);
            DynamicArray<Waypoint>.Lazy.Return(exitwp);
        }

        /// <summary>
        /// Groups waypoints by the integer value of their Layer and keeps input order within each
        /// layer; a layer with no waypoints gets no key.
        /// </summary>
        public Dictionary<int, List<Waypoint>> SortWaypointsByLayer(IList<Waypoint> wps) {
            var waypointsByLayer = new Dictionary<int, List<Waypoint>>();
            //Sort by layer
            for (int i = 0, max = wps.Count; i < max; ++i) {
                List<Waypoint> layerWaypoints;
                Waypoint modWp = wps[i];
                int layer = (int)modWp.Layer;
                if (!waypointsByLayer.TryGetValue(layer, out layerWaypoints)) {
                    waypointsByLayer[layer] = layerWaypoints = new List<Waypoint>();
                }
                layerWaypoints.Add(modWp);
            }
            return waypointsByLayer;
        }

        /// <summary>
        /// Returns null when there is no wrapper or complex building, which RecalculateWaypoints
        /// treats as having no waypoints. Otherwise it returns new per-layer lists. Portal and
        /// module links are made on the combined list, so they can join waypoints from different
        /// modules.
        /// </summary>
        public Dictionary<int, List<Waypoint>> CreateWaypoints() {
            DynamicArray<Waypoint> allwps = DynamicArray<Waypoint>.Lazy.Get();
            if (wrapper == null || wrapper.complexBuilding == null) {
                DynamicArray<Waypoint>.Lazy.Return(allwps);
                return null;
            }
            List<RuntimeBuildingModule> modules = wrapper.complexBuilding.modules;
            for (int i = 0, max = modules.Count; i < max; ++i) {
                RuntimeBuildingModule module = modules[i];
                CreateWaypointsForModule(module, allwps);
            }

            ConnectPortals(allwps);
            ConnectModules(allwps);

            var retVal = SortWaypointsByLayer(allwps);

            // The result always contains a Pedestrian key. A missing layer gets whatever the
            // generator produced, and an existing empty list is extended only when the generator
            // returns a non-negative code.
            if (!retVal.ContainsKey((int)WaypointsLayerCode.Pedestrian)) {
                allwps.Clear();
                CreateGeneratedPedestrianWaypoints(wrapper, allwps);
                // ToList copies the pooled contents, which must not be kept once allwps is
                // returned to the pool below.
                retVal.Add((int)WaypointsLayerCode.Pedestrian, allwps.ToList());
            } else if (retVal[(int)WaypointsLayerCode.Pedestrian].Count == 0) {
                allwps.Clear();
                if (CreateGeneratedPedestrianWaypoints(wrapper, allwps) >= 0) {
                    retVal[(int)WaypointsLayerCode.Pedestrian].AddRange(allwps);
                }
            }

            DynamicArray<Waypoint>.Lazy.Return(allwps);
            return retVal;
        }

        /// <summary>
        /// Looks up exactly one layer key and returns the first match in list order, or null when
        /// the dictionary, the layer or a match is missing.
        /// </summary>
        public Waypoint GetWaypoint(WaypointsLayerCode layer, Predicate<Waypoint> match) {
            if (waypoints == null) {
                return null;
            }
            List<Waypoint> l;
            if (!waypoints.TryGetValue((int)layer, out l)) {
                return null;
            }

            return l != null ? l.Find(match) : null;
        }

        /// <summary>
        /// Appends matches from exactly one layer key, and a null predicate accepts every waypoint.
        /// Nothing is appended when retVal, the dictionary or the layer is missing.
        /// </summary>
        public void GetWaypoints(WaypointsLayerCode layer, Predicate<Waypoint> match, IList<Waypoint> retVal) {
            if (retVal == null) {
                return;
            }
            if (waypoints == null) {
                return;
            }
            List<Waypoint> l;
            if (!waypoints.TryGetValue((int)layer, out l)) {
                return;
            }

            if (l == null) {
                return;
            }

            for (int i = 0, max = l.Count; i < max; ++i) {
                Waypoint wp = l[i];
                if (match != null && !match(wp)) {
                    continue;
                }
                retVal.Add(wp);
            }
        }

        /// <summary>
        /// Unlike the predicate overload, this one treats layer as a bit mask: every stored layer
        /// whose key shares a bit with it is searched.
        /// </summary>
        public void GetWaypoints(WaypointsLayerCode layer, WaypointType types, WaypointType excludes, IList<Waypoint> retVal) {
            if (retVal == null) {
                return;
            }
            if (waypoints == null) {
                return;
            }

            foreach (KeyValuePair<int, List<Waypoint>> pair in waypoints) {
                if ((pair.Key & (int)layer) == 0) {
                    continue;
                }

                List<Waypoint> l = pair.Value;
                if (l == null) {
                    continue;
                }

                for (int i = 0, max = l.Count; i < max; ++i) {
                    Waypoint wp = l[i];
                    // Passing None for types means no inclusion filter; otherwise a waypoint needs
                    // at least one of the given flags. Sharing any flag with excludes rejects it,
                    // so a point typed Entrance | Exit | Path is dropped by excludes Path even
                    // when types is Entrance.
                    if (types != WaypointType.None) {
                        if ((wp.Type & types) == WaypointType.None) {
                            continue;
                        }
                    }
                    if (excludes != WaypointType.None) {
                        if ((wp.Type & excludes) != WaypointType.None) {
                            continue;
                        }
                    }
                    retVal.Add(wp);
                }
            }
        }

        /// <summary>
        /// Disposes every stored waypoint, skipping null entries, but leaves the dictionary and its
        /// lists as they are; the caller replaces or clears them afterwards, as
        /// RecalculateWaypoints does.
        /// </summary>
        public void DestroyWaypoints() {
            if (waypoints == null) {
                return;
            }
            
            foreach (var kvp in waypoints) {
                int waypointCount = kvp.Value.Count;
                for (int i = 0; i < waypointCount; i++) {
                    var wp = kvp.Value[i];
                    if (wp == null) {
                        continue;
                    }
                    wp.Dispose();
                }
            }
        }

        /// <summary>
        /// Unhooks the building and wrapper events, so a discarded instance is neither kept alive
        /// nor rebuilt by them.
        /// </summary>
        public void Dispose() {
            // Only the subscriptions are released here; the stored waypoints stay until
            // DestroyWaypoints runs.
            editingWatch.Dispose();
            PlacingWrapper.BuildingConstructionFinished -= OnBuildingConstructionChanged;
            PlacingWrapper.BuildingClosed -= OnBuildingConstructionChanged;
            PlacingWrapper.BuildingOpened -= OnBuildingConstructionChanged;
            PlacingWrapper.DecorUpdated -= decorUpdated;
        }

        /// <summary>
        /// Builds standalone preview waypoints, with no owning instance, for the interaction points
        /// and previewable decor points found on the building's model, converted to world space.
        /// Returns -1 when the wrapper, its building or its complex building is missing, otherwise
        /// 0.
        /// </summary>
        public static int GetActionPreviewWaypoints(PlacingWrapper wrapper, IList<Waypoint> buffer) {
            if (wrapper == null || wrapper.placingBuilding == null || wrapper.complexBuilding == null) {
                return -1;
            }

            DynamicArray<ModelSearchResult> searchResults = DynamicArray<ModelSearchResult>.Lazy.Get();
            BuildingEntityFilter filter = BuildingEntityFilter.Lazy;
            filter.interactionFlags = InteractionFlags.InteractionsEverywhere;
            DecorTools.Mono.GetModelInteractions(filter, wrapper.placingBuilding.BuildingEntity, searchResults);
            var decorList = new List<Decor>();
            foreach (ModelSearchResult searchResult in searchResults) {
                if ((searchResult.interactionFlags & InteractionFlags.InteractionPoint) == InteractionFlags.InteractionPoint) {
                    // The runtime module is the first one whose entity is the result's module;
                    // results whose module has no runtime module here are skipped.
                    RuntimeBuildingModule rtModule = wrapper.complexBuilding.modules.FirstOrDefault(it => it.module != null && it.module.entity == searchResult.module);
                    if (rtModule != null) {
                        ModulePointEntity entity = searchResult.waypoint;
                        Waypoint wpBuffer = new Waypoint(null, entity, rtModule);
                        Transform moduleTransform = rtModule.GameObject.transform;
                        wpBuffer.position = moduleTransform.TransformPoint(entity.position);
                        wpBuffer.rotation = moduleTransform.rotation * Quaternion.Euler(entity.rotation);
                        buffer.Add(wpBuffer);
                    }
                }

                if ((searchResult.interactionFlags & InteractionFlags.DecorPoint) == InteractionFlags.DecorPoint) {
                    for (int j = 0; j < wrapper.complexBuilding.modules.Count; ++j) {
                        RuntimeBuildingModule module = wrapper.complexBuilding.modules[j];
                        if (module.module.entity != searchResult.module) {
                            continue;
                        }
                        Decor decor = module.GetDecor(searchResult.point);
                        // Each decor is handled at most once across all results. It is recorded
                        // before the preview check, so a later result for the same decor is
                        // ignored even if this result had no preview.
                        if (decor == null || decor.RuntimeDecor == null || decorList.Contains(decor)) {
                            continue;
                        }
                        decorList.Add(decor);
                        Transform decorTransform = decor.RuntimeDecor.GameObject.transform;
                        ModulePointEntity entity = searchResult.waypoint;
                        if (!entity.Interaction.Preview) {
                            continue;
                        }
                        Waypoint wpBuffer = new Waypoint(null, entity, decor, module);
                        // The scale is set to one only while transforming, so the point follows
                        // the decor's position and rotation but not its scale. A decor scaled by 2
                        // with a local point (1,0,0) gives an offset of 1, not 2. The original
                        // scale is restored right after.
                        Vector3 lScaleBuffer = decorTransform.localScale;
                        decorTransform.localScale = Vector3.one;
                        wpBuffer.position = decorTransform.TransformPoint(wpBuffer.position);
                        decorTransform.localScale = lScaleBuffer;
                        wpBuffer.rotation = decorTransform.rotation * wpBuffer.rotation;
                        buffer.Add(wpBuffer);
                    }
                }
            }
            // Returns the search results to their pool once all of them have been read.
            ModelSearchResult.Lazy.ReturnAllNotNull(ref searchResults);

            return 0;
        }

    }
}
