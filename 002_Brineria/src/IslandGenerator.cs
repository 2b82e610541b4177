/*
 * Builds an island's building list from an existing save. Flow, started as a promise by the
 * constructor, first replaces saved buildings named in restorations. It then marks the cells of
 * every saved building as occupied and runs BuildingEntitiesFiller to place counted buildings
 * inside matching zones. Finally it deletes the replaced buildings from the save and resolves
 * completeDeferred. occupiedCells is shared with the filler so each placement blocks later ones.
 * FillPlayerSave afterwards copies the collected buildings into another save.
 */
using CityBuilder.Building;
using CityBuilder.Building.Editing;
using CityBuilder.Grid;
using CityBuilder.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brineria.Game.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using CityBuilder.Buildings.Data;
using BRARIMEX.IO;
using Promises;
using Brineria.Game.Network;

public class IslandGenerator : CityGeneratorBase
{
    public readonly IslandGenerationParameters parameter;

    public HashSet<GridCell> occupiedCells = new HashSet<GridCell>();

    public IslandGenerator(IslandGenerationParameters para)
    {
        parameter = para;
        // Any list passed in on the parameters is discarded here, so the output holds only what
        // Flow produces.
        parameter.playerBuildingEntities = new List<PlayerBuilding>();
        Flow().AsPromise();
    }

    public System.Collections.IEnumerator Flow()
    {
        // A single pooled movement result is reused for every saved building in the second loop
        // and returned right after it.
        var movementResult = EntityMovementResult.ObjectPool.Get();

        var toRemove = DynamicArray<int>.Lazy.Get();

        int maxID = 0;
        foreach (var kvp in parameter.save.player.City.Entity.buildings)
        {
            PlayerBuilding mEntity = kvp.Value;

            if (mEntity.ID > maxID)
            {
                maxID = mEntity.ID;
            }

            // Restorations are scanned linearly, and break keeps only the first matching key. With
            // pairs (12,40) and (12,50), building type 12 is replaced by 40 and the second pair is
            // ignored. A value of 0 or less only schedules removal and places nothing.
            for (int i = 0; i < parameter.restorations.size; i++)
            {
                var restoration = parameter.restorations.array[i];

                if (restoration.key == mEntity.BuildingID)
                {
                    // The key is collected rather than removed now, because removing from the
                    // dictionary inside this foreach would break the enumeration.
                    toRemove.Add(kvp.Key);

                    int newID = restoration.value;

                    if (newID > 0)
                    {
                        BuildingSpot spot = new BuildingSpot();
                        {
                            // The replacement is placed at the old building's static point and
                            // rotation.
                            spot.position = mEntity.Building.PivotToStaticPoint(mEntity.PivotPoint, mEntity.Rotation);
                            spot.rotation = mEntity.Rotation;
                        }

                        var ticket = BuildingPlacementTool.Mono.PlaceBuilding(newID, spot);

                        ticket.ChangeRotation(spot.rotation);
                        ticket.ChangePosition(spot.position);

                        ticket.SaveData();

                        var newEntity = ticket.PlayerBuildingEntity;

                        // The new entity gets the same setup as filled buildings and is added to
                        // the output list.
                        IslandGenerator.FixBuilding(newEntity);
                        newEntity.HasBase = true;
                        newEntity.IsOpen = true;
                        parameter.playerBuildingEntities.Add(newEntity);
                    }
                    break;
                }
            }
        }

        // This loop still sees buildings scheduled for removal, because removal happens only after
        // the filler. Their cells therefore stay blocked while new buildings are placed.
        foreach (var kvp in parameter.save.player.City.Entity.buildings)
        {
            PlayerBuilding mEntity = kvp.Value;

            var spot = mEntity.Building.PivotToStaticPoint(mEntity.PivotPoint, mEntity.Rotation);

            movementResult.SetBuilding(mEntity.Building, mEntity.Rotation, spot);

            occupiedCells.UnionWith(movementResult.OccupiedCells);
        }

        EntityMovementResult.ObjectPool.Return(movementResult);

        BuildingEntitiesFiller filler = new BuildingEntitiesFiller();
        {
            filler.occupiedCells = occupiedCells;
            filler.parameters = parameter;
        }

        // Flow pauses here until the filler's coroutine has finished.
        yield return filler.Flow().AsPromise();

        for (int idIndex = 0; idIndex < toRemove.size; idIndex++)
        {
            var playerBuildingID = toRemove.array[idIndex];
            parameter.save.player.City.Entity.buildings.Remove(playerBuildingID);
        }

        // The pooled array goes back by ref after the removals, which is why it is not touched
        // afterwards.
        DynamicArray<int>.Lazy.Return(ref toRemove);

        completeDeferred.TryResolve();
    }

    /// <summary>
    /// IDs are reassigned from list position, so restored and filled buildings become 0..n-1 in the
    /// order they were added. Any ID set earlier is overwritten.
    /// </summary>
    public override void FillPlayerSave(PlayerSave save)
    {
        var city = save.player.City;

        for (int i = 0; i < parameter.playerBuildingEntities.Count; i++)
        {
            var mProperty = parameter.playerBuildingEntities[i];
            mProperty.ID = i;
            city.AddBuilding(mProperty);
        }
    }

