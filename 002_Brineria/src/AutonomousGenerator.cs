/*
 * Builds a generated city layout on a grid and writes it into a player save. The constructor
 * caches static building categories once, optionally rings the allowed area with road cells, then
 * runs Flow as a promise, which stores the collected road cells in the parameters and resolves
 * completeDeferred. SplitCollection carves a rectangle into two smaller ones separated by a
 * one-cell road line. CellAreaFiller places buildings inside an area and records the cells it
 * claims in an occupied set it is handed. FillPlayerSave copies the placed buildings and roads
 * into the city, so it needs Flow to have assigned parameter.roads first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brineria;
using Brineria.Game;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using Promises;
using CityBuilder.Grid;
using UnityEngine;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;

public class AutonomousGenerator : CityGeneratorBase {


    /// <summary>
    /// Shared by every instance and by CellAreaFiller; filled once by PrepareCategories on first
    /// construction and then reused, so later changes to excludedBuildings or GameData do not reach
    /// it.
    /// </summary>
    public static List<RuntimeBuildingCategory> buildingGenerationCategories;

    public readonly AutonomousGenerationParameters parameter;

    /// <summary>
    /// Field initializers for roadCells and occupiedCells run before this body, so the road ring
    /// below can already use Occupy and roadCells. The building list in para is replaced, dropping
    /// anything an earlier run left there.
    /// </summary>
    public AutonomousGenerator(AutonomousGenerationParameters para) {
        if (buildingGenerationCategories == null) {
            PrepareCategories();
        }
        parameter = para;

        para.playerBuildingEntities = new List<PlayerBuilding>();
        
        if (parameter.roadAroundCity) {
            // The bounds are the cells with the lowest and highest hash code; the ring drawn below
            // runs between min's and max's coordinates.
            var min = para.allowedCells.GridCells.OrderBy(item => item.GetHashCode()).FirstOrDefault();
            var max = para.allowedCells.GridCells.OrderByDescending(item => item.GetHashCode()).FirstOrDefault();

            if (min != null && max != null) {
                GridCell currentCell;

                // Columns min.X and max.X cover every row inclusive, so the row loop below stops
                // before max.X. Occupy returns false for a cell already claimed, so each cell
                // enters roadCells once. Example: min (0,0) and max (4,3) give 4 rows on 2
                // columns, 8 cells, then x 0..3 on rows 0 and 3 add 6 more because (0,0) and (0,3)
                // are already claimed, 14 in all.
                for (int y = min.Y; y <= max.Y; y++) {
                    currentCell = GridCell.Get(min.X, y);
                    if (Occupy(currentCell)) {
                        roadCells.Add(currentCell);
                    }

                    currentCell = GridCell.Get(max.X, y);
                    if (Occupy(currentCell)) {
                        roadCells.Add(currentCell);
                    }
                }

                for (int x = min.X; x < max.X; x++) {
                    currentCell = GridCell.Get(x, min.Y);
                    if (Occupy(currentCell)) {
                        roadCells.Add(currentCell);
                    }

                    currentCell = GridCell.Get(x, max.Y);
                    if (Occupy(currentCell)) {
                        roadCells.Add(currentCell);
                    }
                }
            } else {
                Debug.Log("No min or max cel could be parsed");
            }
        }



        // Starts the flow at once; its end is signalled through completeDeferred.
        PromiseHelpers.AsPromise(Flow());
    }

    /// <summary>
    /// Dropped from every category in addition to buildings tagged OLD; only PrepareCategories
    /// reads it, so edits made after the categories exist have no effect until it runs again.
    /// </summary>
    public static List<string> excludedBuildings = new List<string>() { "colonist_trailer", "colonist_colony_3x3", "colonist_colony_3x4", "Small_house_05_old", "usa_house_02_broken", "Small_house_15_old", "diner_broken" };
    /// <summary>
    /// Only Large businesses and Living are marked includeToGeneration, so only they can be drawn
    /// as an area's main category. AreaFiller looks up All ecology by name, so renaming it stops
    /// the ecology fill. Categories may overlap; Small ecology is a subset of All ecology.
    /// </summary>
    public static void PrepareCategories() {
        buildingGenerationCategories = new List<RuntimeBuildingCategory>();

        var allBaseBuildings = GameData.Buildings.Where(item => !item.HasTag(GameTags.OLD) && !excludedBuildings.Contains(item.Name)).ToList();

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
            includeToGeneration = true,
            name = "Large businesses",
            buildings = allBaseBuildings.Where(item => item.Category == CityBuilder.Buildings.Data.BuildingClass.Business && item.EliteValue < 3).ToList()
        });

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
            name = "Trees without downside",
            buildings = allBaseBuildings.Where(item => item.Name == "tree_set_02").ToList()
        });

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
            name = "Small ecology",
            buildings = allBaseBuildings.Where(item => item.Category == CityBuilder.Buildings.Data.BuildingClass.Recreation && item.SizeX == 1 && item.SizeY == 1).ToList()
        });

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
            name = "All ecology",
            buildings = allBaseBuildings.Where(item => item.Category == CityBuilder.Buildings.Data.BuildingClass.Recreation).ToList()
        });

       

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
            includeToGeneration = true,
            name = "Living",
            buildings = allBaseBuildings.Where(item => item.Category == CityBuilder.Buildings.Data.BuildingClass.Living).ToList()
        });

        buildingGenerationCategories.Add(new RuntimeBuildingCategory() {
              name = "Micro businesses",
            buildings = allBaseBuildings.Where(item => item.Category == CityBuilder.Buildings.Data.BuildingClass.Business && item.SizeX == 1 && item.SizeY == 1).ToList()
        });
    }

    /// <summary>
    /// Only the promises in mParallelCoroutines are awaited, and none are added to it in this
    /// method. parameter.roads receives the roadCells list itself, not a copy.
    /// </summary>
    public IEnumerator Flow() {
        List<IPromise> mParallelCoroutines = new List<IPromise>();

        yield return PromiseHelpers.WhenAll(mParallelCoroutines);
        
        parameter.roads = roadCells;

        parameter.progress = 2f;
        


        // Resolving last means anyone waiting on completion finds roads and progress already set.
        PromiseHelpers.TryResolve(completeDeferred);
    }

    public List<GridCell> roadCells = new List<GridCell>();
    public HashSet<GridCell> occupiedCells = new HashSet<GridCell>();

    /// <summary>
    /// IDs follow the order in which buildings were added, starting at 0. Every road cell becomes
    /// an asphalt road entity; parameter.roads must already have been set by Flow.
    /// </summary>
    public override void FillPlayerSave(PlayerSave save) {
        PlayerCity city = save.player.City;
        int index = 0;
        foreach (var item in parameter.playerBuildingEntities) {
            item.ID = index;
            index++;
            city.AddBuilding(item);
        }
        
        foreach (var item in parameter.roads) {
            city.Entity.AddRoad(new RoadEntity(item) {
                MaterialType = CityBuilder.Roads.RoadMaterialType.Asphalt,
            });
        }
    }

    /// <summary>
    /// Splits the area once with a one-cell road line and returns how many new areas went into
    /// commonCollections: 0 when both sides span at most 2 × minAreaSize, in which case the area
    /// goes to finalCollections, otherwise 2. A side that is too short is never cut across; when
    /// both sides are long enough, the direction is random.
    /// </summary>
    private int SplitCollection(ICellArea area, ref List<ICellArea> commonCollections, ref List<ICellArea> finalCollections) {
        var min = area.GridCells.OrderBy(item => item.GetHashCode()).FirstOrDefault();
        var max = area.GridCells.OrderByDescending(item => item.GetHashCode()).FirstOrDefault();

        if (min == null || max == null) {
            return 0;
        }

        var rangeY = max.Y - min.Y;
        var rangeX = max.X - min.X;

        bool cutAfterSecondLine = false;

        if (rangeY <= parameter.minAreaSize * 2) {
            if (rangeX <= parameter.minAreaSize * 2) {
                finalCollections.Add(area);
                return 0;
            }
            else {
                cutAfterSecondLine = false;
            }
        }
        else if (rangeX <= parameter.minAreaSize * 2) {
            cutAfterSecondLine = true;
        }
        else {
            cutAfterSecondLine = UnityEngine.Random.Range(0, 2) == 1;
        }



        if (cutAfterSecondLine) {
            float cutPos = UnityEngine.Random.Range(0f, 1f);
            // The cut row stays at least minAreaSize above min.Y. Example: minAreaSize 3, min.Y 0,
            // max.Y 10 and cutPos 0.5 give 0 + 3 + (int)(4 × 0.5) = 5, so row 5 becomes road and
            // the halves are rows 0–4 and 6–10.
            int addedCut = min.Y + parameter.minAreaSize + (int)((rangeY - parameter.minAreaSize * 2) * cutPos);

            // The road line spans the full width inclusive. These cells go into roadCells without
            // Occupy, so they are not added to occupiedCells.
            for (int i = min.X; i < max.X + 1; i++) {
                roadCells.Add(GridCell.Get(i, addedCut));
            }

            commonCollections.Add(new CellArea(min, GridCell.Get(max.X, addedCut - 1)));
            commonCollections.Add(new CellArea(GridCell.Get(min.X, addedCut + 1), max));

            return 2;
        }
        else {

            float cutPos = UnityEngine.Random.Range(0f, 1f);
            // Same rule on the X axis: the cut column lies between min.X + minAreaSize and max.X −
            // minAreaSize.
            int addedCut = min.X + parameter.minAreaSize + (int)((rangeX - parameter.minAreaSize * 2) * cutPos);

            for (int i = min.Y; i < max.Y + 1; i++) {
                roadCells.Add(GridCell.Get(addedCut, i));
            }

            commonCollections.Add(new CellArea(min, GridCell.Get(addedCut - 1, max.Y)));
            commonCollections.Add(new CellArea(GridCell.Get(addedCut + 1, min.Y), max));
            return 2;
        }
    }

    /// <summary>
    /// Returns true only the first time a cell is claimed, which is how callers skip duplicates.
    /// </summary>
    private bool Occupy(GridCell gridCell) {
        return occupiedCells.Add(gridCell);
    }

    
    /// <summary>
    /// Its occupiedCells and roadCells are assigned by whoever creates it; when several fillers get
    /// the same set, each one's test sees the cells the others claimed.
    /// </summary>
    internal class CellAreaFiller {

        public AutonomousGenerationParameters parameters;
        public HashSet<GridCell> occupiedCells;
        public List<GridCell> roadCells;

        public float Progress { get; protected set; }
        /// <summary>
        /// Holds only the cells this filler placed buildings on; it drives Progress and the stop
        /// test of the ecology loop.
        /// </summary>
        public HashSet<GridCell> occupiedByThisFiller = new HashSet<GridCell>();

       

        /// <summary>
        /// First tries each building of one random generation category once, then tops up with
        /// random All ecology buildings. Each search starts at the midpoint of the area's min and
        /// max pivots. It accepts a spot only if none of its cells is taken and, for buildings that
        /// need a road, all front cells are road cells.
        /// </summary>
        public IEnumerator AreaFiller(ICellArea cellCollection) {
            RuntimeBuildingCategory cat = buildingGenerationCategories.Where(item => item.includeToGeneration).ToList().GetRandom();

            // Shuffles the shared static list in place, so the new order carries over to later
            // fillers.
            cat.buildings.Shuffle();

            foreach (BuildingEntity building in cat.buildings) {
                BuildingPositionSearchParameters searchParameters = new BuildingPositionSearchParameters() {
                    buildingEntity = building,
                    allowedCells = cellCollection,
                    startPos = (cellCollection.MaxCell.Pivot + cellCollection.MinCell.Pivot) / 2,
                    test = (result) => result.OccupiedCells.All(item => !occupiedCells.Contains(item)) && (!building.RequireRoad || result.FrontCells.All(item => roadCells.Contains(item)))
                };

                yield return GridOperations.AsyncRadialSpotFinder(searchParameters, spot => {
                    if (spot != null) {
                        var playerBuilding = new PlayerBuilding(building.ID);
                        playerBuilding.HasBase = true;
                        playerBuilding.IsOpen = true;
                        playerBuilding.contractQueue.Dequeue();

                        

                        playerBuilding.Floors = playerBuilding.GetBuilding().GetSettings().MinFloors;

                        playerBuilding.Rotation = spot.rotation;
                        playerBuilding.PivotPoint = building.StaticToPivotPoint(spot.position, spot.rotation);

                        parameters.playerBuildingEntities.Add(playerBuilding);

                        // The pooled result is used only to work out the footprint; its cells are
                        // copied into both sets before the entry goes back to the pool at the end
                        // of the block.
                        using (var entry = EntityMovementResult.ObjectPool.GetEntry()) {
                            EntityMovementResult result = entry.Value;

                            result.SetBuilding(building, spot.rotation, spot.position);

                            result.OccupiedCells.ForEach(cell => {
                                occupiedCells.Add(cell);
                                occupiedByThisFiller.Add(cell);
                            });
                        }
                    }
                });
                // Example: 6 claimed cells in a 24-cell area give Progress 0.25.
                Progress = (float)occupiedByThisFiller.Count / cellCollection.GridCells.Count;
            }

            cat = buildingGenerationCategories.Where(item => item.name == "All ecology").FirstOrDefault();
            if (cat == null) {
                yield break;
            }

            // Repeats until this filler has claimed as many cells as the area holds, or until no
            // building finds a spot; one that found none is not tried again.
            var candidates = cat.buildings.ToList();
            while (cellCollection.GridCells.Count > occupiedByThisFiller.Count && candidates.Count > 0) {
                var building = candidates.GetRandom();

                BuildingPositionSearchParameters searchParameters = new BuildingPositionSearchParameters() {
                    buildingEntity = building,
                    allowedCells = cellCollection,
                    startPos = (cellCollection.MaxCell.Pivot + cellCollection.MinCell.Pivot) / 2,
                    test = (result) => result.OccupiedCells.All(item => !occupiedCells.Contains(item)) && (!building.RequireRoad || result.FrontCells.All(item => roadCells.Contains(item)))
                };

                // Set inside the callback and read after the search has been awaited. A building
                // that was placed stays a candidate and can be placed again.
                bool placed = false;
                yield return GridOperations.AsyncRadialSpotFinder(searchParameters, spot => {
                    if (spot != null) {
                        placed = true;
                        var playerBuilding = new PlayerBuilding(building.ID);
                        playerBuilding.HasBase = true;
                        playerBuilding.IsOpen = true;
                        playerBuilding.contractQueue.Dequeue();

                        playerBuilding.Floors = playerBuilding.GetBuilding().GetSettings().MinFloors;

                        playerBuilding.Rotation = spot.rotation;
                        playerBuilding.PivotPoint = building.StaticToPivotPoint(spot.position, spot.rotation);

                        parameters.playerBuildingEntities.Add(playerBuilding);

                        using (var entry = EntityMovementResult.ObjectPool.GetEntry()) {
                            EntityMovementResult result = entry.Value;

                            result.SetBuilding(building, spot.rotation, spot.position);

                            result.OccupiedCells.ForEach(cell => {
                                occupiedCells.Add(cell);
                                occupiedByThisFiller.Add(cell);
                            });
                        }
                    }
                });
                Progress = (float)occupiedByThisFiller.Count / cellCollection.GridCells.Count;

                if (!placed) {
                    candidates.Remove(building);
                }
            }
            yield break;
        }
    }
}
