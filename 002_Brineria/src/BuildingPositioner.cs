/*
 * Lays an asphalt road from a building being placed to the nearest existing asphalt road when the
 * building needs one and is not already connected. Start watches the editor's mover. When a
 * road-requiring building is placed in Building mode and more than one asphalt road entry exists,
 * grid movement events are routed to CheckRoadConnection. That check waits for dragging to stop
 * and then runs RoadConnector under an AsyncTicket. The ticket is aborted by the next movement or
 * by the mover being disposed. RoadConnector searches for a road, pathfinds to it and places tiles
 * one per frame, each rising into place on a height tween.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Behave.Runtime;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria;
using Brineria.Game.Pathfinding;
using MonobehaviorExtensions;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using IBuildingManager = CityBuilder.Managers.IBuildingManager;
using PlacingWrapper = CityBuilder.Buildings.Wrappers.PlacingWrapper;

public class BuildingPositioner : MonoBehaviour
{
  private IBuildingManager _buildingManager;
  private GridManager _gridManager;
  private SceneRoadBuilder _roadBuilder;
  private INewSceneBuildingEditor _sceneBuildingEditor;
  private GridCellManager _gridCellManager;
  private GridOperations _gridOperations;
  private BuildingDisplayer _displayer;
  private BuildingGrassTracker _grassTracker;
  [ViewField]
  bool _waitingForDragStop;
  public List<RandomRoutineTicket> tickets = new List<RandomRoutineTicket>();
  protected IBuildingMover mCurrentMover;
  private AsyncTicket _controlTicket;

  /// <summary>
  /// Registers itself in Awake and resolves its dependencies in Start, so services bound by other
  /// components' Awake can be found.
  /// </summary>
  protected void Awake()
  {
    Services.Bind<BuildingPositioner>().ToConstant(this);
  }

  protected void Start()
  {
    _buildingManager = Services.Get<IBuildingManager>();
    _gridManager = Services.Get<GridManager>();
    _roadBuilder = Services.Get<SceneRoadBuilder>();
    _sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();
    _gridCellManager = Services.Get<GridCellManager>();
    _gridOperations = Services.Get<GridOperations>();
    _displayer = Services.Get<BuildingDisplayer>();
    _grassTracker = Services.Get<BuildingGrassTracker>();
    SceneBuildingEditorWatch.BuildingMover(_sceneBuildingEditor, (o, e) =>
    {
      var sceneBuildingEditor = o as INewSceneBuildingEditor;
      mCurrentMover = sceneBuildingEditor.BuildingMover;
      // With no mover, the ticket reference is dropped and the movement handler is detached.
      if (mCurrentMover == null)
      {
        _controlTicket = null;
        _gridCellManager.BuildingMovement -= GridCellManagerOnBuildingMovement;
        return;
      }

      if (mCurrentMover.PlacingBuilding == null)
        return;

      // Only road-requiring buildings in Building edit mode get movement callbacks, and only when
      // more than one asphalt road entry is already placed.
      if (mCurrentMover.PlacingBuilding.BuildingEntity.RequireRoad && sceneBuildingEditor.EditMode == EditMode.Building)
      {
        if (_roadBuilder.placingRoads.Count(
              item => item.Value.RoadMaterialType == RoadMaterialType.Asphalt) > 1)
        {
          _gridCellManager.BuildingMovement += GridCellManagerOnBuildingMovement;
        }
      }
    }, true);
  }

  private void GridCellManagerOnBuildingMovement(BuildingCellEntry cellEntry)
  {
    var placingBuilding = cellEntry.placingBuilding;
    CheckRoadConnection(placingBuilding);
  }

  public void CheckRoadConnection(IPlacingBuilding source)
  {
    // Movement events for any building other than the one the current mover holds are ignored.
    if (mCurrentMover != null && mCurrentMover.PlacingBuilding == source)
    {
      // A new movement aborts the run in progress. Through the Aborting handlers this cancels its
      // promise and cancels every road tile already placed.
      if (_controlTicket != null)
      {
        _controlTicket.Abort();
        _controlTicket = null;
      }
      // The flag keeps a single deferred check pending; further movement during a drag only aborts
      // and returns.
      if (!_waitingForDragStop)
      {
        _waitingForDragStop = true;
        this.DoWhen(() => mCurrentMover != null && !mCurrentMover.Dragging, () =>
        {
          _waitingForDragStop = false;
          BlockHover(mCurrentMover.PlacingBuilding, false);
          // No road is built when cells conflict, when no road is required, or when the building
          // is already near a road.
          if (_gridManager.gridCellWatcher.ConflictingCells.Any())
            return;
          if (!source.BuildingEntity.RequireRoad)
            return;
          mCurrentMover.PlacingBuilding.UpdateRoadConnectionStatus();
          if (mCurrentMover.PlacingBuilding.NearRoad)
            return;
          // Hover stays blocked while the road is built; RoadConnector clears it on each of its
          // exit paths.
          BlockHover(mCurrentMover.PlacingBuilding, true);
          _controlTicket = new AsyncTicket();
          var promise = RoadConnector(mCurrentMover.PlacingBuilding, _controlTicket).AsCancelable();
          _controlTicket.Aborting += promise.Cancel;
          // Disposing the mover while the road is still being laid aborts the run.
          mCurrentMover.Disposing += (dispose, disposing) =>
          {
            if (disposing && promise.IsPending() && _controlTicket != null)
              _controlTicket.Abort();
          };
          promise.Done(() =>
          {
            _grassTracker.FullGrassRecalculation();
          });
        });
      }
    }
  }

  public IEnumerator RoadConnector(IPlacingBuilding placingBuilding, AsyncTicket controller)
  {
    var frontCells = placingBuilding.BuildingMovementResult.FrontCells;
    if(frontCells.Count > 0)
    {
      foreach(var cell in frontCells)
      {
        // Front cells that are empty, hold a road or hold a movable building are fine; a single
        // immovable confirmed building stops the whole connection.
        if (!_gridCellManager.confirmedBuildings.TryGetValue(cell, out var sourceBuilding) || sourceBuilding is IPlacingRoad || _gridCellManager.CanMove(sourceBuilding.BuildingEntity))
          continue;
        
        BlockHover(placingBuilding, false);
        yield break;
      }
      
      // Searches outward from the middle front cell: with 5 cells index 2, with 4 cells index 2.
      var centerCell = frontCells[frontCells.Count / 2];
      var searchParams = new CellPositionSearchParameters()
      {
        start = centerCell,
        test = cell =>
        {
          if (cell == null)
            return false;
          // The search target must be asphalt that is not being edited, whereas the pathfinder
          // target accepts any asphalt cell.
          return _roadBuilder.placingRoads.TryGetValue(cell, out var road) &&
                 road.RoadMaterialType == RoadMaterialType.Asphalt &&
                 !road.Editing;
        }
      };
      yield return GridOperations.AsyncRadialCellFinderCoroutine(searchParams);
      if (searchParams.result == null)
      {
        BlockHover(placingBuilding, false);
        yield break;
      }
      if (frontCells.Count > 0)
      {
        var cellA = frontCells[0];
        var cellB = frontCells[frontCells.Count - 1];
        // The path starts from whichever end of the front row is closer to the found road; on a
        // tie, the first front cell is used.
        var start = Vector3.Distance(cellA.Pivot, searchParams.result.Pivot) >
                    Vector3.Distance(cellB.Pivot, searchParams.result.Pivot)
          ? cellB
          : cellA;
        var req = new PathfindingRequest()
        {
          prohibition = cell => placingBuilding.BuildingMovementResult.OccupiedCells.Contains(cell) || PathfinderProhibitionTest(cell),
          start = start,
          targetCheck = cell =>
          {
            if (cell == null)
              return false;
            return _roadBuilder.placingRoads.TryGetValue(cell, out var road) &&
                   road.RoadMaterialType == RoadMaterialType.Asphalt;
          }
        }; 
        yield return CellPathfinder.PathfindingCoroutine(req).AsProxy();
        if (req.result == null)
        {
          BlockHover(placingBuilding, false);
          yield break;
        }
        // The placement order is the front cells in reverse, followed by the path in reverse.
        var newRoads = req.result.Concat(frontCells).Reverse().ToList();
        var placedRoads = new List<IPlacingBuilding>();
        var ticket = new RandomRoutineTicket();
        var proxy = new RoutineProxy(ticket.Routine);
        proxy.Replay(true);
        // On abort, every road tile laid so far is cancelled and hovering is released, so a
        // cancelled move leaves no partial path behind.
        controller.Aborting += () =>
        {
          BlockHover(placingBuilding, false);
          foreach (var toBeDestroyed in placedRoads)
          {
            if(toBeDestroyed == null)
              continue;
            _sceneBuildingEditor.CancelEditing(toBeDestroyed);
          }
          proxy.Stop();
        };
        // Tile i starts at height 30 / Count * i before tweening down to terrain height: with 10
        // tiles, the starting heights are 0, 3, … 27.
        var duration = 30f;
        for (var i = 0; i < newRoads.Count; i++)
        {
          var cell = newRoads[i];
          // A tile that could not be placed is skipped and not tracked for cancellation.
          var road = _roadBuilder.PlaceRoad(RoadType.Straight, RoadMaterialType.Asphalt, cell.Pivot, false, null, true);
          if (road == null)
            continue;
          placedRoads.Add(road);
          // Frames are spent until the displayer has created a wrapper, so the tile's transform
          // can be positioned.
          while (_displayer.GetPlacingWrapper(road) == null)
            yield return null;
          var wrapper = _displayer.GetPlacingWrapper(road);
          if (wrapper != null)
          {
            if (wrapper.RootGameObject != null)
            {
              var trans = wrapper.RootGameObject.transform;
              trans.transform.position = new Vector3(trans.position.x, duration / newRoads.Count * i,
                trans.position.z);
              ticket.Add(trans.TweenHeight(TerrainManager.StaticHeight(trans.position)));
            }
          }
          yield return null;
        }
        BlockHover(placingBuilding, false);
        ticket.canStop = true; //finish the rest of command
      }
      yield break;
    }
  }

  /// <summary>
  /// Does nothing when either the building or its icon manager is null.
  /// </summary>
  private static void BlockHover(IPlacingBuilding placingBuilding, bool block)
  {
    if (placingBuilding == null)
      return;
    if (placingBuilding.BuildingIconManager == null)
      return;
    placingBuilding.BuildingIconManager.BlockHover = block;
  }

  /// <summary>
  /// Existing road cells are always passable. Cells holding an immovable confirmed building or an
  /// edited building are blocked, and any other cell is blocked where a road cannot be placed.
  /// </summary>
  protected bool PathfinderProhibitionTest(GridCell cell)
  {
    if (_roadBuilder.placingRoads.ContainsKey(cell))
      return false;
    if (_gridCellManager.confirmedBuildings.TryGetValue(cell, out var confirmed) && !_gridCellManager.CanMove(confirmed.BuildingEntity))
      return true;
    if (_gridCellManager.editedBuildings.ContainsKey(cell))
      return true;
    return !SceneRoadBuilder.CanPlaceRoad(cell);
  }
}
