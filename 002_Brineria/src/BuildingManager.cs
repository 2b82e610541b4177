/*
 * Keeps the list of buildings placed in the scene, creates new ones from a BuildingAddingParam,
 * and looks them up by game object, entity, grid cell or distance. Awake creates the public
 * read-only view and registers the manager and that view with Services; Start then fetches the
 * displayer, grid and road services that the lookups rely on. Build, BuildMany and AsyncBuild all
 * create buildings through a shared creation step, then add them to the list. Each building
 * removes itself from the list when it is disposed. Static helpers search the active player's city
 * for unlocked buildings of a given layout type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria.Data;
using Brineria.Game;
using Newtonsoft.Json.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Brineria;

/// <summary>
/// Factory class for adding and removing buildings
/// </summary>

/// <summary>
/// Attach this to the scene manager only
/// </summary>
[RequireEditor(typeof(BuildingManager))]
public class BuildingManager : MonoBehaviour, IBuildingManager
{

    /// <summary>
    /// Overwritten in Start with the instance from Services. GetByGameObject scans its
    /// placedWrappers.
    /// </summary>
    public BuildingDisplayer buildingDisplayer;
    private SceneRoadBuilder _sceneRoadBuilder;
    /// <summary>
    /// Supplies gridCellWatcher to GetByCell. It is null until Start has run.
    /// </summary>
    private GridManager _gridManager;
    private GridOperations _gridOperations;

    /// <summary>
    /// Backing store behind PlacedBuildings. Items are added by the build methods and removed by
    /// Disposing handlers, so disposing a building is how it leaves this list.
    /// </summary>
    [ViewField]
    private readonly RangeObservableCollection<IPlacingBuilding> mPlacedBuildings = new RangeObservableCollection<IPlacingBuilding>();


    /// <summary>
    /// Created in Awake around mPlacedBuildings, so it reflects every change to that list. It is
    /// null before Awake.
    /// </summary>
    [ViewField]
    public PublicReadonlyObservableCollection<IPlacingBuilding> PlacedBuildings { get; private set; }

    /// <summary>
    /// Finds the building owning one of the displayer's colliders by checking each wrapper's
    /// collider objects for reference equality with the argument. Returns null if no wrapper
    /// matches.
    /// </summary>
    public IPlacingBuilding GetByGameObject(GameObject pGameObject)
    {
        foreach (var storedWrapper in buildingDisplayer.placedWrappers)
        {
            // Cull all wrappers that don't have a construction manager or placingbuilding attached
            if (storedWrapper.complexBuilding == null) continue;
            if (storedWrapper.placingBuilding == null) continue;

            foreach (var col in storedWrapper.buildingColliders)
            {
                if (col == null) continue;
                if (col.gameObject == pGameObject) return storedWrapper.placingBuilding;
            }
        }

        return null;
    }

    /// <summary>
    /// Linear scan over PlacedBuildings that returns the first building whose PlayerBuildingEntity
    /// equals the argument, or null. Null slots are skipped.
    /// </summary>
    public IPlacingBuilding GetByEntity(PlayerBuilding entity)
    {
        for (int i = 0; i < PlacedBuildings.Count; i++)
        {
            IPlacingBuilding building = PlacedBuildings[i];
            if (building == null)
                continue;

            if (building.PlayerBuildingEntity == entity)
                return building;
        }

        return null;
    }

    /// <summary>
    /// Same linear scan as GetByEntity, but matching on BuildingEntity.
    /// </summary>
    public IPlacingBuilding GetByBuildingEntity(BuildingEntity buildingEntity)
    {
        for (int i = 0; i < PlacedBuildings.Count; i++)
        {
            IPlacingBuilding building = PlacedBuildings[i];
            if (building == null)
                continue;

            if (building.BuildingEntity == buildingEntity)
                return building;
        }

        return null;
    }

    public IPlacingBuilding GetByPosition(Vector3 position)
    {
        // Converts the world position to its containing grid cell, then uses the
        // confirmed-building lookup.
        return GetByCell(GridCell.FromPosition(position));
    }

    public IPlacingBuilding GetByCell(GridCell pCell)
    {
        // confirmed buildings only, use to look at a pre-moved building
        if (_gridManager.gridCellWatcher.confirmedBuildings.TryGetValue(pCell, out var placing))
            return placing;

        return null;
    }

    /// <summary>
    /// Returns the visible building whose center is closest to position among those accepted by
    /// cond, or null if there is none. Squared distances are compared, which gives the same order
    /// as real distances without a square root.
    /// </summary>
    public IPlacingBuilding FindNearest(Vector3 position, Func<IPlacingBuilding, bool> cond)
    {
        IPlacingBuilding res = null;
        float best = float.MaxValue;
        for (int i = 0; i < PlacedBuildings.Count; i++)
        {
            IPlacingBuilding building = PlacedBuildings[i];
            float delta = (building.BuildingMovementResult.CenterPoint - position).sqrMagnitude;
            // The distance test runs first, so cond is only called for buildings closer than the
            // current best. cond must not be null.
            if (delta < best && cond(building) && !building.Hidden)
            {
                best = delta;
                res = building;
            }
        }

        return res;
    }

    /// <summary>
    /// Same as FindNearest, but computes the position of the cell instead of center of building
    /// </summary>
    /// <param name="position"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
    public IPlacingBuilding FindNearestByCell(Vector3 position, Func<IPlacingBuilding, bool> filter)
    {
        IPlacingBuilding res = null;
        float best = float.MaxValue;

        // Here a null filter accepts every building. Hidden buildings are skipped before the
        // filter is called.
        for (int j = 0, l = PlacedBuildings.Count; j < l; j++)
        {
            IPlacingBuilding building = PlacedBuildings[j];
            if (building.Hidden)
                continue;

            if (filter != null && !filter(building))
                continue;

            var extent = building.BuildingMovementResult.OccupiedCells;

            // A building's distance is the distance to its nearest occupied cell center. For a
            // large building, a cell on its edge can win even when its center is far away.
            for (int i = 0, c = extent.Count; i < c; i++)
            {
                var cell = building.BuildingMovementResult.OccupiedCells[i];

                float delta = (cell.Center - position).sqrMagnitude;
                if (delta < best)
                {
                    best = delta;
                    res = building;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Builds multiple buildings at once
    /// </summary>
    /// <param name="buildingAddingParams">Parameters for building</param>
    /// <returns>A List of IPlacingBuildings</returns>
    public List<IPlacingBuilding> BuildMany(IEnumerable<BuildingAddingParam> buildingAddingParams)
    {
        // Params with a null buildingEntity are dropped before creation, and params whose creation
        // returns null are dropped after it. The survivors are added to the list in one AddRange.
        var result = buildingAddingParams.Where(x => x.buildingEntity != null).Select
            (mBuildingAddingParam => GetPlacingByBuildingParam(mBuildingAddingParam)).Where(mPlacing => mPlacing != null).ToList();

        mPlacedBuildings.AddRange(result);
        return result;
    }

    /// <summary>
    /// Build a building based on a BuildingAddingParam
    /// </summary>
    /// <param name="buildingAddingParam">The parameters for the building</param>
    /// <param name="testPlacedLazy"></param>
    /// <returns>IPlacingBuilding for the new building</returns>
    public IPlacingBuilding Build(BuildingAddingParam buildingAddingParam, bool testPlacedLazy = false)
    {
        // Returns null without touching the list when creation fails, for example when a placement
        // conflict test rejects the building.
        var mPlacing = GetPlacingByBuildingParam(buildingAddingParam, testPlacedLazy);

        if (mPlacing != null)
        {
            this.mPlacedBuildings.Add(mPlacing);
            // Removes the building from the list once it is disposed.
            mPlacing.Disposing += (source, disposing) =>
            {
                if (disposing)
                {
                    this.mPlacedBuildings.Remove(mPlacing);
                }
            };

            return mPlacing;
        }

        return null;
    }

    /// <summary>
    /// Build a building asyncronously based on a BuildingAddingParam
    /// </summary>
    /// <param name="buildingAddingParam">The parameters for the building</param>
    /// <param name="callback">Callback to execute when building is done</param>
    public void AsyncBuild(BuildingAddingParam buildingAddingParam, Action<IPlacingBuilding> callback)
    {
        // Only params with waitForFinish set are handled. For any other param nothing is created
        // and the callback is never invoked.
        if (buildingAddingParam.waitForFinish)
        {
            AsyncGetPlacingByBuildingParam(buildingAddingParam, building =>
            {
                // A null result means the conflict test failed inside the Finishing handler. The
                // callback still runs, with null.
                if (building != null)
                {
                    this.mPlacedBuildings.Add(building);
                    building.Disposing += (source, disposing) =>
                    {
                        if (disposing)
                        {
                            this.mPlacedBuildings.Remove(building);
                        }
                    };
                    callback(building);
                }
                else
                {
                    callback(null);
                }
            });
        }
    }

    /// <summary>
    /// Shared creation step. It builds the PlacingBuilding, runs the optional hooks, rejects
    /// conflicting placements, hooks disposal, optionally gets a unit of work, and records the
    /// param. The new building is not added to the list here; the callers add it.
    /// </summary>
    private IPlacingBuilding GetPlacingByBuildingParam(BuildingAddingParam buildingAddingParam, bool testPlacedLazy = false)
    {
        if (buildingAddingParam == null)
            return null;

        // A factoryCtor, when given, replaces the default constructor. It receives the whole
        // param, and its result is used as is.
        PlacingBuilding mPlacing =
            buildingAddingParam.factoryCtor == null ?
                new PlacingBuilding(buildingAddingParam.buildingEntity, buildingAddingParam.persistant) :
                buildingAddingParam.factoryCtor(buildingAddingParam);

        // Runs before any placement test, so the hook can still adjust the building's position or
        // footprint that the tests then read.
        if (buildingAddingParam.actionAfterCreating != null)
        {
            buildingAddingParam.actionAfterCreating(mPlacing);
        }

        if (buildingAddingParam.testForPlacementConflicts)
        {
            // testPlacedLazy chooses the lazy variant of the test against placed buildings.
            bool overlapping =
                testPlacedLazy ?
                    GridOperations.LazyTestAgainstPlaced(mPlacing.BuildingMovementResult) :
                    GridOperations.TestAgainstPlaced(mPlacing.BuildingMovementResult);

            // Creation is abandoned if either the placed-building test or the edited-building test
            // returns false. The Disposing handler is not attached in that case.
            if (!overlapping || !GridOperations.TestAgainstEdited(mPlacing.BuildingMovementResult))
            {
                return null;
            }
        }

        mPlacing.Disposing += (source, disposing) =>
        {
            if (disposing)
            {
                this.mPlacedBuildings.Remove(mPlacing);
            }
        };

        // GetUnitOfWork is only called for non-persistant buildings.
        if (!buildingAddingParam.persistant)
        {
            mPlacing.GetUnitOfWork();
        }

        // This hook runs after the conflict tests pass, so it only sees buildings that will be
        // returned.
        if (buildingAddingParam.ActionBeforeAdding != null)
        {
            buildingAddingParam.ActionBeforeAdding(mPlacing);
        }

        // Stores the param on the building so later code can see how it was created.
        mPlacing.BuildingParameter = buildingAddingParam;

        return mPlacing;
    }

    /// <summary>
    /// Creates the building at once, but defers the conflict test, disposal hook and callback until
    /// the param raises Finishing. Unlike the synchronous path, it runs only TestAgainstPlaced and
    /// never calls ActionBeforeAdding.
    /// </summary>
    private void AsyncGetPlacingByBuildingParam(BuildingAddingParam buildingAddingParam, Action<IPlacingBuilding> callback)
    {
        PlacingBuilding mPlacing =
            buildingAddingParam.factoryCtor == null ?
                new PlacingBuilding(buildingAddingParam.buildingEntity, buildingAddingParam.persistant) :
               buildingAddingParam.factoryCtor(buildingAddingParam);

        if (buildingAddingParam.actionAfterCreating != null)
        {
            buildingAddingParam.actionAfterCreating(mPlacing);
        }

        // The handler is attached to the param, so the callback fires only if Finishing is raised
        // after this point.
        buildingAddingParam.Finishing += () =>
        {
            if (buildingAddingParam.testForPlacementConflicts)
            {
                if (!GridOperations.TestAgainstPlaced(mPlacing.BuildingMovementResult))
                {
                    if (callback != null)
                        callback(null);
                    return;
                }
            }

            mPlacing.Disposing += (source, disposing) =>
            {
                if (disposing)
                {
                    this.mPlacedBuildings.Remove(mPlacing);
                }
            };

            if (!buildingAddingParam.persistant)
            {
                mPlacing.GetUnitOfWork();
            }

            mPlacing.BuildingParameter = buildingAddingParam;

            if (callback != null)
                callback(mPlacing);
        };
    }

    public void RemoveAll()
    {
        var watch = new System.Diagnostics.Stopwatch();
        watch.Start();

        // Snapshot of the list, because each Dispose below removes its building from
        // mPlacedBuildings while the loop runs.
        var placing = new List<IPlacingBuilding>(mPlacedBuildings);

        var tracker = Services.Get<BuildingGrassTracker>();

        if (tracker != null)
        {
            // Passes every building's movement result as the first list and an empty second list.
            // The grass change is made in one batch before any building is disposed.
            tracker.ChangeGrass(placing.Select(item => item.BuildingMovementResult).ToList(),
                new List<IBuildingMovementResult>());
        }

        foreach (var item in placing)
        {
            try
            {
            }
            catch (Exception)
            {
                Debug.Log("Unable to delete " + item.Name);
            }

            // Roads are flagged as being destroyed before Dispose, so their own disposal code can
            // tell a bulk removal apart.
            IPlacingRoad road = item as IPlacingRoad;

            if (road != null)
            {
                road.IsBeingDestroyed = true;
            }
             

            item.Dispose();    //dispose will remove from the list on it's own
        }

        // Reports the elapsed time of the whole removal as a notification with a value of 3f.
        GameNotify.Display("Removal of all buildings took " + watch.Elapsed, 3f);
    }

    /// <summary>
    /// Fetches the services that the lookups depend on. It runs after Awake, so other components
    /// can already find this manager through Services at that point.
    /// </summary>
    private void Start()
    {
        buildingDisplayer = Services.Get<BuildingDisplayer>();
        this._sceneRoadBuilder = Services.Get<SceneRoadBuilder>();
        this._gridManager = Services.Get<GridManager>();
        this._gridOperations = Services.Get<GridOperations>();
    }

    /// <summary>
    /// Creates PlacedBuildings before binding it. Both bindings point to this instance and this
    /// view.
    /// </summary>
    void Awake()
    {
        this.PlacedBuildings = new PublicReadonlyObservableCollection<IPlacingBuilding>(this.mPlacedBuildings);

        Services.Bind<IBuildingManager>().ToConstant(this);
        Services.Bind<PublicReadonlyObservableCollection<IPlacingBuilding>>().ToConstant(PlacedBuildings);
    }

    [Obsolete("No capitol in MN project")]
    public static BuildingEntity GetCapitolEntity()
    {
        // Still queries GameData for the first entity flagged IsCapitol, or returns null.
        return GameData.Buildings.FirstOrDefault(it => it.IsCapitol);
    }

    /// <summary>
    /// Always returns null, as does GetHelipadBuilding.
    /// </summary>
    [Obsolete("No capitol in MN project")]
    public static IPlacingBuilding GetCapitol()
    {
        return null;
    }

    [Obsolete("No HelipadBuilding in MN project")]
    public static IPlacingBuilding GetHelipadBuilding()
    {
        return null;
    }

    /// <summary>
    /// Each of these getters returns the first unlocked placed building of one layout type in the
    /// active player's own city.
    /// </summary>
    public static IPlacingBuilding GetProductStorage()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.ProductStorage);
    }

    public static IPlacingBuilding GetRawStorage()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.RawStorage);
    }

    public static IPlacingBuilding GetTradePort()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.TradePort);
    }

    public static IPlacingBuilding GetWorldMap()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.WorldMap);
    }

    public static IPlacingBuilding GetChestAltar()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.ChestsAltar);
    }

    public static IPlacingBuilding GetVillageTrade()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.VillageTrade);
    }

    public static IPlacingBuilding GetWorldTrade()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.WorldTrade);
    }

    public static IPlacingBuilding GetAchievementsBuilding()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.Achievements);
    }

    public static IPlacingBuilding GetMauiChallengeBuildings()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.MauiChallenge);
    }

    public static IPlacingBuilding GetBazaar()
    {
        return GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType.Bazaar);
    }

    /// <summary>
    /// Rents a pooled buffer, asks for at most one match in the player's own city (cityId 0,
    /// maxCount 1), and returns element 0. The using block gives the buffer back to the pool on
    /// exit.
    /// </summary>
    public static IPlacingBuilding GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType type)
    {
        using (var buffer = DynamicArray<IPlacingBuilding>.Get())
        {
            GetUnlockedPlacing(type, buffer, 0, 1);
            return buffer.Get(0);
        }
    }

    /// <summary>
    /// Adds to buffer every placed building in the city that passes all unlock checks and matches
    /// the layout. The buffer is not cleared first.
    /// </summary>
    public static void GetUnlockedPlacing(Brineria.Game.UI.ConstructionInfoLayout.LayoutType type, DynamicArray<IPlacingBuilding> buffer, int cityId = 0, int maxCount = 0)
    {
        Player player = GameService.ActivePlayer;
        // A cityId of 0 or below means the player's own city; any other value is looked up in the
        // player's country.
        PlayerCity city = cityId <= 0 ? player.City : player.country.GetCity(cityId);

        using (var it = city.Entity.buildings.GetEnumerator())
        {
            while (it.MoveNext())
            {
                PlayerBuilding playerBuilding = it.Current.Value;
                if (playerBuilding == null)
                    continue;

                // A building whose level is above the player's level is treated as locked.
                if (playerBuilding.Building.Level > player.Level)
                    continue;

                if (!playerBuilding.HasBase)
                    continue;

                if (!playerBuilding.IsOpen)
                    continue;

                var questRequirement = playerBuilding.Building.GetSettings().RequiredQuestID;
                // A RequiredQuestID of 0 or below means no quest is needed. Otherwise the quest
                // must be complete for this player.
                var questUnlock = questRequirement <= 0 || StaticQuestCondition.Complete(questRequirement).Satisfy(player);

                if (!questUnlock)
                    continue;

                bool isLayout = Brineria.Game.UI.ConstructionInfoLayout.IsLayout(playerBuilding.Building, type);

                if (!isLayout)
                    continue;

                IPlacingBuilding placed = playerBuilding.GetPlacingBuilding();

                if (placed == null)
                    continue;

                // HasForceTerritoryUnlock lets a building count even when its territory is still
                // locked.
                if (!playerBuilding.Building.HasForceTerritoryUnlock && !city.Map.IsTerritoryUnlocked(placed))
                    continue;

                buffer.Add(placed);

                // maxCount is a countdown. With maxCount 1 it reaches 0 after the first add and
                // the method returns. With the default 0 it goes to -1 and never hits 0, so every
                // match is collected.
                maxCount--;
                if (maxCount == 0)
                    return;
            }
        }
    }

    /// <summary>
    /// Get first placed building of building entity
    /// </summary>
    /// <param name="entity">BuildingEntity to search for</param>
    /// <returns>First IPlacingBuilding of BuildingEntity</returns>
    public static IPlacingBuilding GetFirstPlacing(Brineria.Game.BuildingEntity entity)
    {
        // A null entity returns null at once, without enumerating.
        if (entity == null)
            return null;

        using (var it = GameService.ActivePlayer.City.Entity.buildings.GetEnumerator())
        {
            while (it.MoveNext())
            {
                PlayerBuilding playerBuilding = it.Current.Value;

                if (playerBuilding == null)
                    continue;

                if (playerBuilding.BuildingID != entity.ID)
                    continue;

                // Returns at the first PlayerBuilding whose ID matches, even when it has no
                // placing building. In that case the result is null and later matches are not
                // checked.
                return playerBuilding.GetPlacingBuilding();
            }
        }

        return null;
    }

    /// <summary>
    /// Type 1 maps to raw storage and type 2 to product storage. Every other value returns null.
    /// </summary>
    public static IPlacingBuilding GetStorage(int type)
    {
        switch (type)
        {
            case 1: return GetRawStorage();
            case 2: return GetProductStorage();
            default: return null;
        }
    }

    /// <summary>
    /// Adds every building definition in GameData that matches the layout. Unlike
    /// GetUnlockedPlacing, it does no unlock, level or placement checks and does not clear the
    /// buffer.
    /// </summary>
    public static void GetBuildingEntitities(Brineria.Game.UI.ConstructionInfoLayout.LayoutType type, DynamicArray<BuildingEntity> buffer)
    {
        using (var it = GameData.Buildings.GetEnumerator())
        {
            while (it.MoveNext())
            {
                var entity = it.Current;
                if (Brineria.Game.UI.ConstructionInfoLayout.IsLayout(entity, type))
                {
                    buffer.Add(entity);
                }
            }
        }
    }
}
