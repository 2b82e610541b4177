/*
 * Puts edge prefabs along asphalt roads on the sides whose neighbouring cells are free, and keeps
 * them current as buildings move or edits are cancelled. Each added road gets a RoadEdgeEntity
 * with a holder object under the road's root and is indexed in perimeterCells under every cell
 * around it, while cellWatch indexes only the cells where an edge piece currently stands.
 * RecalculateRoadEdges drops the old pieces, finds the free sides in the road's rotated frame,
 * picks side settings through RoadEdgeConfig and CellOffsetEntity.FindBest, and spawns pooled
 * prefabs. Cells a building leaves are looked up in perimeterCells, cells it enters in cellWatch,
 * and each matching entity is recalculated.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria.Game;
using Brineria.IO;
using MonobehaviorExtensions;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using UnityEngine;

// ReSharper disable once CheckNamespace
[RequireEditor(typeof(RoadEdgeService))]
public class RoadEdgeService : MonoBehaviour
{
    private IBuildingManager buildingManager;
    private BuildingDisplayer buildingDisplayer;
    private SceneRoadBuilder roadManager;
    /// <summary>
    /// Static, so it is shared by every instance and holds whatever the most recent Start assigned;
    /// GetFreeOffsets reads it.
    /// </summary>
    private static GridCellManager gridCellManager;
    protected static INewSceneBuildingEditor sceneBuildingEditor;
    /// <summary>
    /// Maps every cell around a traced road to the entities around it; used for cells a building
    /// has left or that a cancelled edit touched, so edges can come back there.
    /// </summary>
    protected Dictionary<GridCell, List<RoadEdgeEntity>> perimeterCells = new Dictionary<GridCell, List<RoadEdgeEntity>>();
    protected Dictionary<IPlacingRoad, RoadEdgeEntity> edges = new Dictionary<IPlacingRoad, RoadEdgeEntity>();
    /// <summary>
    /// Maps only cells currently holding an edge piece to their entities; used when a building
    /// enters a cell so the pieces there are recalculated.
    /// </summary>
    [ViewField] protected Dictionary<GridCell, List<RoadEdgeEntity>> cellWatch = new Dictionary<GridCell, List<RoadEdgeEntity>>();

    /// <summary>
    /// Buildings with these names count as free in GetFreeOffsets, and their moves are ignored in
    /// OnAnyBuildingMoved.
    /// </summary>
    protected List<string> IgnoreNames = new List<string>()
    {
        "green_zone_01",
        "green_zone_04"
    };
    public void Awake()
    {
        // Bound in Awake so other components can already find this service from their own Start.
        Services.Bind<RoadEdgeService>().ToConstant(this);
    }
    void Start () {
     
        roadManager = Services.Get<SceneRoadBuilder>();
        gridCellManager = Services.Get<GridCellManager>();

        // Only Add events are handled; a removed road cleans up through the Disposing handler set
        // in AddRoad.
        roadManager.RoadNotifyCollection.OnCollectionChanged += (sender, args) =>
        {
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < args.NewItems.Count; i++)
                {
                    IPlacingRoad road = args.NewItems[i] as IPlacingRoad;
                    if (road != null)
                    {
                        AddRoad(road);
                    }
                }
            }
        };
        gridCellManager.BuildingMovement += OnAnyBuildingMoved;

        // this is to handle removal of assets wihin the scene
        sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();


        // During a cancel GetFreeOffsets treats edited-building cells as free, so the cells of
        // every edited building are rechecked against perimeterCells.
        SceneBuildingEditorWatch.InEditMode(sceneBuildingEditor, (sender, args) =>
        {
            if (sceneBuildingEditor.EditCancelingReason == EditCancelingReason.Cancel)
            {
                foreach (var building in sceneBuildingEditor.ObservableEditedBuildings)
                {
                    if (building != null && building.BuildingMovementResult != null)
                    {
                        CheckForChanges(building.BuildingMovementResult.OccupiedCells);

                    }
                }
            }
        }, false);

        // Buildings entering edit mode are handled like buildings occupying their cells, so edge
        // pieces on those cells are recalculated.
        sceneBuildingEditor.ObservableEditedBuildings.OnCollectionChanged += (sender, args) =>
        {
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < args.NewItems.Count; i++)
                {
                    IPlacingBuilding building = args.NewItems[i] as IPlacingBuilding;
                    // Entries without a movement result or occupied cells are skipped.
                    if (building == null)
                        continue;
                    if (building.BuildingMovementResult == null)
                        continue;
                    if (building.BuildingMovementResult.OccupiedCells == null)
                        continue;

                    IPlacingRoad placingRoad = building as IPlacingRoad;
                    if (placingRoad != null)
                    {
                        if (placingRoad.RoadMaterialType == RoadMaterialType.Asphalt)
                            return;
                    }
                    for (int j = 0; j < building.BuildingMovementResult.OccupiedCells.Count; j++)
                    {
                        OnBuildingOccupiesCell(building, building.BuildingMovementResult.OccupiedCells[j]);
                    }
                }
            }
        };
    }
   
    /// <summary>
    /// Recalculates every entity traced around the given cell.
    /// </summary>
    protected void CheckForChanges(GridCell occupied)
    {

        // Lists can stay in the dictionary after they are emptied by untracing, hence the count
        // check.
        List<RoadEdgeEntity> entities = perimeterCells.TryGet(occupied);
        if (entities != null && entities.Count > 0)
        {
            for (int k = 0; k < entities.Count; k++)
            {
                RecalculateRoadEdges(entities[k]);
            }
        }
    }

    protected void CheckForChanges(IEnumerable<GridCell> cells)
    {
        foreach (var cell in cells)
        {
            CheckForChanges(cell);
        }
    }
    /// <summary>
    /// Roads and ignored buildings return early. Cells of the result at history.Peek() go through
    /// perimeterCells, the building's current cells through cellWatch.
    /// </summary>
    protected void OnAnyBuildingMoved(BuildingCellEntry entry)
    {

        if (IgnoreNames.Contains(entry.placingBuilding.Name))
            return;

        if (entry.placingBuilding as IPlacingRoad != null)
            return;

        if (entry.history.Count > 0)
        {
            // Peek only reads, so history is left unchanged.
            IBuildingMovementResult result = entry.history.Peek();
            for (int i = 0; i < result.OccupiedCells.Count; i++)
            {
                GridCell cell = result.OccupiedCells[i];
                CheckForChanges(cell);
            }
        }

        for (int j = 0; j < entry.placingBuilding.BuildingMovementResult.OccupiedCells.Count; j++)
        {
            GridCell cell = entry.placingBuilding.BuildingMovementResult.OccupiedCells[j];

            OnBuildingOccupiesCell(entry.placingBuilding, cell);
        }
    }

    protected void OnBuildingOccupiesCell(IPlacingBuilding placing, GridCell cell)
    {
        // Looks only at cells holding an edge piece; a building entering any other cell around a
        // road triggers nothing here.
        List<RoadEdgeEntity> entities = cellWatch.TryGet(cell);
        if (entities != null)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                RecalculateRoadEdges(entities[i]);
            }
        }
    }

    /// <summary>
    /// Registers the entity under each cell around its road; disposing unregisters it from the
    /// cells registered here.
    /// </summary>
    protected IDisposable TracePerimeterCells(RoadEdgeEntity roadEdgeEntity)
    {
        if (roadEdgeEntity == null)
        {
            return new DisposableObject();
        }

        // Copied so disposal removes the entity from exactly these cells even if CellsAround later
        // changes.
        List<GridCell> tracedCells = new List<GridCell>(roadEdgeEntity.placingRoad.BuildingMovementResult.CellsAround);

        for (int i = 0; i < roadEdgeEntity.placingRoad.BuildingMovementResult.CellsAround.Count; i++)
        {
            GridCell cell = roadEdgeEntity.placingRoad.BuildingMovementResult.CellsAround[i];
            List<RoadEdgeEntity> entities = perimeterCells.TryGet(cell);
            if (entities == null)
            {
                entities = new List<RoadEdgeEntity>();
                perimeterCells.Add(cell, entities);
            }

            entities.Add(roadEdgeEntity);
        }

        DisposableObject disposableObject = new DisposableObject();
        disposableObject.Disposing += (source, disposing) =>
        {
            if (!disposing)
                return;

            for (int i = 0; i < tracedCells.Count; i++)
            {
                GridCell cell = tracedCells[i];
                if (perimeterCells.ContainsKey(cell))
                {
                    perimeterCells[cell].Remove(roadEdgeEntity);
                }
            }
        };

        return disposableObject;
    }
    protected void RecalculateRoadEdges(RoadEdgeEntity roadEdgeEntity)
    {
        if (roadEdgeEntity == null)
            return;
        // Must run before Clear: the disposer walks edgeCells to return pieces to the pool and
        // unregister them from cellWatch, so clearing first would leave those pieces out and still
        // registered.
        roadEdgeEntity.edgeCellsDisposable.TryDispose();
        roadEdgeEntity.edgeCells.Clear();

        List<GridCell> cells;
        // cells parallels freeOffsets.freeSides index for index; the lookup below depends on that.
        var freeOffsets = GetFreeOffsets(roadEdgeEntity.placingRoad, out cells);
        if (freeOffsets == null)
            return;

        var sidesSet = RoadEdgeConfig.Get(roadEdgeEntity.placingRoad);
        if (sidesSet == null)
            return;

        // FindBest sorts sidesSet, the configured list itself, in place.
        var result = CellOffsetEntity.FindBest(freeOffsets, sidesSet);


        for (int i = 0; i < result.Count; i++)
        {
            // Each chosen setting's pieces are watched under the cell of the first free side it
            // covers.
            var cell = result[i];
            if (cell.prefabs.HasElements())
            {
                for (int j = 0; j < cell.prefabs.Count; j++)
                {
                    if (cell.prefabs[j] != null)
                    {
                        var go = GameObjectPool.GetResource(cell.prefabs[j]);
                        if (go != null)
                        {
                            go.ChildTo(roadEdgeEntity.edgeHolder, Vector3.zero, Vector3.zero);
                            roadEdgeEntity.edgeCells.Add(new EdgeCell()
                            {
                                edge = go,
                                occupiedCell = cells[freeOffsets.freeSides.IndexOf(cell.cellOffsetEntity.freeSides[0])]
                            });
                        }
                    }
                }
            }
        }

        // Replaces the disposer released at the top, so the next recalculation or the road's
        // disposal can remove these pieces.
        roadEdgeEntity.edgeCellsDisposable = CreateCellWatch(roadEdgeEntity);

    }

    /// <summary>
    /// A cell holding several pieces of this entity is registered once; later pieces on that cell
    /// hit the Contains branch and only log.
    /// </summary>
    protected IDisposable CreateCellWatch(RoadEdgeEntity roadEdgeEntity)
    {
        for (int i = 0; i < roadEdgeEntity.edgeCells.Count; i++)
        {
            EdgeCell edge = roadEdgeEntity.edgeCells[i];
            GridCell cell = edge.occupiedCell;

            List<RoadEdgeEntity> entities = cellWatch.TryGet(cell);
            if (entities == null)
            {
                entities = new List<RoadEdgeEntity>()
                {
                    roadEdgeEntity
                };
                cellWatch.Add(cell, entities);

            }
            else if (entities.Contains(roadEdgeEntity))
            {
                Debug.Log("Roads already contain this road");
            }
            else
            {
                entities.Add(roadEdgeEntity);
            }
        }

        DisposableObject disposableObject = new DisposableObject();
        disposableObject.Disposing += (source, disposing) =>
        {
            if (!disposing)
                return;

            // Remove does nothing on a list that no longer holds the entity, so a cell listed
            // twice causes no extra change.
            for (int i = 0; i < roadEdgeEntity.edgeCells.Count; i++)
            {
                var cell = roadEdgeEntity.edgeCells[i].occupiedCell;
                GameObjectPool.ReturnEntry(roadEdgeEntity.edgeCells[i].edge);
                cellWatch[cell].Remove(roadEdgeEntity);
            }
        };

        return disposableObject;
    }

    /// <summary>
    /// Only asphalt roads get edges.
    /// </summary>
    protected void AddRoad(IPlacingRoad road)
    {
        if (road.RoadMaterialType != RoadMaterialType.Asphalt)
        {
            return;
        }

        // If Create returns null, null is stored, and the trace and recalculation below return
        // without work.
        var entity = edges.TryGet(road);
        if (entity == null)
        {
            entity = RoadEdgeEntity.Create(road);
            edges.Add(road, entity);
        }
        else
        {
            Debug.Log("Trying to add road that is already added");
        }

        var trace = TracePerimeterCells(entity);

        // Recalculates whenever the road's index changes, since RoadEdgeConfig.Get picks settings
        // by the road type behind that index.
        var roadIndex = road.RoadIndex((source, args) =>
        {
            RecalculateRoadEdges(entity);
        }, true);

        // On disposal the index watch, the perimeter trace and the current edge pieces are all
        // released.
        road.Disposing += (source, disposing) =>
        {
            if (disposing)
            {
                roadIndex.Dispose();
                trace.Dispose();
                if (entity != null && entity.edgeCellsDisposable != null)
                {
                    entity.edgeCellsDisposable.Dispose();
                }
            }
        };
    }

    /// <summary>
    /// A cell around the road is free when its building is in IgnoreNames, or when no confirmed
    /// building stands there and either no edited building does or the current edit is being
    /// cancelled.
    /// </summary>
    public CellOffsetEntity GetFreeOffsets(IPlacingRoad placingRoad, out List<GridCell> cells)
    {
        // A pooled EntityMovementResult supplies the cells around the road and its static point;
        // it goes back to the pool before the method returns.
        EntityMovementResult entityMovementResult = EntityMovementResult.ObjectPool.Get();
        entityMovementResult.SetBuilding(placingRoad);


        List<CellOffset> offsets = new List<CellOffset>();
        cells = new List<GridCell>();
        GridCell staticCell = GridCell.FromPosition(entityMovementResult.StaticPoint);
        for (int i = 0; i < entityMovementResult.CellsAround.Count; i++)
        {
            GridCell cell = entityMovementResult.CellsAround[i];

            IPlacingBuilding building = gridCellManager.confirmedBuildings.TryGet(cell);
            if (building == null)
            {
                 building = gridCellManager.editedBuildings.TryGet(cell);
            }

            if ((building != null && IgnoreNames.Contains(building.Name)) || (!gridCellManager.confirmedBuildings.ContainsKey(cell) && (!gridCellManager.editedBuildings.ContainsKey(cell) || sceneBuildingEditor.EditCancelingReason == EditCancelingReason.Cancel)))
            {
                // Offsets are turned into the road's own frame so configured sides match at any
                // rotation. Example with static cell (4,3) and neighbour (5,3): NorthWest gives
                // (1,0), NorthEast (0,1), SouthEast (-1,0), SouthWest (0,-1).
                PlacableRotation placableRotation = placingRoad.BuildingMovementResult.PlacableRotation;

                CellOffset offset = new CellOffset();
                switch (placableRotation)
                {
                    // None keeps a freshly constructed CellOffset, and the cell is still recorded.
                    case PlacableRotation.None:
                        break;
                    case PlacableRotation.NorthEast:
                        offset = new CellOffset()
                        {
                            offsetX = staticCell.Y - cell.Y,
                            offsetY = cell.X - staticCell.X,
                        };
                        break;
                    case PlacableRotation.SouthEast:
                        offset = new CellOffset()
                        {
                            offsetX = staticCell.X - cell.X,
                            offsetY = staticCell.Y - cell.Y,
                        };
                        break;
                    case PlacableRotation.SouthWest:
                        offset = new CellOffset()
                        {
                            offsetX = cell.Y - staticCell.Y,
                            offsetY = staticCell.X - cell.X,
                        };
                        break;
                    case PlacableRotation.NorthWest:
                        offset = new CellOffset()
                        {
                            offsetX = cell.X - staticCell.X,
                            offsetY = cell.Y - staticCell.Y,
                        };
                        break;
                    // Any rotation value not listed above throws.
                    default:
                        throw new ArgumentOutOfRangeException();

                }
                offsets.Add(offset);
                cells.Add(cell);

            }
        }
        EntityMovementResult.ObjectPool.Return(entityMovementResult);
        return new CellOffsetEntity()
        {
            freeSides = offsets
        };
    }

    /// <summary>
    /// Ties one road to its edge holder, the pieces currently placed and the disposer that removes
    /// them.
    /// </summary>
    public class RoadEdgeEntity
    {
        public IPlacingRoad placingRoad;
        public GameObject edgeHolder;
        public List<EdgeCell> edgeCells;
        public IDisposable edgeCellsDisposable;

        protected RoadEdgeEntity() { }
        /// <summary>
        /// Returns null after logging when the road has no wrapper or the wrapper has no root
        /// object; otherwise parents a new holder object under that root.
        /// </summary>
        public static RoadEdgeEntity Create(IPlacingRoad road)
        {
            if (road.PlacingWrapper == null)
            {
                Debug.LogError("Road had no placing wrapper ");
                return null;
            }

            if (road.PlacingWrapper.RootGameObject == null)
            {
                Debug.LogError("Road's placing wrapper has no root");
                return null;
            }

            RoadEdgeEntity ent = new RoadEdgeEntity()
            {
                placingRoad = road,
                edgeCells = new List<EdgeCell>()
            };
            GameObject holder = new GameObject("roadedges");
            holder.ChildTo(road.PlacingWrapper.RootGameObject, Vector3.zero, Vector3.zero);
            ent.edgeHolder = holder;
            return ent;
        }
    }

    /// <summary>
    /// One spawned piece and the cell it is registered under in cellWatch.
    /// </summary>
    public class EdgeCell
    {
        public GameObject edge;
        public GridCell occupiedCell;
    }
}