    /// <summary>
    /// Removes one entry from the contract queue and sets Floors to at least 1, so MinFloors 0
    /// gives 1 and MinFloors 3 gives 3. When the building has modules, it then adds one layout
    /// module per floor, taken with GetWrapped(i), skipping null results.
    /// </summary>
    public static void FixBuilding(PlayerBuilding mEntity)
    {
        mEntity.contractQueue.Dequeue();

        var buildingSettings = mEntity.Building.GetSettings();
        mEntity.Floors = Math.Max(1, buildingSettings.MinFloors);

        if (mEntity.Building.buildingModules.Count > 0)
        {
            for (int i = 0; i < mEntity.Floors; i++)
            {
                //Ignore if there's no module
                BuildingModule tModule = mEntity.Building.buildingModules.GetWrapped(i);
                if (tModule == null)
                {
                    continue;
                }

                mEntity.Layout.AddModule(new PlayerBuildingModule(tModule));
            }
        }
    }


    public class BuildingEntitiesFiller
    {
        public IslandGenerationParameters parameters;
        public HashSet<GridCell> occupiedCells;
        public float Progress { get; protected set; }


        /// <summary>
        /// For each entity type, every copy starts a radial search from a random cell of that
        /// type's building zone. If the map has no zone for that purpose, the search starts from
        /// cell (0,0). The test accepts a spot only when none of its cells is occupied and every
        /// cell lies in a zone with the same purpose. A copy with no accepted spot is skipped.
        /// </summary>
        public System.Collections.IEnumerator Flow()
        {
            for (int i = 0; i < parameters.buildingEntities.size; i++)
            {
                var tBuildingMeta = parameters.buildingEntities.array[i];

                BuildingEntity mBuildingEntity = tBuildingMeta.entity.AsConstruction();

                var areaPurpose = BuildZoneHelper.FromEntity(mBuildingEntity);

                var map = parameters.save.player.City.Map;
                var buildZone = map.GetBuildingZone(areaPurpose);

                for (int mIndex = 0; mIndex < tBuildingMeta.count; ++mIndex)
                {
                    // Reset for every copy so that a failed search cannot reuse the previous
                    // copy's spot.
                    BuildingSpot spot = null;

                    GridCell startcell = 
                        buildZone == null 
                        ? GridCell.Get(0, 0) 
                        : buildZone.Area.GetRandom();

                    var startPos = startcell.Pivot;

                    yield return GridOperations.AsyncRadialSpotFinder(
                        new BuildingPositionSearchParameters
                        {
                            buildingEntity = mBuildingEntity,
                            startPos = startPos,
                            test = (result) =>
                            {
                                var resultPositions = result.OccupiedCells;

                                bool success = resultPositions.All(
                                    item =>
                                    {
                                        return !occupiedCells.Contains(item);
                                    }
                                );

                                success &= resultPositions.All(
                                    (it) =>
                                    {
                                        var zone = map.GetBuildingZone(it.X, it.Y);

                                        return zone != null && zone.AreaPurpose == areaPurpose;
                                    }
                                );

                                return success;
                            }
                        },
                        (s) =>
                        {
                            spot = s;
                        }).AsPromise();

                    if (spot != null)
                    {
                        // The returned promise is not waited for; the new cells join occupiedCells
                        // inside the GetByID callback.
                        PlaceBuilding(mBuildingEntity, spot);
                    }

                    // Uses the type index i, not the copy index, so progress stays the same across
                    // copies of one type. With 10 types and i=3 it reads 0.3, and this loop never
                    // writes 1.
                    parameters.progress = ((float)i / (float)parameters.buildingEntities.size);
                }

                // Yields a frame after types 0, 8, 16 and so on, spreading the work over several
                // frames.
                if ((i & 7) == 0)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Rejects with null when no entity is found or it has no modules. Otherwise it converts
        /// the static spot back to a pivot point, sets up the building, adds it to the output list,
        /// records its cells as occupied, and resolves.
        /// </summary>
        private IPromise PlaceBuilding(BuildingEntity mBuildingEntity, BuildingSpot spot)
        {
            Deferred retVal = new Deferred();

            BuildingModuleParser.GetByID(mBuildingEntity.ID, entity =>
            {
                if (entity == null || entity.buildingModules.IsNullOrEmpty())
                {
                    retVal.Reject(null);
                    return;
                }

                var mEntity = new PlayerBuilding(entity.ID);

                mEntity.PivotPoint = entity.StaticToPivotPoint(spot.position, spot.rotation);
                mEntity.Rotation = spot.rotation;
                mEntity.HasBase = true;
                mEntity.IsOpen = true;

                FixBuilding(mEntity);

                parameters.playerBuildingEntities.Add(mEntity);

                // The using block returns the pooled movement result once the cells have been
                // copied out.
                using (var movementPool = EntityMovementResult.ObjectPool.GetEntry())
                {
                    var movementResult = movementPool.Value;

                    movementResult.SetBuilding(entity, spot.rotation, spot.position);

                    var cells = movementResult.OccupiedCells;

                    for (int occupyIndex = 0; occupyIndex < cells.Count; occupyIndex++)
                    {
                        var it = cells[occupyIndex];
                        occupiedCells.Add(it);
                    }
                }

                retVal.Resolve();
            });

            return retVal;
        }
    }
}
