/*
 * Keeps each registered road in a dictionary keyed by grid cell, links roads on neighbouring
 * cells, and mirrors the set into an observable collection for views. Roads enter from the
 * building manager's PlacedBuildings change events, either one at a time through AddPlacingRoad or
 * as a batch through RegisterRoads, and they leave mainly through their Hidden and Disposing
 * hooks. Roads carried by other buildings are tracked per building and rebuilt when that
 * building's pivot changes. They are dropped when the building is removed. While RoadBuildMode is
 * on, grid clicks and drags place straight roads and camera movement is blocked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using CityBuilder.Building.Editing;
using CityBuilder.Building.Editing.UI;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria;
using BRARIMEX;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using UnityEngine;

[RequireEditor(typeof (SceneRoadBuilder))]
public class SceneRoadBuilder : MonoBehaviour, INotifyPropertyChanged
{
    /// <summary>
    /// Holds the PropertyChanged subscribers and handles the RoadBuildMode notification. It is
    /// created in the constructor, so it exists before Unity calls Awake.
    /// </summary>
    protected ReactiveProxy reactive;

    private ISceneEditorSfAdaptor _sceneEditorSfAdaptor;
    private GridManager _gridManager;
    private ISceneBuildingEditor _sceneBuildingEditor;
    private IBuildingManager _buildingManager;
    private BuildingGrassTracker _buildingGrassTracker;

    /// <summary>
    /// Bitmask tested in CanPlaceRoad. A building zone passes only when the bit at its AreaPurpose
    /// index is set.
    /// </summary>
    public static readonly int RoadAllowedAreas = 654;

    [SerializeField]
    private bool _roadBuildMode = false;

    [ViewField]
    private RangeObservableCollection<IPlacingRoad> _roadObservableCollection = new RangeObservableCollection<IPlacingRoad>();

    [ViewField]
    public PublicReadonlyObservableCollection<IPlacingRoad> RoadNotifyCollection;

    // placed under the roads building so we can walk up/down and left/right
    [ViewField]
    private Dictionary<IPlacingBuilding, List<PlacingRoad>> buildingRoads = new Dictionary<IPlacingBuilding, List<PlacingRoad>>();

    /// <summary>
    /// Registry of active roads by cell. A cell holds at most one road, and neighbour lookups only
    /// see roads registered here.
    /// </summary>
    private Dictionary<GridCell, IPlacingRoad> _placingRoads;
    private Dictionary<GridCell, IPlacingRoad>.ValueCollection _placingRoadsValues;

    public RoadMaterialType roadMaterialType = RoadMaterialType.Asphalt;

    protected SceneRoadBuilder()
    {
        reactive = new ReactiveProxy(this);
    }

    #region common

    public event PropertyChangedEventHandler PropertyChanged
    {
        add { reactive.PropertyChanged += value; }
        remove { reactive.PropertyChanged -= value; }
    }

    public bool RoadBuildMode
    {
        get { return _roadBuildMode; }
        // The setter is private, so only the scene editor handlers below change the mode. The
        // change goes through SetProperty so that watchers such as the camera blocker set up in
        // Start are told.
        private set { reactive.SetProperty(ref _roadBuildMode, value, RoadBuilderPrototype.RoadBuildModeProperty); }
    }

    [ViewField]
    public Dictionary<GridCell, IPlacingRoad> placingRoads
    {
        get { return _placingRoads; }
    }

    [ViewField]
    public Dictionary<GridCell, IPlacingRoad>.ValueCollection placingRoadsValues
    {
        get { return _placingRoads.Values; }
    }

    #endregion

    private void Awake()
    {
        RoadNotifyCollection = new PublicReadonlyObservableCollection<IPlacingRoad>(_roadObservableCollection);

        // Binding in Awake lets other components resolve this builder from their Start.
        Services.Bind<SceneRoadBuilder>().ToConstant(this);
        // 700 is only the initial capacity; the dictionary grows beyond it as needed.
        _placingRoads = new Dictionary<GridCell, IPlacingRoad>(700);
        _placingRoadsValues = _placingRoads.Values;
    }
    
    void Start()
    {
        _sceneBuildingEditor = Services.Get<ISceneBuildingEditor>();
        _buildingManager = Services.Get<IBuildingManager>();
        // Clicks and drags share one handler, so a drag in road mode tries to place a road on
        // every cell it reports.
        GridRaycaster.ClickOnGrid += SceneGridClickerPressOnGrid;
        GridRaycaster.DragOnGrid += SceneGridClickerPressOnGrid;

        _gridManager = Services.Get<GridManager>();
        _buildingManager = Services.Get<IBuildingManager>();
        _buildingGrassTracker = Services.Get<BuildingGrassTracker>();

        // Every placed or removed building from now on passes through this handler, which is what
        // fills placingRoads.
        _buildingManager.PlacedBuildings.OnCollectionChanged += PlacedBuildingsOnOnCollectionChanged;

        // setting camera block
        RoadBuilderPrototype.RoadBuildModeWatch(this,
            (source, e) =>
            {
                // Camera movement is blocked exactly while RoadBuildMode is true.
                CameraControl.GlobalBlocker.SetBlock(CameraBlockFlags.Move,
                    ((SceneRoadBuilder) source).RoadBuildMode);
            }, 
            justReport:true);

        _sceneEditorSfAdaptor = Services.Get<ISceneEditorSfAdaptor>();
        // Starting road editing turns the mode on. Moving, removing, rotating, accepting and
        // cancelling all turn it off.
        _sceneEditorSfAdaptor.RoadEditingStarting += SceneEditorSfAdaptorRoadEditingStarting;
        _sceneEditorSfAdaptor.Moving += StopRoadEditing;
        _sceneEditorSfAdaptor.Removing += StopRoadEditing;
        _sceneEditorSfAdaptor.Rotating += StopRoadEditing;
        _sceneEditorSfAdaptor.AcceptingChanges += SceneEditorSfAdaptorAcceptingChanges;
        _sceneEditorSfAdaptor.EditingCanceling += SceneEditorSfAdaptorEditingCanceling;
    }

    private void PlacedBuildingsOnOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        switch (notifyCollectionChangedEventArgs.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                // Several new items are registered as one batch, so roads added together are all
                // in the dictionary before any of them looks for neighbours. A single item takes
                // the per-road path.
                if (notifyCollectionChangedEventArgs.NewItems.Count > 1)
                {
                    List<IPlacingRoad> placingRoadsBatch = new List<IPlacingRoad>(notifyCollectionChangedEventArgs.NewItems.Count);
                    foreach (var i in notifyCollectionChangedEventArgs.NewItems)
                    {
                        IPlacingBuilding placingBuilding = i as IPlacingBuilding;

                        // Items that are not buildings are ignored. Roads are buildings too, so
                        // the road test comes second and everything else gets a pivot watch.
                        if (placingBuilding == null)
                            continue;

                        var placingRoad = i as IPlacingRoad;
                        if (placingRoad != null)
                        {
                            placingRoadsBatch.Add(placingRoad);
                        }
                        else
                        {
                            //watch for building changes
                            placingBuilding.PlacementPivotPoint(BuildingPivotPointChanged);
                        }
                    }

                    #region batch road healing

                    if (placingRoadsBatch.Count > 0)
                    {
                        AddPlacingRoads(placingRoadsBatch);
                    }

                    #endregion
                }
                else
                {
                    foreach (var i in notifyCollectionChangedEventArgs.NewItems)
                    {
                        IPlacingBuilding placingBuilding = i as IPlacingBuilding;

                        if (placingBuilding == null)
                            continue;

                        var placingRoad = i as IPlacingRoad;
                        if (placingRoad != null)
                        {
                            AddPlacingRoad(placingRoad);
                        }
                        else
                        {
                            //watch for building changes
                            placingBuilding.PlacementPivotPoint(BuildingPivotPointChanged);
                        }
                    }
                }

                break;
            }

            case NotifyCollectionChangedAction.Remove:
            {
                // Roads are skipped here; their Disposing handler from SubscribeRoad unregisters
                // them. Other buildings have the roads they carried removed. Replace, Move and
                // Reset actions fall through unhandled.
                foreach (var i in notifyCollectionChangedEventArgs.OldItems)
                {
                    var placingRoad = i as IPlacingRoad;
                    if (placingRoad != null)
                        continue;

                    // remove building roads
                    RemoveBuildingRoads(i as IPlacingBuilding);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Runs when a watched building's pivot changes. It removes the roads from the old placement,
    /// then registers the building's current roads.
    /// </summary>
    private void BuildingPivotPointChanged(object source, PropertyChangedEventArgs e)
    {
        var building = source as IPlacingBuilding;
        if (building == null) return;

        RemoveBuildingRoads(building);

        #region building transforming

        var roads = building.Roads;
        // Buildings without roads are not tracked. RemoveBuildingRoads above has already dropped
        // any earlier entry, which keeps the following Dictionary.Add from throwing for a building
        // seen before.
        if (roads == null || roads.Count == 0) return;

        //track roads when building transforms
        buildingRoads.Add(building, roads);

        #endregion

        foreach (var road in roads)
        {
            AddPlacingRoad(road);
        }
    }

    /// <summary>
    /// Null and untracked buildings are ignored. For each remembered road, the cell is unregistered
    /// only if the road now registered there is part of a building, so a standalone road on that
    /// cell is left in place.
    /// </summary>
    private void RemoveBuildingRoads(IPlacingBuilding building)
    {
        if (building == null)
            return;

        List<PlacingRoad> oldBuildingRoads;
        if (!buildingRoads.TryGetValue(building, out oldBuildingRoads))
        {
            return;
        }

        buildingRoads.Remove(building);

        foreach (var buildingRoad in oldBuildingRoads)
        {
            IPlacingRoad roadFromPosition =
                placingRoads.TryGet(buildingRoad.RoadPosition);
            if (roadFromPosition != null
                && roadFromPosition.IsPartOfBuilding)
            {
                //unregister the building road raw, because EnsureRoadPositionsEmpty will
                //mark it for editing plus this road will be destroyed with the existing building
                UnregisterRoad(buildingRoad);
            }
        }
    }

    /// <summary>
    /// Returns null when the cell under pos already holds a registered road or when the building
    /// manager builds nothing. A non-persistent road is put into editing. This method does not
    /// write placingRoads; that happens in the PlacedBuildings handler.
    /// </summary>
    public IPlacingBuilding PlaceRoad(RoadType roadType,
        RoadMaterialType materialType,
        Vector3 pos,
        bool persistant,
        Action<BuildingAddingParam> editParam = null,
        bool testPlacedLazy = false)
    {
        //single lazy grid position test
        if (placingRoads.ContainsKey(GridCell.FromPosition(pos)))
            return null;

        var roadParam =
            RoadBuildProperty(roadType, materialType, pos, persistant, editParam);
        var building = _buildingManager.Build(roadParam, testPlacedLazy);
        if (building == null)
            return null;

        if (!persistant)
        {
            _sceneBuildingEditor.StartEditing(building);
        }

        return building;
    }

    /// <summary>
    /// Each position becomes a straight road through RoadLoadProperty, and all of them are built in
    /// one BuildMany call. This overload does not return the built buildings.
    /// </summary>
    public void PlaceRoads(List<Vector3> positions,
        RoadMaterialType materialType,
        bool persistant = true,
        Action<BuildingAddingParam> editParam = null)
    {
        List<BuildingAddingParam> roadBuildingAddingParams = new List<BuildingAddingParam>(positions.Count);
        for(int i = 0; i < positions.Count; i++)
        {
            roadBuildingAddingParams.Add(RoadLoadProperty(positions[i], materialType, persistant, editParam));
        }

        _buildingManager.BuildMany(roadBuildingAddingParams);
    }

    public List<IPlacingBuilding> PlaceRoads(IEnumerable<GridCell> cells,
        RoadMaterialType materialType,
        bool persistant = true,
        Action<BuildingAddingParam> editParam = null)
    {
        // batch loaded roads
        var param = cells.Select(x => RoadLoadProperty(x.Pivot, materialType, persistant, editParam));

        // Select is lazy, so RoadLoadProperty runs for each cell only while BuildMany enumerates
        // the sequence.
        return _buildingManager.BuildMany(param);
    }

    #region grid position roads

    /// <summary>
    /// Single-road path: a cell that is already registered is skipped. Otherwise the road gets its
    /// hooks, is linked to its neighbours and is recalculated. RegisterRoad recalculates it once
    /// more after the dictionary entry exists.
    /// </summary>
    private void AddPlacingRoad(IPlacingRoad placingRoad)
    {
        if (placingRoads.ContainsKey(placingRoad.RoadPosition))
            return;

        SubscribeRoad(placingRoad);

        ConnectToRoadAround(placingRoad);

        placingRoad.Recalculate();

        RegisterRoad(placingRoad);
    }

    private void AddPlacingRoads(IEnumerable<IPlacingRoad> batchPlacingRoads)
    {
        // The sequence is materialised once because it is walked here and again inside
        // RegisterRoads.
        List<IPlacingRoad> placingRoadsList = batchPlacingRoads.ToList();
        foreach (IPlacingRoad t in placingRoadsList)
        {
            IPlacingRoad newRoad = t;
            // Only roads on free cells get hooks. RegisterRoads below still writes every road into
            // its cell, and a later road replaces an earlier one on the same cell.
            if (!placingRoads.ContainsKey(newRoad.RoadPosition))
            {
                SubscribeRoad(newRoad);
            }
        }

        RegisterRoads(placingRoadsList);
    }

    /// <summary>
    /// Hiding the road unregisters it; showing it again reconnects, recalculates and re-registers
    /// it. On disposal the road is unregistered and the hidden watch is released.
    /// </summary>
    private void SubscribeRoad(IPlacingRoad placingRoad)
    {
        var hiddenWatch = placingRoad.Hidden((o, e) =>
                {
                    if ((o as IPlacingBuilding).Hidden == true)
                    {
                        UnregisterRoad(placingRoad);
                    }
                    else
                    {
                        ConnectToRoadAround(placingRoad);
                        placingRoad.Recalculate();

                        RegisterRoad(placingRoad);
                    }
                });

        placingRoad.Disposing += (source, disposing) =>
        {
            if (!disposing)
                return;

            // unregister only if the road is destroyed for the other reason than the destroy, since
            //  unregister would be called already
            if (!placingRoad.IsBeingDestroyed)
            {
                UnregisterRoad(placingRoad);
            }
            else
            {
                // The road is already being destroyed, so only its dictionary entry is removed and
                // its neighbours are not disconnected on this branch.
                placingRoads.Remove(placingRoad.RoadPosition);
            }

            hiddenWatch.Dispose();
        };
    }

    /// <summary>
    /// Checks the four orthogonal cells; for a road at (5,3) these are (6,3), (4,3), (5,4) and
    /// (5,2). A link is made only when both roads accept each other. The neighbour is put into
    /// editing, connected and recalculated, while the new road is only connected here and is
    /// recalculated by its caller.
    /// </summary>
    private void ConnectToRoadAround(IPlacingRoad placingRoad)
    {
        var roadPosition = placingRoad.RoadPosition;
        var placingCells = new List<GridCell>()
                        {
                                GridCell.Get(roadPosition.X + 1, roadPosition.Y),
                                GridCell.Get(roadPosition.X - 1, roadPosition.Y),
                                GridCell.Get(roadPosition.X, roadPosition.Y + 1),
                                GridCell.Get(roadPosition.X, roadPosition.Y - 1)
                        };
        foreach (var placingCell in placingCells)
        {
            IPlacingRoad futureRoad;
            if (!placingRoads.TryGetValue(placingCell, out futureRoad)) continue;

            // check if the road can be connected with another
            if (!futureRoad.CanConnectWith(placingRoad)) continue;
            if (!placingRoad.CanConnectWith(futureRoad)) continue;

            // start editing
            _sceneBuildingEditor.StartEditing(futureRoad);

            futureRoad.Connect(placingRoad);
            futureRoad.Recalculate();

            placingRoad.Connect(futureRoad);
        }
    }

    /// <param name="recalculate">true if connected placed building on side and bounds had to be 
    ///  recalculted</param>
    private void RegisterRoad(IPlacingRoad placingRoad, bool recalculate = true)
    {
        // register road
        placingRoads.Add(placingRoad.RoadPosition, placingRoad);

        // Dictionary.Add throws ArgumentException if the cell is already registered, so
        // AddPlacingRoad checks ContainsKey before getting here.
        if (recalculate)
        {
            placingRoad.Recalculate();
        }

        _roadObservableCollection.Add(placingRoad);
    }

    /// <summary>
    /// Works in three passes. Every road is first written into its cell so roads in the same batch
    /// can find each other, then the links are made, and finally each road is recalculated once,
    /// after all its links exist.
    /// </summary>
    private void RegisterRoads(List<IPlacingRoad> roads)
    {
        //pregister cells
        for (int i = 0; i < roads.Count; i++)
        {
            IPlacingRoad placingRoad = roads[i];

            placingRoads[placingRoad.RoadPosition] = placingRoad;
        }

        //connect
        for (int i = 0; i < roads.Count; i++)
        {
            IPlacingRoad placingRoad = roads[i];

            // Neighbours come from the road's CellsOnSides rather than the fixed four cells used
            // by ConnectToRoadAround. No neighbour is put into editing on this path.
            var sides = placingRoad.BuildingMovementResult.CellsOnSides;

            for (int j = 0; j < sides.Count; j++)
            {
                GridCell cell = sides[j];

                IPlacingRoad neighbour = placingRoads.TryGet(cell);
                // check if the road can be connected with another
                if (neighbour == null)
                    continue;

                if (!placingRoad.CanConnectWith(neighbour)) continue;
                if (!neighbour.CanConnectWith(placingRoad)) continue;

                // Both directions are linked here, and each pair inside the batch is met once from
                // each of its two roads.
                placingRoad.Connect(neighbour);
                neighbour.Connect(placingRoad);
            }
        }

        for (int i = 0; i < roads.Count; i++)
        {
            roads[i].Recalculate();
        }

        // All roads are added in one AddRange call, after every road has been recalculated.
        _roadObservableCollection.AddRange(roads);
    }

    /// <summary>
    /// Drops the cell entry first. Each connected node is then put into editing, loses its link to
    /// this road and is recalculated, and only after that is the road removed from the observable
    /// collection.
    /// </summary>
    private void UnregisterRoad(IPlacingRoad placingRoad)
    {
        placingRoads.Remove(placingRoad.RoadPosition);

        // disconnect
        for (int i = 0; i < placingRoad.Connections.Count; i++)
        {
            var roadNode = placingRoad.Connections[i] as IRoadNode;

            // Cannot start building editing, just before it, there was another editing started that didn't 
            //    finish
            _sceneBuildingEditor.StartEditing(roadNode as IPlacingBuilding);

            roadNode.RemoveConnection(placingRoad);
            roadNode.Recalculate();
        }

        _roadObservableCollection.Remove(placingRoad);
    }

    #endregion

    #region hook building manager

    /// <summary>
    /// Builds the adding parameters for one interactively placed road. It returns null when the
    /// roads config gives no asset name for the material. editParam runs last, so it can override
    /// any field set here.
    /// </summary>
    private BuildingAddingParam RoadBuildProperty(
        RoadType roadType,
        RoadMaterialType materialType,
        Vector3 pos,
        bool persistant,
        Action<BuildingAddingParam> editParam = null)
    {
        string assetName = Brineria.Game.ConfigService.RoadsConfig.GetAssetName(materialType);
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        int index = Brineria.Game.ConfigService.RoadsConfig.RoadUpgradeByType(roadType);
        if (string.IsNullOrEmpty(assetName))
        {
            Debug.Log("Unable to find asset name for road type " + roadType);
            return null;
        }

        BuildingAddingParam param = new BuildingAddingParam(assetName);

        // Runs after the building is created and sets its material, entity, NorthWest rotation and
        // position. RoadIndex is set to 1.
        param.actionAfterCreating = (building =>
                    {
                        var placingRoad = building as IPlacingRoad;
                        if (placingRoad != null)
                        {
                            placingRoad.RoadMaterialType = materialType;
                        }

                        building.BuildingEntity = Brineria.Game.GameData.Buildings[assetName];

                        building.ChangeRotation(PlacableRotation.NorthWest);
                        building.ChangePosition(pos);

                        placingRoad.RoadIndex = 1;
                    });
        param.factoryCtor = CreatePlacingRoad;
        param.persistant = persistant;
        param.testForPlacementConflicts = true;

        if (editParam != null)
        {
            editParam(param);
        }

        return param;
    }

    /// <summary>
    /// Load variant used by both PlaceRoads overloads. The road is always straight, and the created
    /// building is marked Loaded instead of being given a road index.
    /// </summary>
    private BuildingAddingParam RoadLoadProperty(Vector3 pos,
        RoadMaterialType materialType,
        bool persistant,
        Action<BuildingAddingParam> editParam = null)
    {
        string assetName = Brineria.Game.ConfigService.RoadsConfig.GetAssetName(materialType);
        if (string.IsNullOrEmpty(assetName))
        {
            return null;
        }

        int index = Brineria.Game.ConfigService.RoadsConfig.RoadUpgradeByType(RoadType.Straight);
        if (string.IsNullOrEmpty(assetName))
        {
            Debug.Log("Unable to find asset name for road type " + RoadType.Straight);
            return null;
        }

        BuildingAddingParam param = new BuildingAddingParam(assetName);

        param.actionAfterCreating = (building =>
                {
                    var placingRoad = building as IPlacingRoad;
                    if (placingRoad != null)
                    {
                        placingRoad.RoadMaterialType = materialType;
                    }

                    building.BuildingEntity = Brineria.Game.GameData.Buildings[assetName];

                    building.ChangeRotation(PlacableRotation.NorthWest);
                    building.ChangePosition(pos);

                    building.Loaded = true;
                });
        param.factoryCtor = CreatePlacingRoad;
        param.persistant = persistant;
        param.testForPlacementConflicts = true;


        if (editParam != null)
        {
            editParam(param);
        }

        return param;
    }

    /// <summary>
    /// Factory
    /// </summary>
    public static PlacingRoad CreatePlacingRoad(BuildingAddingParam param)
    {
        // Factory referenced by both parameter builders. It creates the road from the entity and
        // persistence flag carried in param.
        return new PlacingRoad(param.buildingEntity, param.persistant);
    }

    #endregion

    #region registered from parent

    private void StopRoadEditing()
    {
        RoadBuildMode = false;
    }

    private void SceneEditorSfAdaptorEditingCanceling()
    {
        RoadBuildMode = false;
    }

    private void SceneEditorSfAdaptorAcceptingChanges()
    {
        RoadBuildMode = false;
    }

    private void SceneEditorSfAdaptorRoadEditingStarting()
    {
        RoadBuildMode = true;
    }

    #endregion

    /// <summary>
    /// In road mode, snaps the hit point to its cell pivot and places a non-persistent straight
    /// road of the current roadMaterialType. Grass is recalculated only when a road was actually
    /// built.
    /// </summary>
    private void SceneGridClickerPressOnGrid(Vector3 vector)
    {
        if (RoadBuildMode)
        {
            if (CanPlaceRoad(vector))
            {
                var building = PlaceRoad(RoadType.Straight, roadMaterialType, GridCell.FromPosition(vector).Pivot, false);
                if (building != null)
                {
                    _buildingGrassTracker.FullGrassRecalculation();
                }
            }
        }
    }

    public static bool CanPlaceRoad(Vector3 vector)
    {
        return CanPlaceRoad(GridCell.FromPosition(vector));
    }

    /// <summary>
    /// A cell qualifies only when its territory is unlocked, a building zone exists there, and the
    /// zone's AreaPurpose bit is set in RoadAllowedAreas.
    /// </summary>
    public static bool CanPlaceRoad(GridCell cell)
    {
        var playerCity = GameService.Active.Player.City;
        var map = playerCity.Map;

        // Building On Territories
        // not in the locked territory
        if (playerCity.Map.IsTerritoryUnlocked(cell) == false)
            return false;

        var buildZone = map.GetBuildingZone(cell.X, cell.Y);
        if (buildZone == null) return false;

        // Shift binds tighter than &, so this reads (1 << purpose) & mask. Purpose 0 tests bit 0,
        // and purpose 3 tests the bit worth 8.
        return (1 << (int) buildZone.AreaPurpose & RoadAllowedAreas) > 0;
    }
}
