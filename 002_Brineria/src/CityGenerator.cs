/*
 * Fills the city grid with generated roads and buildings, and lays out showcase rows of catalogue
 * buildings for inspection. Awake registers the component with Services, and Start resolves the
 * grid, building, road and positioning services that the generators use, so generation must not
 * begin before Start has run. Several generators lay a road grid from the cell under offset,
 * register those roads on the player's city, then repeatedly pick a random building entity and
 * hand it, with one shared BuildingPositionSearchParameters, to PlaceBuildingEntity.
 * PlaceBuildingEntity builds a set of placement predicates, asks RadialSpotFinder for a spot and
 * builds a persistent player building there. The showcase generators skip the search and put each
 * entity at fixed cells beside straight asphalt roads. The coroutines yield a frame or a few
 * seconds between steps, so placement is spread over time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using UnityEngine;
using CityBuilder.Roads;
using Brineria;
using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;

public partial class CityGenerator : MonoBehaviour
{

    #region Gameplay Area
    
    
    /// <summary>
    /// Passed as the second argument to RoadCells and GetCellAreas in NewGenerationCoroutine; the
    /// other road-grid generators pass a fixed 9 in that position.
    /// </summary>
    public int minDistanceBetweenRoads = 9;
    public int maxDistanceBetweenRoads = 9;

    public static int MaxWidth = 100;
    public static int MaxHeight = 100;

    #endregion

    /// <summary>
    /// Unity runs every Awake before any Start, so binding here lets other components fetch this
    /// generator from Services in their own Start.
    /// </summary>
    private void Awake()
    {
        autonomousGenerationParameter = null;

        Services.Bind<CityGenerator>().ToConstant(this);
    }

    /// <summary>
    /// Every placement path dereferences these fields, so a generator called before Start has run
    /// would reach null service references.
    /// </summary>
    void Start () {

        _gridManager = Services.Get<GridManager>();
        _buildingManager = Services.Get<IBuildingManager>();
        _sceneRoadBuilder = Services.Get<SceneRoadBuilder>();
        _buildingPositioner = Services.Get<BuildingPositioner>();
        _gridOperations = Services.Get<GridOperations>();
        _sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();
        _displayer = Services.Get<BuildingDisplayer>();
        _gridCellManager = Services.Get<GridCellManager>();
	}
    #region Legacy

    /// <summary>
    /// World position that GridCell.FromPosition turns into the anchor cell for clearing, for the
    /// road grids and for the forest border strips.
    /// </summary>
    public Vector3 offset = new Vector3(70f, 0f, 70f);

    /// <summary>
    /// Size in cells of the generation square, read by ClearGenerationArea (with a three-cell
    /// margin) and by ForestCells.
    /// </summary>
    public int lengthX = 47;
    public int lengthY = 47;

    public int centerEliteValue = 3;

    public int centerBuildingMultiplier = 4;
    public int notCenterBuildingMultiplier = 4;

    public float ecoChance = 0.65f;
    public float forestDensity = 0.4f;

    public List<string> forestTrees = new List<string> { "tree_set_02" };

    #endregion

    /// <summary>
    /// Starts NewGenerationCoroutine, which clears the generation area, registers an asphalt road
    /// grid and then fills it with random buildings.
    /// </summary>
    public void OldGenerator()
    {
        StartCoroutine(NewGenerationCoroutine());   
    }

    /// <summary>
    /// Builds parameters whose allowed area runs from cell (0,0) to cell (30,20), creates both
    /// generators and keeps the parameters in the public field; no generation is started here.
    /// </summary>
    public void NewGenerator()
    {
        cityGenerator = new NewCityGenerator();

        var mParam = new AutonomousGenerationParameters
        {
            allowedCells = new CellArea(
                GridCell.Get(0, 0),
                GridCell.Get(30, 20))
        };

        generator = new AutonomousGenerator(mParam);

        autonomousGenerationParameter = mParam;
    }

    /// <summary>
    /// Runs GridFillerCoroutine on this component; finish is called once the loop ends, but not
    /// when allowedCells is empty.
    /// </summary>
    public void Fill(IEnumerable<BuildingEntity> allowedBuildings,
            IEnumerable<GridCell> allowedCells,
            float fillRate,
            Action finish)
    {
        StartCoroutine(GridFillerCoroutine(allowedBuildings, allowedCells, fillRate, finish));
    }

    #region Assets

    /// <summary>
    /// HideInInspector keeps this public field out of the Unity inspector; Awake resets it to null
    /// and NewGenerator assigns it.
    /// </summary>
    [HideInInspector]
    public AutonomousGenerationParameters autonomousGenerationParameter;

    #endregion

    #region Fields

    protected static LazyService<PlayerCommerceService> lazyCommerce;

    
    private INewSceneBuildingEditor _sceneBuildingEditor;
    private GridManager _gridManager;
    private IBuildingManager _buildingManager;
    private SceneRoadBuilder _sceneRoadBuilder;

    private BuildingPositioner _buildingPositioner;
    private GridOperations _gridOperations;

    private BuildingDisplayer _displayer;

    private GridCellManager _gridCellManager;

    /// <summary>
    /// Set to true at the start of NewGenerationCoroutine and back to false when its fill loop
    /// ends.
    /// </summary>
    public static bool IsGenerating;

    private NewCityGenerator cityGenerator;
    private AutonomousGenerator generator;

    /// <summary>
    /// Inspector trigger polled by Update: setting it starts GenerateCategory for the chosen
    /// category once.
    /// </summary>
    public bool generateCategory;
    public BuildingClass category;

    #endregion

    /// <summary>
    /// Removes every placed building or road whose center cell falls in the generation square, and
    /// disposes each one.
    /// </summary>
    public void ClearGenerationArea()
    {

        var mCell = GridCell.FromPosition(offset);

        var offsetX = mCell.X;
        var offsetY = mCell.Y;

        // A building counts when its center cell lies from the anchor cell up to lengthX + 3 (or
        // lengthY + 3) beyond it, inclusive; with an anchor at (10,10) and the default 47, columns
        // 10 through 60 are kept, 51 in all.
        var list = _buildingManager.PlacedBuildings
                .Where(x => 
                        {
                            var mResCell = GridCell.FromPosition(x.BuildingMovementResult.CenterPoint);

                            var hasPosition = true;

                            hasPosition &= mResCell.X >= offsetX;
                            hasPosition &= mResCell.Y >= offsetY;

                            hasPosition &= mResCell.X <= offsetX + lengthX + 3;
                            hasPosition &= mResCell.Y <= offsetY + lengthY + 3;

                            return hasPosition;
                        }
                        
                        ).ToList();

        // ToList above gives a snapshot, so this loop does not enumerate PlacedBuildings itself
        // while entries are removed and disposed. Roads leave the city by their first occupied
        // cell; other buildings go through City.Destroy with false.
        list.ForEach(x =>
        {
            if (x is IPlacingRoad)
            {
                var mCellToRemove = x.BuildingMovementResult.OccupiedCells.FirstOrDefault();

                GameService.Active.Player.City.Entity.RemoveRoad(mCellToRemove);
            }
            else
            {
                GameService.Active.Player.City.Destroy(x.PlayerBuildingEntity, false);
            }

            x.Dispose();
        });

    }

    #region Forests


    /// <summary>
    /// Lays a dirt road grid from the anchor cell and fills the blocks between roads with
    /// wooden-tagged buildings, until one placement fails.
    /// </summary>
    public IEnumerator GenerateForestTown()
    {
        // An entity matches if its lowercased name contains any of the three words, so a name such
        // as "Windmill" matches "wind" regardless of case.
        var limitationPredicate = new GroupOrPredicate<BuildingEntity>
        {
            x => x.Name.ToLower().Contains("lake"),
            x => x.Name.ToLower().Contains("water"),
            x => x.Name.ToLower().Contains("wind"),
        };

        // Splits the wooden-tagged catalogue into two pools: names matching the predicate, and
        // everything else.
        var limited = GameData.Buildings.Where(x => TagUtility.HasTag(x , GameTags.WOODEN) && limitationPredicate.Evaluate(x)).ToList();
        var neededBuildings = GameData.Buildings.Where(x => TagUtility.HasTag(x , GameTags.WOODEN) && !limitationPredicate.Evaluate(x)).ToList();

        var mRoadGridGenerator = new RoadGridGenerator();


        // Distinct keeps each road cell once before the cells are placed in the scene and added to
        // the city.
        var mRoadCells = mRoadGridGenerator.RoadCells(GridCell.FromPosition(offset), 9, 5)
            .Distinct().ToList();

        var mAllowedCells = mRoadGridGenerator
            .GetCellAreas(GridCell.FromPosition(offset), 9, 5)
            .SelectMany(item => item.GridCells).ToList();


        // The scene road placement runs through TimerNotifyExecutor under the "Road placement"
        // label; the same cells are then registered on the city entity as dirt roads.
        TimerNotifyExecutor.Execute(() =>
        {
            _sceneRoadBuilder.PlaceRoads(mRoadCells, RoadMaterialType.Dirt);
        } , "Road placement");

        mRoadCells.ForEach(item =>
        {
            GameService.Active.Player.City.Entity.AddRoad(new RoadEntity(item)
            {
                MaterialType = RoadMaterialType.Dirt
            });
        });

        var mBuildingArea = new CellArea(mAllowedCells);

        // Halves the pivot of the cell with the largest X and largest Y, giving a point halfway
        // from the world origin to that far corner; it is the middle of the building area only
        // when the area begins near the origin.
        var mCenter = GridCell.Get(mAllowedCells.GetMax(cell => cell.X), mAllowedCells.GetMax(cell => cell.Y)).Pivot / 2f;
        
        var mSearchParam = new BuildingPositionSearchParameters
        {
            startPos = mCenter,
            allowedCells = mBuildingArea
        };

        var placed = true;

        while (placed)
        {
            // Roughly one pick in ten comes from the name-limited pool, the rest from the main
            // wooden pool.
            var random = UnityEngine.Random.value < 0.1f;
            BuildingEntity mBuildingEntity;

            mBuildingEntity = random ? limited.GetRandom() : neededBuildings.GetRandom();

            // The loop stops the first time a placement fails; a null pick also stops it, since
            // PlaceBuildingEntity returns null for a null entity. The search always starts from
            // mCenter.
            placed = PlaceEntity(mBuildingEntity, mSearchParam);

            yield return null;
        }

        yield break;
    }


    #endregion

    #region Generators

    /// <summary>
    /// Builds the cells surrounding the generation square, up to cell 63 on both axes, as one area.
    /// </summary>
    protected ICellArea ForestCells()
    {
        var cell = GridCell.FromPosition(offset);

        var BORDER = 63;

        // Four strips: left of the anchor column, below the anchor row, above the square (from
        // cell.Y + lengthY) and right of it (from cell.X + lengthX), each reaching to BORDER.
        var _1 = new CellArea(GridCell.Get(1, 1),
            GridCell.Get(cell.X, BORDER));

        var _2 = new CellArea(GridCell.Get(cell.X, 1),
            GridCell.Get(BORDER, cell.Y));

        var _3 = new CellArea(GridCell.Get(cell.X, cell.Y + lengthY),
            GridCell.Get(BORDER, BORDER));

        var _4 = new CellArea(GridCell.Get(cell.X + lengthX, 1),
            GridCell.Get(BORDER, BORDER));

        var res = _1.GridCells.Concat(_2.GridCells).Concat(_3.GridCells).Concat(_4.GridCells);

        // The strips overlap, for example below the anchor row to the right of the square, so
        // Distinct keeps each shared cell once.
        var r = res.Distinct();

        return new CellArea(r);
    }





    /// <summary>
    /// True when PlaceBuildingEntity built something, false when the entity was null, no spot was
    /// found or Build returned null.
    /// </summary>
    protected bool PlaceEntity(BuildingEntity buildingEntity, BuildingPositionSearchParameters searchParam)
    {
        return PlaceBuildingEntity(buildingEntity, searchParam) != null;
    }

    /// <summary>
    /// Searches for a valid spot for the entity and builds a persistent player building there,
    /// returning the placement or null.
    /// </summary>
    protected IPlacingBuilding PlaceBuildingEntity(BuildingEntity buildingEntity, BuildingPositionSearchParameters searchParam)
    {
        if (buildingEntity == null)
        {
            Debug.Log("entity is null");
            return null;
        }

        var mEntityToPlace = buildingEntity;

        // This writes into the caller's parameters; generators reuse one instance, so each call
        // overwrites the entity and test left by the previous one.
        searchParam.buildingEntity = buildingEntity;

        // All added predicates must pass: no overlap with placed buildings, a road in front when
        // the entity needs one, corners inside the allowed area when one is set.
        var predList = new GroupAndPredicate<IBuildingMovementResult>();
        predList.Add(GridOperations.TestAgainstPlaced);

        if (mEntityToPlace.RequireRoad)
        {

            predList.Add(GridOperations.TestFacingRoad);
        }

        if (searchParam.allowedCells != null)
        {
            predList.Add(result => result.CornersInsideCellArea(searchParam.allowedCells));
        }

        // Factories and 1x1 businesses must not touch a confirmed building of their own category:
        // a spot is rejected if any surrounding cell holds one, so two factories never end up side
        // by side.
        if (buildingEntity.Category == BuildingClass.Factory || (buildingEntity.Category == BuildingClass.Business && buildingEntity.SizeX == 1 && buildingEntity.SizeY == 1))
        {
            predList.Add(result =>
            {
                var list = result.CellsAround;

                return list.All(cell =>
                {
                    var res = _gridCellManager.confirmedBuildings.ContainsKey(cell);

                    if(res)
                    {
                        var building = _gridCellManager.confirmedBuildings[cell];

                        if (building.BuildingEntity.Category == buildingEntity.Category)
                            return false;
                    }

                    return true;
                });
            });
        }

        // Replacing test on each call means predicates built for a previous entity never carry
        // over to this one.
        searchParam.test = predList;

        var mSpot = _gridOperations.RadialSpotFinder(searchParam);

        if (mSpot == null)
        {
            return null;
        }

        // The found spot's rotation and position are applied after the building is created.
        // Conflicts were already tested during the search, and Build is told not to test again.
        var mParams = new BuildingAddingParam(mEntityToPlace)
        {
            actionAfterCreating = building =>
            {
                building.ChangeRotation(mSpot.rotation);
                building.ChangePosition(mSpot.position);
            },
			factoryCtor = null,
            persistant = true,
            testForPlacementConflicts = false
        };

        // Creates the player-side building with the entity's ID, marks it based and open, takes
        // one item off its contract queue and registers it with the active player's city.
        mParams.ActionBeforeAdding += placing =>
        {
            var building = new Brineria.Game.PlayerBuilding(placing.BuildingEntity.ID);

            placing.PlayerBuildingEntity = building;

            placing.PlayerBuildingEntity.HasBase = true;
            placing.PlayerBuildingEntity.IsOpen = true;

            placing.PlayerBuildingEntity.contractQueue.Dequeue();

            // Entities with EliteValue below 3 get their MaxFloors, the rest their MinFloors; an
            // entity with elite value 2 is built at full height, one with 3 at minimum height.
            if (buildingEntity.EliteValue < 3)
            {
                placing.PlayerBuildingEntity.Floors = placing.BuildingEntity.GetSettings().MaxFloors;
            }
            else
            {
                placing.PlayerBuildingEntity.Floors = placing.BuildingEntity.GetSettings().MinFloors;
            }

            GameService.ActivePlayer.City.AddBuilding(building);
        };

        var mBuilding = _buildingManager.Build(mParams, false);

        if (mBuilding != null)
        {
            // Assembles a random model with the chosen floor count, then fills all decor slots and
            // finally dispatches the opened event once the promise completes.
            mBuilding.PlacingWrapper.AssembleRandom(
                mBuilding.PlayerBuildingEntity.Floors, keepOnlyPositive: true)
                .AsPromise()
                .Tap(() =>
                     {
                         mBuilding.PlacingWrapper.complexBuilding.FillAllDecorSlots();
                     })
                .Done(() =>
                      {
                          mBuilding.PlacingWrapper.DispatchBuildingOpened();
                      });
        }

        // SaveData runs right after Build returns, without waiting for the assembly promise to
        // finish.
        if (mBuilding != null)
        {
            mBuilding.SaveData();
        }

        return mBuilding;
    }

    /// <summary>
    /// Same search and build as the overload above, with a zone test added and the floor count
    /// chosen by buildingUpgrade instead of by elite value.
    /// </summary>
    protected IPlacingBuilding PlaceBuildingEntity(BuildingEntity buildingEntity, BuildingPositionSearchParameters searchParam, BuildingUpgrade buildingUpgrade)
    {
        if (buildingEntity == null)
        {
            Debug.Log("entity is null");
            return null;
        }

        var mEntityToPlace = buildingEntity;

        searchParam.buildingEntity = buildingEntity;

        var predList = new GroupAndPredicate<IBuildingMovementResult>();
        predList.Add(GridOperations.TestAgainstPlaced);

        if (mEntityToPlace.RequireRoad)
        {

            predList.Add(GridOperations.TestFacingRoad);
        }

        if (searchParam.allowedCells != null)
        {
            predList.Add(result => result.CornersInsideCellArea(searchParam.allowedCells));
        }

        if (buildingEntity.Category == BuildingClass.Factory || (buildingEntity.Category == BuildingClass.Business && buildingEntity.SizeX == 1 && buildingEntity.SizeY == 1))
        {
            predList.Add(result =>
            {
                var list = result.CellsAround;

                return list.All(cell =>
                                    {
                                        var res = _gridCellManager.confirmedBuildings.ContainsKey(cell);

                                        if(res)
                                        {
                                            var building = _gridCellManager.confirmedBuildings[cell];

                                            if (building.BuildingEntity.Category == buildingEntity.Category)
                                                return false;
                                        }

                                        return true;
                                    });
            });
        }

        // Added after the other predicates, so a spot must also pass GridOperations.TestZone for
        // this entity.
        predList.Add(x => GridOperations.TestZone(x, buildingEntity));

        searchParam.test = predList;

        var mSpot = _gridOperations.RadialSpotFinder(searchParam);

        if (mSpot == null)
        {
            return null;
        }

        var mParams = new BuildingAddingParam(mEntityToPlace)
        {
            actionAfterCreating = building =>
            {
                building.ChangeRotation(mSpot.rotation);
                building.ChangePosition(mSpot.position);
            },
			factoryCtor = null,
            persistant = true,
            testForPlacementConflicts = false
        };

        mParams.ActionBeforeAdding += placing =>
        {
            var building = new Brineria.Game.PlayerBuilding(placing.BuildingEntity.ID);

            placing.PlayerBuildingEntity = building;

            placing.PlayerBuildingEntity.HasBase = true;
            placing.PlayerBuildingEntity.IsOpen = true;

            placing.PlayerBuildingEntity.contractQueue.Dequeue();

            var mFloors = buildingEntity.GetSettings().MinFloors;

            // Random draws from MinFloors to MaxFloors inclusive, because the integer Random.Range
            // excludes its upper bound: with 2 and 5 it yields 2, 3, 4 or 5.
            switch (buildingUpgrade)
            {
                case BuildingUpgrade.Min:
                    mFloors = buildingEntity.GetSettings().MinFloors;
                    break;
                case BuildingUpgrade.Max:
                    mFloors = buildingEntity.GetSettings().MaxFloors;
                    break;
                case BuildingUpgrade.Random:
                    mFloors = UnityEngine.Random.Range(buildingEntity.GetSettings().MinFloors, buildingEntity.GetSettings().MaxFloors + 1);
                    break;

                // None, or any other value, reaches this branch and throws when the before-adding
                // action runs.
                default:
                    throw new ArgumentOutOfRangeException("buildingUpgrade");
            }

            placing.PlayerBuildingEntity.Floors = mFloors;

            GameService.ActivePlayer.City.AddBuilding(building);
        };

        var mBuilding = _buildingManager.Build(mParams, false);

        // Assembly is started but no decor is filled and no opened event is dispatched here;
        // GenerateTillLevel fills decor slots itself after this returns.
        if (mBuilding != null)
        {
            mBuilding.PlacingWrapper.AssembleRandom(
                 mBuilding.PlayerBuildingEntity.Floors, keepOnlyPositive: true)
                       .AsPromise();
        }

        if (mBuilding != null)
        {
            mBuilding.SaveData();
        }

        return mBuilding;
    }



    public IEnumerator GridFillerCoroutine(IEnumerable<BuildingEntity> allowedBuildings,
        IEnumerable<GridCell> allowedCells,
        float fillRate,
        Action finish)
    {
        var mOccupied = new List<GridCell>();
        var mAllowedBuildings = allowedBuildings.ToList();
        var mAllowedCells = allowedCells.ToList();

        // With no allowed cells the coroutine ends at once and finish is never called.
        var mFirstOrDefault = mAllowedCells.FirstOrDefault();

        if (mFirstOrDefault == null)
        {
            yield break;
        }

        // The start position is replaced by a random allowed cell on every pass of the loop below.
        var mSearchParam = new BuildingPositionSearchParameters
        {
            allowedCells = new CellArea(mAllowedCells),
            startPos = mFirstOrDefault.Pivot
        };

        // The loop runs until the cells covered by placed buildings exceed fillRate times the
        // allowed count. With 200 cells and a rate of 0.3 it stops after more than 60 cells are
        // covered. A rate of zero still places until at least one cell is covered. A building that
        // finds no spot is dropped from the picks, and the loop ends when no picks are left.
        while ((mOccupied.Count <= mAllowedCells.Count * fillRate) && mAllowedBuildings.Count > 0)
        {
            // Starting each search from a random allowed cell spreads the buildings across the
            // area instead of growing them out from one point.
            mSearchParam.startPos = mAllowedCells.GetRandom().Pivot;

            var mRandom = mAllowedBuildings.GetRandom();

            var mPlacing = PlaceBuildingEntity(mRandom, mSearchParam);

            // Successful placements add their occupied cells to the fill count.
            if (mPlacing != null)
                mOccupied.AddRange(mPlacing.BuildingMovementResult.OccupiedCells);
            else
                mAllowedBuildings.Remove(mRandom);

            yield return null;
        }

        // One more frame passes before finish is invoked.
        yield return null;

        if (finish != null)
        {
            finish();
        }
    }

    #endregion

    /// <summary>
    /// Clears the generation area, registers an asphalt road grid and fills the blocks with random
    /// non-OLD buildings, one per frame.
    /// </summary>
    IEnumerator NewGenerationCoroutine()
    {
        IsGenerating = true;
        ClearGenerationArea();

        var mStart = GridCell.FromPosition(offset);
        var mRoadGridGenerator = new RoadGridGenerator();
        // Both the road cells and the building areas come from the same anchor and spacing, so the
        // building areas lie between the road cells.
        var mRoadCells = mRoadGridGenerator.RoadCells(mStart, minDistanceBetweenRoads, 5).Distinct().ToList();
        var mAllowedCells = mRoadGridGenerator.GetCellAreas(mStart, minDistanceBetweenRoads, 5).SelectMany(item => item.GridCells).ToList();

        // Roads are registered on the city entity only; this coroutine makes no PlaceRoads call on
        // the scene road builder.
        mRoadCells.ForEach(item =>
        {
            GameService.Active.Player.City.Entity.AddRoad(new RoadEntity(item)
            {
                MaterialType = RoadMaterialType.Asphalt
            });
        });

        var mSearchParam = new BuildingPositionSearchParameters
        {
            startPos = mStart.Pivot,
            allowedCells = new CellArea(mAllowedCells)
        };

        var buildingEntities = GameData.Buildings.Where(entity => !TagUtility.HasTag(entity, GameTags.OLD)).ToList();

        // An empty pool skips the loop, so IsGenerating is reset straight away; otherwise the loop
        // stops on the first failed placement.
        var placed = buildingEntities.Count > 0;
        while (placed)
        {
            placed = PlaceEntity(buildingEntities.GetRandom(), mSearchParam);
            yield return null;
        }

        IsGenerating = false;
    }

    /// <summary>
    /// Lays an asphalt road grid and fills the blocks with 1x1 buildings that need no road, until a
    /// placement fails.
    /// </summary>
    public IEnumerator GenerateOneXOne()
    {

        // Because these entities need no road, PlaceBuildingEntity never adds the facing-road test
        // for them.
        var neededBuildings = GameData.Buildings.Where(x => x.SizeX == 1 && x.SizeY == 1 && !x.RequireRoad);
        var mRoadGridGenerator = new RoadGridGenerator();
        var mRoadCells = mRoadGridGenerator.RoadCells(GridCell.FromPosition(offset), 9, 5).Distinct().ToList();

        var mAllowedCells = mRoadGridGenerator.GetCellAreas(GridCell.FromPosition(offset), 9, 5).SelectMany(item => item.GridCells).ToList();
        
        mRoadCells.ForEach(item =>
        {
            GameService.Active.Player.City.Entity.AddRoad(new RoadEntity(item)
            {
                MaterialType = RoadMaterialType.Asphalt
            });
        });

        var mBuildingArea = new CellArea(mAllowedCells);

        var mCenter = GridCell.Get(mAllowedCells.GetMax(cell => cell.X), mAllowedCells.GetMax(cell => cell.Y)).Pivot / 2f;

        var mSearchParam = new BuildingPositionSearchParameters
        {
            startPos = mCenter,
            allowedCells = mBuildingArea
        };

        // Materialises the filter once, so each random pick reads a list instead of re-running the
        // Where query.
        var buildingEntities = neededBuildings as IList<BuildingEntity> ?? neededBuildings.ToList();

        var placed = true;

        while (placed)
        {
            var mBuildingEntity = buildingEntities.GetRandom();
            placed = PlaceEntity(mBuildingEntity, mSearchParam);
            
            yield return null;
        }
    }

    #region Generator Parameters

    /// <summary>
    /// Clearing the flag before starting the coroutine means one inspector toggle starts exactly
    /// one generation.
    /// </summary>
    public void Update()
    {
        if (generateCategory)
        {
            generateCategory = false;
            StartCoroutine(GenerateCategory(category));
        }
    }



    /// <summary>
    /// Lays out every non-OLD building of one category in rows beside straight asphalt roads,
    /// without any spot search.
    /// </summary>
    public IEnumerator GenerateCategory(BuildingClass mCategory)
    {
        var mGroupPredicate = new GroupAndPredicate<BuildingEntity>();

        mGroupPredicate.Add(entity => !TagUtility.HasTag(entity, GameTags.OLD));

        var x = 0; 
        var y = 10;

        Debug.Log("checking category " + mCategory);

        mGroupPredicate.Add(entity => entity.Category == mCategory);

        var mRoads = new List<GridCell>(50);

        // The first road runs along row 10 from column 0 to 49, and buildings start in row 11 just
        // above it.
        for (int i = 0; i < 50; i++)
        {
            mRoads.Add(GridCell.Get(i, y));
        }

        _sceneRoadBuilder.PlaceRoads(mRoads, RoadMaterialType.Asphalt);
        y++;

        var mBuildings = GameData.Buildings.Where(mGroupPredicate).ToList();

        if (mBuildings.Count > 0)
        {
            Debug.Log("Enough buildings");

            for (int j = 0; j < mBuildings.Count; j++)
            {
                // Once x passes 45 a new row begins 6 cells higher: after the road at row 10 and
                // buildings at row 11, the next road is at row 17 and buildings at row 18.
                if (x > 45)
                {
                    x = 0;
                    y += 6;

                    mRoads = new List<GridCell>(50);

                    for (int i = 0; i < 50; i++)
                        mRoads.Add(GridCell.Get(i, y));

                    _sceneRoadBuilder.PlaceRoads(mRoads, RoadMaterialType.Asphalt);
                    y++;
                }

                var mBEntity = mBuildings[j];

                // Copies for the closure; x and y keep changing in the loop, and the copies pin
                // the position chosen for this building.
                var x1 = x;
                var y1 = y;

                var mParams = new BuildingAddingParam(mBEntity)
                              {
                    actionAfterCreating = building =>
                                          {
                        building.ChangeRotation(PlacableRotation.SouthEast);
                        building.ChangePosition(GridCell.Get(x1, y1).Pivot);
                    },
                    factoryCtor = null,
                    persistant = true,
					testForPlacementConflicts = false
                };

				mParams.ActionBeforeAdding += placing =>
				{
					var building = new Brineria.Game.PlayerBuilding(placing.BuildingEntity.ID);

					placing.PlayerBuildingEntity = building;

					placing.PlayerBuildingEntity.HasBase = true;
					placing.PlayerBuildingEntity.IsOpen = true;
					
					placing.PlayerBuildingEntity.contractQueue.Dequeue();

					// Showcase buildings always get their minimum floor count, and no model
					// assembly is started for them here.
					placing.PlayerBuildingEntity.Floors = placing.BuildingEntity.GetSettings().MinFloors;

					GameService.ActivePlayer.City.AddBuilding(building);

				};

                
                _buildingManager.Build(mParams, false);

                // Advancing by the entity's width puts buildings side by side with no gap between
                // them.
                x += mBEntity.SizeX;
            }

            // A single two-second wait follows the whole category, after all buildings have been
            // built.
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Places every non-OLD modular building from the player's current level up to the given level,
    /// searching around the terrain pivot under the camera.
    /// </summary>
    public void GenerateTillLevel(int level, BuildingUpgrade upgrade)
    {
        var mPosition = new Vector3(50f,0f,50f);

        CameraControl.Mono.GetPivotByTerrain(out mPosition);

        // No allowedCells is set, so the area predicate is not added and the search is bounded
        // only by the other tests.
        var mSearchParam = new BuildingPositionSearchParameters
                           {
            startPos = mPosition
        };

        var predicate = new GroupAndPredicate<BuildingEntity>();
        predicate.Add(entity => !TagUtility.HasTag(entity, GameTags.OLD));
        predicate.Add(entity => TagUtility.HasTag(entity, GameTags.MODULAR));

        var firstLvl = GameService.Active.Player.Level;

        // Runs once per level inclusive: a player at level 3 asked for level 5 gets levels 3, 4
        // and 5; a target below the current level places nothing.
        for (int i = firstLvl; i <= level; i++)
        {
            var lvl = i;
            // The level predicate is pushed for this pass and popped by RemoveLast at the end, so
            // only one level test is active at a time.
            predicate.Add(x => x.Level == lvl);

            var mBEntities =
                GameData.Buildings.Where(predicate).ToList();

            foreach (var buildingEntity in mBEntities)
            {
                var result = PlaceBuildingEntity(buildingEntity, mSearchParam, upgrade);

                if (result != null)
                {
                    // Each link can be null, so all three are checked before the decor slots are
                    // filled.
                    if (result.PlacingWrapper != null)
                    {
                        if (result.PlacingWrapper.complexBuilding != null)
                        {
                            result.PlacingWrapper.complexBuilding.FillAllDecorSlots();
                        }
                    }
                }
            }

            predicate.RemoveLast();
        }
    }

    /// <summary>
    /// None has no case in the overload of PlaceBuildingEntity that takes this value and makes it
    /// throw there.
    /// </summary>
    public enum BuildingUpgrade
    {
        None, Min, Max, Random
    }

    /// <summary>
    /// Builds one copy of each entity for every floor count from MinFloors to MaxFloors, one column
    /// per entity, with roads on each building's front cells.
    /// </summary>
    public IEnumerator GenerateWithUpgrades(IEnumerable<BuildingEntity> entities)
    {
        var mX = 2;
        var mY = 2;

        foreach (var buildingEntity in entities)
        {
            var mBackupY = mY;

            var mFloors = buildingEntity.GetSettings().MinFloors;

            // An entity with floors 1 to 3 gets three copies, built at 1, 2 and 3 floors.
            while (mFloors <= buildingEntity.GetSettings().MaxFloors)
            {
                var x = mX;
                var y = mY;
                var floors = mFloors;

                var mParams = new BuildingAddingParam(buildingEntity)
                {
                    actionAfterCreating = building =>
                    {
                        building.ChangeRotation(PlacableRotation.NorthWest);
                        building.ChangePosition(GridCell.Get(x, y).Pivot);
                    },
                    factoryCtor = null,
                    persistant = true,
					testForPlacementConflicts = false
                };

				mParams.ActionBeforeAdding += placing =>
				{
					var building = new Brineria.Game.PlayerBuilding(placing.BuildingEntity.ID);

					placing.PlayerBuildingEntity = building;

					placing.PlayerBuildingEntity.HasBase = true;
					placing.PlayerBuildingEntity.IsOpen = true;
					
					placing.PlayerBuildingEntity.contractQueue.Dequeue();

					placing.PlayerBuildingEntity.Floors = floors;

					GameService.ActivePlayer.City.AddBuilding(building);

				};


                var mPlacing = _buildingManager.Build(mParams, false);

				mPlacing.PlacingWrapper.AssembleRandom(
					mPlacing.PlayerBuildingEntity.Floors, keepOnlyPositive: true)
					.AsPromise()
					.Tap(()=>
					{
						mPlacing.PlacingWrapper.complexBuilding.FillAllDecorSlots();
					})
					.Done(() =>
					{
						mPlacing.PlacingWrapper.DispatchBuildingOpened();
                        
					});

                // Roads go on the building's front cells so every copy faces a road.
                _sceneRoadBuilder.PlaceRoads(mPlacing.BuildingMovementResult.FrontCells, RoadMaterialType.Asphalt);

                // Copies stack upward with a one-cell gap: a 2x3 entity placed at row 2 is
                // followed by copies at rows 6 and 10.
                mY += buildingEntity.SizeY + 1;
                
                mFloors += 1;
            }

            // The next entity's column starts one cell past this one's width, and mY returns to
            // the column's starting row.
            mX += buildingEntity.SizeX + 1;

            mY = mBackupY;
        }
        // The only yield is here, so every building is placed during the first step of the
        // iterator.
        yield return null;
    }

    /// <summary>
    /// Runs GenerateWithUpgrades for the non-OLD entities of one building class.
    /// </summary>
    public void GenerateCategoryWithUpgrades(BuildingClass desiredCategory)
    {
        var predicate = new GroupAndPredicate<BuildingEntity>();

        predicate.Add(item => !TagUtility.HasTag(item, GameTags.OLD));
        predicate.Add(item => item.Category == desiredCategory);

        GenerateWithUpgrades(GameData.Buildings.Where(predicate))
            .AsProxy()
            .Replay(true);
    }

    /// <summary>
    /// Runs GenerateWithUpgrades for the entities that the constructions window's category filter
    /// accepts, handing the iterator to AsPromise.
    /// </summary>
    public void GenerateCategoryWithUpgrades(ConstructionsWindowTools.Category desiredCategory)
    {
        GenerateWithUpgrades(
                GameData.Buildings.Where(x => WindowTools.constructions.ConstructionsByCategory(desiredCategory)(x)))
            .AsPromise();
    }

    #endregion

    public void GenerateAllCategories()
    {
        StartCoroutine(AllCategories());
    }

    /// <summary>
    /// Lays out non-OLD buildings for each of the first nine building classes in turn, in
    /// road-separated rows like GenerateCategory.
    /// </summary>
    public IEnumerator AllCategories()
    {
        var mGroupPredicate = new GroupAndPredicate<BuildingEntity>();

        mGroupPredicate.Add(entity => !TagUtility.HasTag(entity, GameTags.OLD));



        var x = 0;
        var y = 2;

        var mRoads = new List<GridCell>(50);

        for (int i = 0; i < 50; i++)
        {
            mRoads.Add(GridCell.Get(i, y));
        }

        _sceneRoadBuilder.PlaceRoads(mRoads, RoadMaterialType.Asphalt);
        y++;

        // Categories are the integer values 0 to 8 cast to BuildingClass.
        for (int i = 0; i < 9; i++)
        {
            var mCategory = (BuildingClass) i;

            Debug.Log("checking category " + mCategory);

            // The category predicate is pushed here and popped by RemoveLast below, so each pass
            // tests one category only.
            mGroupPredicate.Add(entity => entity.Category == mCategory);

            var mBuildings = GameData.Buildings.Where(mGroupPredicate).ToList();

            if (mBuildings.Count > 0)
            {
                Debug.Log("Enough buildings");

                for (int j = 0; j < mBuildings.Count; j++)
                {
                    // x and y are not reset between categories, so categories follow each other
                    // along the same rows.
                    if (x > 45)
                    {
                        x = 0;
                        y += 6;

                        mRoads = new List<GridCell>(50);

                        for(int k = 0; k < 50; k ++)
                            mRoads.Add(GridCell.Get(k, y));

                        _sceneRoadBuilder.PlaceRoads(mRoads, RoadMaterialType.Asphalt);
                        y++;
                    }

                    var mBEntity = mBuildings[j];

                    var x1 = x;
                    var y1 = y;

                    var mParams = new BuildingAddingParam(mBEntity)
                                  {
                        actionAfterCreating = building =>
                                              {
                            building.ChangeRotation(PlacableRotation.SouthEast);
                            building.ChangePosition(GridCell.Get(x1, y1).Pivot);
                        },
                        factoryCtor = null,
                        persistant = true,
						testForPlacementConflicts = false
                    };

					mParams.ActionBeforeAdding += placing =>
					{
						var building = new Brineria.Game.PlayerBuilding(placing.BuildingEntity.ID);

						placing.PlayerBuildingEntity = building;

						placing.PlayerBuildingEntity.HasBase = true;
						placing.PlayerBuildingEntity.IsOpen = true;

						placing.PlayerBuildingEntity.contractQueue.Dequeue();
						
						placing.PlayerBuildingEntity.Floors = placing.BuildingEntity.GetSettings().MinFloors;

						GameService.ActivePlayer.City.AddBuilding(building);
						
					};


                    var mPlacing = _buildingManager.Build(mParams, false);

                    // Unlike GenerateCategory, each building is assembled, gets its decor slots
                    // filled and dispatches the opened event.
                    mPlacing.PlacingWrapper.AssembleRandom(mPlacing.PlayerBuildingEntity.Floors, keepOnlyPositive: true)
                        .AsPromise()
                        .Tap(()=>
                    {
                        mPlacing.PlacingWrapper.complexBuilding.FillAllDecorSlots();
                    })
                        .Done(() =>
                              {
                            mPlacing.PlacingWrapper.DispatchBuildingOpened();
                        });

                    x += mBEntity.SizeX;
                }

                // Waits two seconds after each category that had buildings; an empty category only
                // logs and moves on.
                yield return new WaitForSeconds(2);
            }
            else
            {
                Debug.Log("no enough buildings");
            }

            mGroupPredicate.RemoveLast();

        }

    }


}
