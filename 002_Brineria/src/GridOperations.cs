/*
 * Answers building-placement questions on a square grid and searches outward from a point for the
 * nearest cell or building spot that passes a test. The static Test methods read the confirmed and
 * edited building maps of the GridCellManager and the placing roads of the SceneRoadBuilder. Both
 * are cached in static fields by Start, so the tests that read them work only after one instance
 * has started. The search methods take one of these tests as a predicate and feed it cells from
 * CellsOnDepth ring by ring. The coroutine versions spread the work over frames and report through
 * a callback, an AsyncTicket or the parameters object, while RadialSpotFinder and ExactSpotFinder
 * answer within the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class GridOperations : MonoBehaviour
{
    public GridOperations()
    {
    }
    
    /// <summary>
    /// Counts cells, not predicate calls, between frame yields in the coroutine searches; a spot
    /// search without a fixed rotation can make up to four tests per counted cell, so up to 2000
    /// tests a frame at the value 500.
    /// </summary>
    public static int CellTestsPerFrame = 500;
    /// <summary>
    /// Number of rings searched: depths 0 through 119 at this value. Ring d holds 8d cells, so a
    /// full search covers a 239 by 239 square of 57121 cells before giving up.
    /// </summary>
    public static int MaxRadialSearchLayer = 120;

    [ViewField]
    static GridCellManager gridCellWatcher;
    /// <summary>
    /// Read by TestIfRoad and so by the road-facing tests; set together with gridCellWatcher in
    /// Start.
    /// </summary>
    static SceneRoadBuilder _roadBuilder;
    GridHighlightTicket _ticket;

    void Awake()
    {
        // Registered in Awake, which Unity runs before the Start callbacks of objects loaded with
        // it, so other components can look this instance up from their own Start.
        Services.Bind<GridOperations>().ToConstant(this);
    }

    void Start()
    {
        // Fetching in Start means services bound in any Awake of the same load are already
        // registered.
        _roadBuilder = Services.Get<SceneRoadBuilder>();
        gridCellWatcher = Services.Get<GridCellManager>();
    }

    public static bool TestCell(GridCell cell)
    {
        // A cell is free only when no building holds it in either the confirmed or the edited map.
        return !(gridCellWatcher.confirmedBuildings.ContainsKey(cell) || gridCellWatcher.editedBuildings.ContainsKey(cell));
    }

    public static bool TestAgainstPlaced(IBuildingMovementResult buildingMovementResult)
    {
        // Fails on the first occupied cell that a confirmed building holds; edited buildings are
        // ignored here, and TestAgainstEdited covers them.
        for (int i = 0; i < buildingMovementResult.OccupiedCells.Count; ++i)
        {
            if (gridCellWatcher.confirmedBuildings.ContainsKey(buildingMovementResult.OccupiedCells[i]))
            {
                return false;
            }
        }
        return true;
    }

    public static bool LazyTestAgainstPlaced(IBuildingMovementResult buildingMovementResult)
    {
        // Like TestAgainstPlaced, but a confirmed occupant blocks only when
        // gridCellWatcher.CanMove reports that its BuildingEntity cannot move, so cells held by
        // movable buildings count as available.
        for (int i = 0; i < buildingMovementResult.OccupiedCells.Count; ++i)
        {
            IPlacingBuilding occupent;
            if (gridCellWatcher.confirmedBuildings.TryGetValue(buildingMovementResult.OccupiedCells[i], out occupent) && !gridCellWatcher.CanMove(occupent.BuildingEntity))
            {
                return false;
            }
        }
        return true;
    }

    public static bool TestAgainstEditedExcept(IBuildingMovementResult result, IPlacingBuilding placingBuilding)
    {
        for (int i = 0; i < result.OccupiedCells.Count; ++i)
        {
            var occupentCell = result.OccupiedCells[i];
            // A cell whose edited entry is placingBuilding itself does not block, so a building is
            // not rejected for overlapping its own edited cells.
            if (gridCellWatcher.editedBuildings.ContainsKey(occupentCell) && gridCellWatcher.editedBuildings[occupentCell] != placingBuilding)
            {
                return false;
            }
        }
        return true;
    }

    public static bool TestAgainstEdited(IBuildingMovementResult buildingMovementResult)
    {
        for (int i = 0; i < buildingMovementResult.OccupiedCells.Count; ++i)
        {
            var testCell = buildingMovementResult.OccupiedCells[i];
            if (gridCellWatcher.editedBuildings.ContainsKey(testCell))
            {
                return false;
            }
        }
        return true;
    }

    public static bool TestFacingRoad(IBuildingMovementResult buildingMovementResult)
    {
        // If our building is null, something is wrong with our gameObject...
        if (buildingMovementResult == null)
        {
            return false;
        }

        // Every front cell must be an asphalt road; an empty FrontCells list passes.
        for (int i = 0; i < buildingMovementResult.FrontCells.Count; ++i)
        {
            var cell = buildingMovementResult.FrontCells[i];
            if (!TestIfRoad(cell))
            {
                return false;
            }
        }
        return true;
    }

    public static bool TestIfRoad(GridCell cell)
    {
        // A null from TryGet means no road stands on the cell; a road of any material other than
        // Asphalt also fails.
        var road = _roadBuilder.placingRoads.TryGet(cell);
        if (road == null)
        {
            return false;
        }
        return road.RoadMaterialType == RoadMaterialType.Asphalt;
    }

    public static bool TestFronCellsNotOccupied(IBuildingMovementResult buildingMovementResult)
    {
        for (int i = 0; i < buildingMovementResult.FrontCells.Count; ++i)
        {
            var cell = buildingMovementResult.FrontCells[i];

            // Checking if a road is occupying the place, is redundant. This function is called only after the road check method
            if (!TestIfRoad(cell))
            {
                if (gridCellWatcher.editedBuildings.ContainsKey(cell))
                {
                    return false;
                }

                if (gridCellWatcher.confirmedBuildings.ContainsKey(cell))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static bool TestZone(IBuildingMovementResult buildingMovementResult, BuildingEntity buildingEntity)
    {
        PlayerCity city = GameService.ActivePlayer.City;

        bool exempt = buildingEntity.HasTag(GameTags.NO_TERRITORY_CHECK);
        // The territory check is waived for entities tagged NO_TERRITORY_CHECK; otherwise the
        // result must be in unlocked territory, or the test fails before any zone is looked at.
        bool isToLock = city.Map.IsTerritoryUnlocked(buildingMovementResult) || exempt;
        if (!isToLock)
        {
            return false;
        }
        // Since this is the default result, it doesn't have an area tag like the building that it is comparing to.
        // Zone passes if its test-subject, the DefaultBuilding has no area tag...
        MapBuildZone mapBuildZone = city.Map.GetBuildingZone(buildingEntity);
        if (mapBuildZone == null)
        {
            return true;
        }
            
        // With a zone, every occupied cell must lie inside its Area; a single cell outside fails
        // the test.
        var OccupiedCells = buildingMovementResult.OccupiedCells;
        for (int i = 0; i < OccupiedCells.Count; ++i)
        {
            if (!mapBuildZone.Area.Contains(OccupiedCells[i]))
            {
                return false;
            }
        }
        return true;
    }

    public static bool TestBuildingSlots(IBuildingMovementResult buildingMovementResult)
    {
        // Any occupied cell found among the city's predefined grid cells fails the test.
        var predefined = GameService.ActivePlayer.City.Entity.GetPredefinedGridCells();
        for (int i = 0; i < buildingMovementResult.OccupiedCells.Count; ++i)
        {
            var cell = buildingMovementResult.OccupiedCells[i];
            if (predefined.ContainsKey(cell))
            {
                return false;
            }
        }
        return true;
    }

    public static bool ValidateCell(GridCell cell)
    {
        // Cells per side of the grid, e.g. a width of 1000 and a cell size of 10 give 100, so
        // valid X and Y run from 0 to 99; the floor drops a partial cell at the edge.
        int gridMax = Mathf.FloorToInt((float)GridManager.Gridwidth / (float)GridManager.CellSize);

        return (cell.X >= 0 && cell.X < gridMax && cell.Y >= 0 && cell.Y < gridMax);
    }

    public void AsyncFindSpotClosestToPoint(IPlacingBuilding runtimeBuilding, Vector3 center, Action<BuildingSpot> action)
    {
        // A null building logs an error and returns without calling action, so a caller waiting on
        // the callback gets no answer.
        if (runtimeBuilding == null)
        {
            Debug.LogError("Cannot find spot for null building ");
            return;
        }

        // Only TestAgainstPlaced is applied, so edited buildings and roads do not affect the spot
        // found.
        StartCoroutine(AsyncRadialSpotFinder(new BuildingPositionSearchParameters()
        {
            buildingEntity =  runtimeBuilding.BuildingEntity, 
            startPos = center, 
            test = TestAgainstPlaced,
        }, action));
    }

    public void AsyncFindSpotClosestToPoint(IPlacingBuilding runtimeBuilding, Predicate<IBuildingMovementResult> predicate, Vector3 center, Action<BuildingSpot> action)
    {
        if (runtimeBuilding == null)
        {
            Debug.LogError("Cannot find spot for null building ");
            return;
        }

        StartCoroutine(AsyncRadialSpotFinder(new BuildingPositionSearchParameters()
        {
            buildingEntity =  runtimeBuilding.BuildingEntity, 
            startPos = center, 
            test = predicate,
        }, action));
    }

    public void AsyncFindSpotClosestToPoint(BuildingPositionSearchParameters parameters, Action<BuildingSpot> action)
    {
        if (parameters.buildingEntity == null)
        {
            Debug.LogError("Cannot find spot for null building ");
            return;
        }

        StartCoroutine(AsyncRadialSpotFinder(parameters, action));
    }

    public BuildingSpot FindSpotOnGridClosestToPoint(IPlacingBuilding runtimeBuilding, Vector3 point)
    {
        // Runs synchronously on the calling frame and returns null if no spot passes within all
        // layers.
        return RadialSpotFinder(runtimeBuilding.BuildingEntity, point, TestAgainstPlaced);
    }

    /// <summary>
    /// Goes around a board in steps until it reaches the MaxRadialSearchLayer.
    /// </summary>
    public AsyncTicket RadialCellSearch(CellPositionSearchParameters parameters)
    {
        var mTicket = new AsyncTicket();
        // The coroutine is not started here; it begins only when the ticket raises Starting, so
        // the caller has to start the returned ticket.
        mTicket.Starting += () => StartCoroutine(AsyncRadialCellFinderCoroutine(parameters, mTicket));
        return mTicket;
    }

    public static IEnumerator  AsyncRadialSpotFinder(BuildingPositionSearchParameters parameters, Action<BuildingSpot> callback)
    {
        // Static, so it runs only when handed to StartCoroutine on some MonoBehaviour, as the
        // AsyncFindSpotClosestToPoint overloads do.
        if (parameters == null)
        {
            throw new NullReferenceException("Parameters");
        }
        if (parameters.buildingEntity == null)
        {
            throw new NullReferenceException("BuildingEntity");
        }

        int mTestCount = 0;
        // A preserveRoation other than None pins the search to that one rotation; None makes every
        // cell try the four rotations taken as the enum values 1 to 4.
        bool mPreserveRotation = parameters.preserveRoation != PlacableRotation.None;
        var mStartRotation = mPreserveRotation ? parameters.preserveRoation : PlacableRotation.NorthWest;

        EntityMovementResult mBuildingMovementResult = EntityMovementResult.ObjectPool.Get();
        // One pooled movement result is reused for every test and returned to the pool before each
        // exit, including before the callback runs.
        mBuildingMovementResult.SetBuilding(parameters.buildingEntity, mStartRotation, parameters.startPos);

        for (int i = 0; i < MaxRadialSearchLayer; ++i)
        {
            foreach (var mCell in CellsOnDepth(parameters.startPos, i))
            {
                if(mPreserveRotation)
                {
                    mBuildingMovementResult.Move(mCell.Pivot, mStartRotation);

                    if(parameters.test(mBuildingMovementResult))
                    {
                        EntityMovementResult.ObjectPool.Return(mBuildingMovementResult);
                        callback(new BuildingSpot() { position = mCell.Pivot, rotation = mStartRotation });
                        yield break;
                    }
                }
                else
                {
                    for (int j = 1; j < 5; ++j)
                    {
                        mBuildingMovementResult.Move(mCell.Pivot, (PlacableRotation) j);
                        if (parameters.test(mBuildingMovementResult))
                        {
                            EntityMovementResult.ObjectPool.Return(mBuildingMovementResult);
                            callback(new BuildingSpot() {position = mCell.Pivot, rotation = (PlacableRotation) j});
                            yield break;
                        }
                    }
                }
                // The counter rises once per cell, after all rotations there were tried; every
                // CellTestsPerFrame cells the coroutine waits for the end of the frame.
                mTestCount++;
                if (mTestCount >= CellTestsPerFrame)
                {
                    mTestCount = 0;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        EntityMovementResult.ObjectPool.Return(mBuildingMovementResult);
        // A search with no match within MaxRadialSearchLayer rings ends with callback(null), so
        // callbacks have to handle null.
        callback(null);
    }

    public static IEnumerator AsyncRadialCellFinderCoroutine(CellPositionSearchParameters parameters, AsyncTicket ticket)
    {
        int mTestCount = 0;

        for (int i = 0; i < MaxRadialSearchLayer; ++i)
        {
            foreach (var mCell in CellsOnDepth(parameters.start.Pivot, i))
            {
                // Abort is checked before each cell test, and an aborted search ends without
                // calling Finish or FinishWithError on the ticket.
                if (ticket.AsyncTicketStatus == AsyncTicketStatus.Aborted)
                {
                    yield break;
                }

                // CellsOnDepth turns parameters.start.Pivot back into a cell, so the search
                // centres on the start cell itself.
                if (parameters.test(mCell))
                {
                    ticket.Result = mCell;
                    ticket.Finish();
                    yield break;
                }

                mTestCount++;
                if (mTestCount >= CellTestsPerFrame)
                {
                    mTestCount = 0;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        // Reached only after every ring passed without a match.
        ticket.FinishWithError();
    }

    public static IEnumerator AsyncRadialCellFinderCoroutine(CellPositionSearchParameters parameters)
    {
        int mTestCount = 0;

        for (int i = 0; i < MaxRadialSearchLayer; ++i)
        {
            foreach (var mCell in CellsOnDepth(parameters.start.Pivot, i))
            {
                if (parameters.test(mCell))
                {
                    // This overload reports through parameters.result; the field keeps its old
                    // value when no cell matches, so callers read it after the coroutine ends.
                    parameters.result = mCell;
                    yield break;
                }

                mTestCount++;
                if (mTestCount >= CellTestsPerFrame)
                {
                    mTestCount = 0;
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }


    public BuildingSpot RadialSpotFinder(BuildingEntity building, Vector3 center, Predicate<IBuildingMovementResult> test, PlacableRotation startRotation = PlacableRotation.NorthWest)
    {
        // startRotation goes into preserveRoation, but the overload below treats it only as the
        // first rotation tried at each cell, not as a fixed one.
        return RadialSpotFinder(new BuildingPositionSearchParameters()
        {
            buildingEntity = building,
            startPos = center,
            test = test,
            preserveRoation = startRotation,
        });
    }

    /// <summary>
    /// Doesn't preserve the Movement results regardless of the root Building rotation.
    /// </summary>
    public BuildingSpot RadialSpotFinder(BuildingPositionSearchParameters parameters)
    {
        if (parameters == null)
        {
            throw new NullReferenceException("Parameters");
        }
        if (parameters.buildingEntity == null)
        {
            throw new NullReferenceException("BuildingEntity");
        }

        // The using block returns the pooled movement result on every exit, including the early
        // return of a found spot.
        using(var entry = EntityMovementResult.ObjectPool.GetEntry())
        {
            var movementResult = entry.Value;
            // SetBuilding runs once here; each test below only repositions the result with Move.
            movementResult.SetBuilding(parameters.buildingEntity, PlacableRotation.NorthWest, parameters.startPos);

            for (int i = 0; i < MaxRadialSearchLayer; ++i)
            {
                foreach (var mCell in CellsOnDepth(parameters.startPos, i))
                {
                    // Each cell starts from the requested rotation, or NorthWest for None, and
                    // GetNext then steps through the next three, so four rotations are tried per
                    // cell.
                    var rotation = parameters.preserveRoation == PlacableRotation.None ? PlacableRotation.NorthWest : parameters.preserveRoation;
                    
                    for (int j = 1; j < 5; ++j)
                    {
                        movementResult.Move(mCell.Pivot, rotation);

                        if (parameters.test(movementResult))
                        {
                            return new BuildingSpot()
                            {
                                position = mCell.Pivot,
                                rotation = rotation
                            };
                        }

                        rotation = PlacableRotationHelper.GetNext(rotation);
                    }
                }
            }
        }

        // Up to 57121 cells with four tests each can run inside this one call; null means nothing
        // passed.
        return null;
    }

    public BuildingSpot ExactSpotFinder(BuildingPositionSearchParameters parameters)
    {
        if (parameters == null)
        {
            throw new NullReferenceException("Parameters");
        }
        if (parameters.buildingEntity == null)
        {
            throw new NullReferenceException("BuildingEntity");
        }

        using(var entry = EntityMovementResult.ObjectPool.GetEntry())
        {
            var movementResult = entry.Value;
            // Tests only startPos with preserveRoation as given, with no search around it; null
            // means that exact spot fails.
            movementResult.SetBuilding(parameters.buildingEntity, parameters.preserveRoation, parameters.startPos);

            if (parameters.test(movementResult))
            {
                return new BuildingSpot()
                {
                    position = parameters.startPos,
                    rotation = parameters.preserveRoation
                };
            }
        }
        return null;
    }
    public void FindSpotFacingRoadAroundGivenPoint(IPlacingBuilding placingBuilding, Vector3 point, Action<BuildingSpot> callback)
    {
        AsyncFindSpotClosestToPoint(
            placingBuilding,
                result => {
                // Road facing is checked first, so the short-circuit skips the building lookups
                // for spots without asphalt ahead; confirmed and edited buildings must then both
                // be clear.
                if (!TestFacingRoad(result) || !TestAgainstPlaced(result) || !TestAgainstEdited(result))
                {
                    return false;
                }
                return true;
            },
            point,
            callback);
    }

    /// <summary>
    /// Yields the square ring of cells exactly depth steps from the start cell along the farther
    /// axis: 8 × depth cells for depth of 1 or more, and the start cell alone for depth 0.
    /// </summary>
    protected static IEnumerable<GridCell> CellsOnDepth(Vector3 startPos, int depth)
    {
        var start = GridCell.FromPosition(startPos);
        if (depth == 0)
        {
            yield return start;
            yield break;
        }

        var len = depth * 2 + 1;

        // The columns at X-depth and X+depth are emitted in full, alternating, e.g. at depth 1
        // starting with (x-1,y-1) and (x+1,y+1); the second loop adds the rows at Y-depth and
        // Y+depth without their corners, giving 2(2d+1)+2(2d-1) = 8d cells.
        for (int i = 0; i < len; ++i)
        {
            yield return GridCell.Get(start.X - depth, start.Y - depth + i);
            yield return GridCell.Get(start.X + depth, start.Y + depth - i);
        }
        for (int i = 1; i < len - 1; ++i)
        {
            yield return GridCell.Get(start.X - depth + i, start.Y - depth);
            yield return GridCell.Get(start.X + depth - i, start.Y + depth);
        }
    }
}
