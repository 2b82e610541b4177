/*
 * Keeps one BuildingWaypoints per placed building, keyed by its IPlacingBuilding. An entry is
 * created when a PlacingWrapper opens or loads and destroyed when it closes; Awake subscribes to
 * these static PlacingWrapper events and OnDestroy unsubscribes. Requests for a building that is
 * not registered yet are queued, then run when its BuildingWaypoints enters the observable
 * collection. Query methods find the nearest matching points, the neighbours of a point and
 * exit/entrance pairs between buildings. Neighbouring points are recognised by comparing positions
 * on a grid of SubCellCount sub-cells per grid cell. Several queries return or fill the shared
 * lists adjacentWaypoints and WaypointBuffer, so each call overwrites what the previous one
 * returned.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Promises;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BRARIMEX.ServiceLocation;
using BRARIMEX;
using BRARIMEX.Extensions;
using CityBuilder.Grid;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Brineria.Game.Waypoints
{
    /// <summary>
    /// Менеджер перейходов npc
    /// </summary>
    [RequireEditor(typeof(WaypointManager))]
    public class WaypointManager : MonoBehaviour
    {
        /// <summary>
        /// Cached on first access of Mono through Services.Get. Awake also binds this instance as
        /// the WaypointManager service.
        /// </summary>
        protected static WaypointManager mono;
        /// <summary>
        /// Полуичть монобехавир
        /// </summary>
        public static WaypointManager Mono { get { if (mono == null) { mono = Services.Get<WaypointManager>(); } return mono; } }
        /// <summary>
        /// Static scratch list shared by FindExitAdjancentWaypoints and FindNearestEntrance. Each
        /// of them clears it before filling it.
        /// </summary>
        protected static readonly List<Waypoint> WaypointBuffer = new List<Waypoint>();

        [ViewField]
        public Dictionary<IPlacingBuilding, BuildingWaypoints> buildingWaypoints;
        /// <summary>
        /// Private source of waypointsNotifyCollection. Add and Remove change it together with
        /// buildingWaypoints, and its change event drives the pending-request queues.
        /// </summary>
        [ViewField]
        ObservableCollection<BuildingWaypoints> _waypointsObservableCollection = new ObservableCollection<BuildingWaypoints>();
        public PublicReadonlyObservableCollection<BuildingWaypoints> waypointsNotifyCollection;

        private IBuildingManager buildman;
        private GridManager gridman;
        private SceneRoadBuilder roadman;

        private void Awake()
        {

            // Created here in Awake so it already exists when Start subscribes to its change
            // event.
            waypointsNotifyCollection = new PublicReadonlyObservableCollection<BuildingWaypoints>(_waypointsObservableCollection);

            Services.Bind<WaypointManager>().ToConstant(this);

            buildingWaypoints = new Dictionary<IPlacingBuilding, BuildingWaypoints>();

            // RoadOpened and BuildingOpened both lead to OnOpened. Add ignores buildings that are
            // already registered, so a repeated open leaves the first BuildingWaypoints in place.
            PlacingWrapper.RoadOpened += OnOpened;
            PlacingWrapper.BuildingLoaded += OnLoaded;
            PlacingWrapper.BuildingOpened += OnOpened;
            PlacingWrapper.BuildingClosed += OnClosed;
        }

        private void OnLoaded(PlacingWrapper a, bool b)
        {
            // Only a load reported with the flag set is handled as an open. Any other load
            // registers nothing.
            if (b == true) { OnOpened(a); }
        }

        private void OnDestroy()
        {
            PlacingWrapper.RoadOpened -= OnOpened;
            PlacingWrapper.BuildingLoaded -= OnLoaded;
            PlacingWrapper.BuildingOpened -= OnOpened;
            PlacingWrapper.BuildingClosed -= OnClosed;
            // Disposes every entry still registered but does not remove it from the dictionary or
            // the collection.
            foreach (var waypoints in buildingWaypoints.Values)
            {
                waypoints.Dispose();
            }
        }

        private void Start()
        {
            // buildman and gridman stay null until Start has run. The position-based queries below
            // need it to have happened first.
            buildman = Services.Get<IBuildingManager>();
            gridman = Services.Get<GridManager>();
            roadman = Services.Get<SceneRoadBuilder>();
            waypointsNotifyCollection.OnCollectionChanged += waypointsNotifyCollection_OnCollectionChanged;
        }

        /// <summary>
        /// Runs when BuildingWaypoints enter the collection and drains, in FIFO order, the
        /// callbacks queued for their building by GetBuildingWaypoints or GetWaypoints. Removals
        /// carry no NewItems and return early. The emptied queue stays in waypointRequests and is
        /// reused by later requests.
        /// </summary>
        void waypointsNotifyCollection_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }

            foreach (BuildingWaypoints waypoints in e.NewItems)
            {
                Queue<Action<BuildingWaypoints>> queue;
                if (!waypointRequests.TryGetValue(waypoints.Building, out queue))
                {
                    continue;
                }

                while (queue.Count > 0)
                {
                    var callback = queue.Dequeue();
                    if (callback != null) callback(waypoints);
                }
            }
        }

        /// <summary>
        /// Number of sub-cells per grid cell along each axis. Two points count as adjacent when
        /// their sub-cells differ by exactly one along x or z. For example, with cellSize 2 the
        /// scale is 5/2 = 2.5, so x = 3.1 falls in sub-cell 7.
        /// </summary>
        private byte SubCellCount = 5;

        /// <summary>
        /// Shared result list returned by GetAdjancentWaypoints and FindExitAdjancentWaypoints. A
        /// caller must copy it before the next call refills it.
        /// </summary>
        private List<Waypoint> adjacentWaypoints = new List<Waypoint>();

        private void OnOpened(PlacingWrapper wrap)
        {
            Add(wrap);
            // After registering, every decor of every module gets its alpha component initialised.
            var modules = wrap.complexBuilding.modules;
            for (int m = 0; m < modules.Count; m++) {
                RuntimeBuildingModule module = modules[m];
                for (int i = 0; i < module.decors.Count; i++)
                {
                    Decor decor = module.decors[i];
                    ComplexBuilding.DecorInitAlphaComponent(decor.GameObject);
                }
            }
        }

        private void OnClosed(PlacingWrapper wrap)
        {
            // The waypoints are dropped first, then the building is unlinked from its neighbours.
            Remove(wrap);
            DisconnectBuilding(wrap.placingBuilding);
        }

        private void DisconnectBuilding(IPlacingBuilding building)
        {
            // Removes this building from each neighbour's Adjancent list, skipping a
            // self-reference. It then clears its own list so the links are gone in both
            // directions.
            foreach (var adj in building.Adjancent)
            {
                if (adj == building)
                {
                    continue;
                }
                adj.Adjancent.Remove(building);
            }
            building.Adjancent.Clear();
        }

        private void ConnectToBuildingsAround(IPlacingBuilding building)
        {
            var cellsOnSide = building.BuildingMovementResult.CellsOnSides;
            foreach (GridCell cell in cellsOnSide)
            {
                // Looks up the building under the centre of each side cell, which is the pivot
                // plus half a cell in x and z. With cellSize 2 the offset is (1, 0, 1).
                IPlacingBuilding build = buildman.GetByPosition(cell.Pivot + new Vector3(0.5f, 0.0f, 0.5f) * gridman.cellSize);
                if (build == null)
                {
                    continue;
                }
                // Links both ways and checks for duplicates, so running this again for the same
                // building adds nothing new.
                if (!building.Adjancent.Contains(build))
                {
                    building.Adjancent.Add(build);
                }
                if (!build.Adjancent.Contains(building))
                {
                    build.Adjancent.Add(building);
                }
            }
        }

        /// <summary>
        /// Добавить фрагмент в обработку точек перехода
        /// </summary>
        /// <param name="w"></param>
        public void Add(PlacingWrapper w)
        {
            // A null wrapper, or a building that already has an entry, is ignored.
            if (w == null)
                return;
            if (buildingWaypoints.ContainsKey(w.placingBuilding))
                return;

            var waypoints = new BuildingWaypoints(w.placingBuilding, w);
            buildingWaypoints.Add(w.placingBuilding, waypoints);
            // The dictionary entry is added first, so callbacks run by the collection-changed
            // handler can already look the building up.
            _waypointsObservableCollection.Add(waypoints);
        }

        private void Remove(PlacingWrapper w)
        {
            BuildingWaypoints waypoints;
            if (w == null || !buildingWaypoints.TryGetValue(w.placingBuilding, out waypoints))
                return;
            // The entry is removed from the lookup and the collection before its points are
            // destroyed and disposed.
            buildingWaypoints.Remove(w.placingBuilding);
            _waypointsObservableCollection.Remove(waypoints);

            waypoints.DestroyWaypoints();
            waypoints.Dispose();
        }

        /// <summary>
        /// Найти точки интереса вокруг выхода
        /// </summary>
        /// <param name="exit"></param>
        /// <param name="layerCode"></param>
        /// <returns></returns>
        private List<Waypoint> FindExitAdjancentWaypoints(Waypoint exit, WaypointsLayerCode layerCode)
        {
            // Starts from the exit's own linked points. It then adds entrances of neighbouring
            // buildings that sit exactly one sub-cell away from the exit, horizontally or
            // vertically.
            adjacentWaypoints.Clear();

            if (exit.adjancent != null)
            {
                adjacentWaypoints.AddRange(exit.adjancent);
            }

            IPlacingBuilding build = buildman.GetByPosition(exit.position);
            if (build != null)
            {
                int cs = gridman.cellSize;
                // Scale from world units to sub-cells. Floor keeps negative coordinates in the
                // sub-cell below.
                float m = (float)SubCellCount / cs;
                float x = Mathf.Floor(exit.position.x * m);
                float y = Mathf.Floor(exit.position.z * m);
                for (int i = 0, count = build.Adjancent.Count; i < count; i++)
                {
                    IPlacingBuilding b = (IPlacingBuilding)build.Adjancent[i];
                    BuildingWaypoints bw = buildingWaypoints.TryGet(b);
                    // Neighbours without an entry, or whose waypoints cannot be wandered,
                    // contribute nothing.
                    if (bw == null || !bw.CanBeWandered)
                    {
                        continue;
                    }
                    // Cleared for each neighbour because GetWaypoints fills the buffer it is
                    // given.
                    WaypointBuffer.Clear();
                    bw.GetWaypoints(layerCode, WaypointType.Entrance, WaypointBuffer);
                    for (int j = 0, entranceCount = WaypointBuffer.Count; j < entranceCount; j++)
                    {
                        Waypoint point = WaypointBuffer[j];
                        float px = Mathf.Abs(Mathf.Floor(point.position.x * m) - x);
                        float py = Mathf.Abs(Mathf.Floor(point.position.z * m) - y);
                        // Keeps only a step of one along exactly one axis. Example with m = 2.5:
                        // an exit at (3.1, 1.0) is sub-cell (7, 2). An entrance at (3.5, 1.1) is
                        // (8, 2), giving px = 1 and py = 0, so it is added. One at (3.5, 1.3) is
                        // (8, 3), a diagonal step, so it is rejected.
                        if ((Math.Abs(px - 1f) < 0.01f && Math.Abs(py) < 0.01f) || (Math.Abs(px) < 0.01f && Math.Abs(py - 1f) < 0.01f))
                        {
                            adjacentWaypoints.Add(point);
                        }
                    }
                }
                // Cleared again after the loop so the static buffer keeps no points from this
                // search.
                WaypointBuffer.Clear();
            }
            return adjacentWaypoints;
        }

        /// <summary>
        /// Получить список соседних точек для точки интереса
        /// </summary>
        /// <param name="waypoint"></param>
        /// <returns></returns>
        public List<Waypoint> GetAdjancentWaypoints(Waypoint waypoint)
        {
            return GetAdjancentWaypoints(waypoint, waypoint.Layer);
        }

        /// <summary>
        /// Получить список соседних точек для точки интереса в определенном слое
        /// </summary>
        /// <param name="waypoint"></param>
        /// <param name="allowedLayers"></param>
        /// <returns></returns>
        public List<Waypoint> GetAdjancentWaypoints(Waypoint waypoint, WaypointsLayerCode allowedLayers)
        {
            // Exit points use the spatial search across buildings. Every other point only filters
            // its linked list.
            if ((waypoint.Type & WaypointType.Exit) != 0)
            {
                return FindExitAdjancentWaypoints(waypoint, allowedLayers);
            }

            adjacentWaypoints.Clear();
            // Keeps only linked points that can still be wandered, meaning they are not disposed
            // and their owner allows it.
            adjacentWaypoints.AddRange(waypoint.adjancent.Where(it => it.CanBeWandered));

            return adjacentWaypoints;
        }

        /// <summary>
        /// Найти ближайшую точку интереса с заданными флагами
        /// </summary>
        /// <param name="placingBuilding"> в центре поиска здание </param>
        /// <param name="pos"> в центре поиска позиция</param>
        /// <param name="layerCode"> слой для поиска</param>
        /// <param name="mask"> типы точек для поиска</param>
        /// <param name="prohibitedMask"> тип точек для исключения</param>
        /// <param name="test"> дополнительный фильтр</param>
        /// <returns></returns>
        public Waypoint FindNearestWaypoint(IPlacingBuilding placingBuilding, Vector3 pos, WaypointsLayerCode layerCode, WaypointType mask, WaypointType prohibitedMask, Predicate<Waypoint> test = null)
        {
            // Returns null when the building is null or has no entry. The caller's test runs
            // before the type masks.
            if (placingBuilding == null) return null;
            BuildingWaypoints waypointsOfBuilding = buildingWaypoints.TryGet(placingBuilding);
            if (waypointsOfBuilding == null) return null;

            List<Waypoint> waypoints = waypointsOfBuilding.GetWaypoints(layerCode);
            Waypoint closest = null;
            float closestDist = float.MaxValue;
            for (int i = 0, count = waypoints.Count; i < count; i++)
            {
                var w = waypoints[i];
                if (test != null && !test(w))
                {
                    continue;
                }

                if (!WaypointTest(w, mask, prohibitedMask))
                {
                    continue;
                }

                float dist = Vector3.Magnitude(w.position - pos);
                // Uses strict less-than, so on equal distances the point found first in the layer
                // list wins.
                if (closest == null || dist < closestDist)
                {
                    closestDist = dist;
                    closest = w;
                }
            }

            return closest;
        }

        /// <summary>
        /// Prefers the building under the position when it has a wanderable point matching the
        /// masks. Otherwise it asks the building manager for the nearest building by cell that
        /// passes the same check. If none is found, the inner overload receives null and returns
        /// null.
        /// </summary>
        public Waypoint FindNearestWaypoint(Vector3 position, WaypointsLayerCode layerCode, WaypointType mask, WaypointType prohibitedMask)
        {
            IPlacingBuilding build = buildman.GetByPosition(position);
            if (build != null)
            {
                BuildingWaypoints waypointsOfBuilding;
                this.buildingWaypoints.TryGetValue(build, out waypointsOfBuilding);
                bool canTravelTo = CanTravelTo(waypointsOfBuilding, layerCode, mask, prohibitedMask);
                if (!canTravelTo)
                {
                    build = null;
                }
            }

            if (build == null)
            {
                build = buildman.FindNearestByCell(position, (CityBuilder.Buildings.Data.IPlacingBuilding building) =>
                {
                    BuildingWaypoints waypointsOfBuilding;
                    this.buildingWaypoints.TryGetValue(building, out waypointsOfBuilding);
                    return CanTravelTo(waypointsOfBuilding, layerCode, mask, prohibitedMask);
                });
            }

            return FindNearestWaypoint(build, position, layerCode, mask, prohibitedMask);
        }


        /// <summary>
        /// True only when the building is registered and can be wandered, and its layer list holds
        /// at least one point passing WaypointTest.
        /// </summary>
        private static bool CanTravelTo(BuildingWaypoints waypointsOfBuilding, WaypointsLayerCode layerCode, WaypointType mask, WaypointType prohibitedMask)
        {
            if (waypointsOfBuilding == null) return false;
            if (!waypointsOfBuilding.CanBeWandered) return false;
            List<Waypoint> waypoints = waypointsOfBuilding.GetWaypoints(layerCode);
            if (waypoints.IsNullOrEmpty()) return false;
            if (waypoints.Any(x => WaypointTest(x, mask, prohibitedMask)) == false) return false;
            return true;
        }

        private static bool WaypointTest(Waypoint waypoint, WaypointType mask, WaypointType prohibitedMask)
        {
            if (!waypoint.CanBeWandered) return false;
            // A mask of 0 accepts any type and a prohibited mask of 0 excludes nothing. Example:
            // with mask Entrance|Exit and prohibited Portal, a point typed Entrance|Portal is
            // rejected.
            if (mask != 0 && (waypoint.Type & mask) == 0) return false;
            if (prohibitedMask != 0 && (waypoint.Type & prohibitedMask) != 0) return false;
            return true;
        }

        public Waypoint FindEntranceForExit(Waypoint exit, List<Waypoint> entrances)
        {
            Waypoint match = null;
            int cellsize = gridman.cellSize;
            // The int cast truncates toward zero when turning world coordinates into sub-cell
            // indices.
            Vector2 exitPos = new Vector2((int)(exit.position.x / cellsize * SubCellCount), (int)(exit.position.z / cellsize * SubCellCount));
            for (int i = 0; i < entrances.Count; i++)
            {
                Waypoint e = entrances[i];
                if (!e.CanBeWandered)
                {
                    continue;
                }
                Vector2 e_pos = new Vector2((int)(e.position.x / cellsize * SubCellCount), (int)(e.position.z / cellsize * SubCellCount));
                Vector2 diff = e_pos - exitPos;

                // Returns the first wanderable entrance, in list order, that lies exactly one
                // sub-cell away along one axis. This is not necessarily the closest such entrance.
                if (Mathf.Abs(diff.x) == 1 && Mathf.Abs(diff.y) == 0 ||
                    Mathf.Abs(diff.x) == 0 && Mathf.Abs(diff.y) == 1)
                {
                    match = e;
                    break;
                }
            }
            return match;
        }

        /// <summary>
        /// Найти ближайшую точку входа в здание
        /// </summary>
        /// <param name="exit"></param>
        /// <param name="trail"></param>
        /// <param name="travelLayer"></param>
        /// <returns></returns>
        public Waypoint FindNearestEntrance(Waypoint exit, List<Waypoint> trail, WaypointsLayerCode travelLayer)
        {
            // Uses the exit owner's building when it has one, otherwise the building under the
            // exit's position.
            IPlacingBuilding build = exit.Owner.Building ?? buildman.GetByPosition(exit.position);
            BuildingWaypoints ow = buildingWaypoints.TryGet(build);
            if (ow == null)
                return null;

            Waypoint closest = null;
            Waypoint prev = null;
            float closestDist = float.MaxValue;
            float prevDist = float.MaxValue;

            // The buffer is cleared before this fill.
            WaypointBuffer.Clear();
            ow.GetWaypoints(travelLayer, WaypointType.Entrance, WaypointBuffer);
            for (int i = 0, count = WaypointBuffer.Count; i < count; i++)
            {
                var wp = WaypointBuffer[i];
                if (!wp.CanBeWandered)
                {
                    continue;
                }

                float dist = Vector3.SqrMagnitude(wp.position - exit.position);
                // Entrances already in the trail are tracked separately. A fresh entrance is
                // returned if any exists, and the nearest visited one is the fallback. Example:
                // fresh at squared distance 9 and visited at 1 gives the fresh one.
                if (trail.Contains(wp))
                {
                    if (dist < prevDist)
                    {
                        prevDist = dist;
                        prev = wp;
                    }
                }
                else if(dist < closestDist)
                {
                    closestDist = dist;
                    closest = wp;
                }
            }
            // Null when the building has no wanderable entrance on this layer.
            return closest ?? prev;
        }

        /// <summary>
        /// Найти связующие точки между двух вершин
        /// </summary>
        /// <param name="n0"></param>
        /// <param name="n1"></param>
        /// <param name="layerCode"></param>
        /// <returns></returns>
        public List<Waypoint> FindConnectionWaypoints(INode n0, INode n1, WaypointsLayerCode layerCode)
        {
            List<Waypoint> list = new List<Waypoint>();
            Waypoint ex, ent;
            // Both nodes must be registered buildings; the dictionary indexer throws
            // KeyNotFoundException otherwise.
            List<Waypoint> exits = buildingWaypoints[(IPlacingBuilding)n0].GetWaypoints(layerCode, WaypointType.Exit);
            List<Waypoint> entrances = buildingWaypoints[(IPlacingBuilding)n1].GetWaypoints(layerCode, WaypointType.Entrance);
            // The result is either empty or holds exactly two points, the first wanderable exit of
            // n0 that has a matching entrance of n1, followed by that entrance.
            for (int i = 0; i < exits.Count; i++)
            {
                ex = exits[i];
                if (!ex.CanBeWandered)
                {
                    continue;
                }
                ent = FindEntranceForExit(ex, entrances);
                if (ent != null)
                {
                    list.Add(ex);
                    list.Add(ent);
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// Получить обработчик зданий
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public BuildingWaypoints GetBuildingWaypoints(IPlacingBuilding b)
        {
            BuildingWaypoints bw;
            // Null when the building has no entry.
            buildingWaypoints.TryGetValue(b, out bw);
            return bw;
        }

        public void GetBuildingWaypoints(IPlacingBuilding b, Action<BuildingWaypoints> callback)
        {
            // Runs the callback at once when registered. Otherwise it is queued and runs once,
            // when the building's BuildingWaypoints is added.
            if (buildingWaypoints.ContainsKey(b))
            {
                callback(buildingWaypoints[b]);
            }
            else
            {
                Queue<Action<BuildingWaypoints>> actions;
                if (!waypointRequests.TryGetValue(b, out actions))
                {
                    waypointRequests.Add(b, actions = new Queue<Action<BuildingWaypoints>>());
                }
                actions.Enqueue(callback);
            }
        }

        /// <summary>
        /// Pending callbacks per building, filled by both request methods and drained by the
        /// collection-changed handler.
        /// </summary>
        private Dictionary<IPlacingBuilding, Queue<Action<BuildingWaypoints>>> waypointRequests = new Dictionary<IPlacingBuilding, Queue<Action<BuildingWaypoints>>>();

        public IPromise<BuildingWaypoints> GetWaypoints(IPlacingBuilding b)
        {
            Deferred<BuildingWaypoints> deferred = new Deferred<BuildingWaypoints>();

            // Resolved immediately when the building is registered. Otherwise the promise stays
            // pending until Add registers the building, then resolves, or rejects if the handler
            // passes null.
            if (buildingWaypoints.ContainsKey(b))
            {
                deferred.Resolve(buildingWaypoints[b]);
            }
            else
            {
                Queue<Action<BuildingWaypoints>> actions;
                if (!waypointRequests.TryGetValue(b, out actions))
                {
                    waypointRequests.Add(b, actions = new Queue<Action<BuildingWaypoints>>());
                }
                actions.Enqueue(waypoints =>
                {
                    if (waypoints == null)
                    {
                        deferred.Reject("Building was loaded but there were no waypoints");
                        return;
                    }
                    deferred.Resolve(waypoints);
                });
            }

            return deferred;
        }

        /// <summary>
        /// Найти ближайшую точку интереса
        /// </summary>
        /// <param name="center"></param>
        /// <param name="waypoints"></param>
        /// <returns></returns>
        public static Waypoint FindNearestWaypoint(Waypoint center, IList<Waypoint> waypoints)
        {
            // Static, so it does not use the registered buildings. Points without linked
            // neighbours are skipped, and null is returned when none remain.
            float minDist = float.MaxValue;
            Waypoint closest = null;
            foreach (Waypoint w in waypoints)
            {
                if (w.adjancent.IsNullOrEmpty())
                    continue;

                float d = Vector3.Distance(center.position, w.position);
                if (d < minDist)
                {
                    minDist = d;
                    closest = w;
                }
            }

            return closest;
        }

        /// <summary>
        /// Проверить точки интереса здания на существование
        /// </summary>
        /// <param name="placingBuilding"></param> Здание для проверки
        /// <param name="waypointsLayer"></param> Слой для проверки точек
        /// <param name="types"></param> Типы для включения
        /// <param name="excludes"></param> Типы для исключения
        /// <returns></returns>
        public bool HasWaypointsOfLayer(IPlacingBuilding placingBuilding, WaypointsLayerCode waypointsLayer, WaypointType types, WaypointType excludes)
        {
            // This local hides the buildingWaypoints field for the rest of the method.
            BuildingWaypoints buildingWaypoints = GetBuildingWaypoints(placingBuilding);
            if (buildingWaypoints == null)
            {
                return false;
            }

            // The layer code, cast to int, is the key into the per-layer lists.
            List<Waypoint> wp = buildingWaypoints.Waypoints.TryGet((int)waypointsLayer);
            if (wp.IsNullOrEmpty())
            {
                return false;
            }

            // Unlike WaypointTest, this loop does not check CanBeWandered. Disposed points, and
            // points of buildings that cannot be wandered, still count as present.
            for (int i = 0; i < wp.Count; i++)
            {
                Waypoint waypoint = wp[i];
                if (types != 0 && (waypoint.Type & types) == 0)
                {
                    continue;
                }
                if (excludes != 0 && (waypoint.Type & excludes) != 0)
                {
                    continue;
                }
                return true;
            }

            return false;
        }
    }
}
