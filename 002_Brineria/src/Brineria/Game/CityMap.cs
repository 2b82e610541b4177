/*
 * Wraps a map's raw zone data for one player city and answers spatial questions about it: which
 * build zone or territory a cell lies in, and whether a building's footprint sits entirely on
 * unlocked territory. Build zones, territories and the set of occupiable cells are each built
 * lazily on first access from mapEntity and then kept for the object's lifetime, so later changes
 * to those entities are not picked up. Territory zones are matched by id against cityMapEntity,
 * while the lock state itself is asked of City. Footprint checks read
 * IBuildingMovementResult.OccupiedCells and test each cell in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using JetBrains.Annotations;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    public class CityMap
    {
        /// <summary>
        /// Null until BuildZones is first read; then it holds one MapBuildZone per entry of
        /// mapEntity.BuildZones, in the same order.
        /// </summary>
        protected List<MapBuildZone> buildZones;
        public readonly PlayerCity City;

        protected readonly MapEntity mapEntity;
        public readonly CityMapEntity cityMapEntity;

        /// <summary>
        /// Holds purpose-to-zone results from GetBuildingZone(AreaPurpose); only successful lookups
        /// are stored.
        /// </summary>
        protected Dictionary<AreaPurpose, MapBuildZone> areaPurposeMap = new Dictionary<AreaPurpose, MapBuildZone>();

        /// <summary>
        /// Keyed by territoryId; filled on the first read of Territories and never rebuilt.
        /// </summary>
        protected Dictionary<int, MapTerritory> territories;
        protected HashSet<GridCell> allOccupiableCells;

        /// <summary>
        /// city is not null-checked here, though GetLockedTerritory and the cell-based
        /// IsTerritoryUnlocked call into it.
        /// </summary>
        public CityMap(PlayerCity city, MapEntity mapEntity, CityMapEntity cityMapEntity)
        {
            if (mapEntity == null) throw new ArgumentNullException("mapEntity");
            if (cityMapEntity == null) throw new ArgumentNullException("cityMapEntity");

            this.City = city;
            this.mapEntity = mapEntity;
            this.cityMapEntity = cityMapEntity;
        }

        public List<MapBuildZone> BuildZones
        {
            get
            {
                if (buildZones == null)
                {
                    var buildZoneEntities = mapEntity.BuildZones;
                    buildZones = new List<MapBuildZone>(buildZoneEntities.Count);
                    foreach (var buildZoneEntity in buildZoneEntities)
                    {
                        buildZones.Add(new MapBuildZone(mapEntity.GetCells(buildZoneEntity), buildZoneEntity.purpose));
                    }
                }
                return buildZones;
            }
        }

        public Dictionary<int, MapTerritory> Territories
        {
            get
            {
                if (territories == null)
                {
                    var territoryZoneEntities = mapEntity.Territories;
                    territories = new Dictionary<int, MapTerritory>(territoryZoneEntities.Count);
                    foreach (var territoryZoneEntity in territoryZoneEntities)
                    {
                        var territoryId = territoryZoneEntity.territoryId;
                        var territoryEntity = GetTerritoryEntity(territoryId);
                        // A territory zone whose id has no TerritoryEntity in cityMapEntity is
                        // logged and left out, so Territories can hold fewer entries than
                        // mapEntity.Territories.
                        if (territoryEntity == null)
                        {
                            Debug.LogError("Can't find TerritoryEntity: " + territoryId);
                            continue;
                        }
                        // Dictionary.Add throws if two territory zones carry the same territoryId.
                        territories.Add(territoryId, new MapTerritory(mapEntity.GetCells(territoryZoneEntity), territoryEntity));
                    }
                }
                return territories;
            }
        }

        public HashSet<GridCell> AllOccupiableCells
        {
            get
            {
                if (allOccupiableCells == null)
                {
                   // Flattens the cells of every build zone; the HashSet collapses cells shared by
                   // overlapping zones so each cell appears once.
                   var vs = BuildZones.SelectMany(mZone => mZone.Area, (mZone, mCell) => mCell);
                    allOccupiableCells = new HashSet<GridCell>(vs);
                }
                return allOccupiableCells;
            }
        }

        /// <summary>
        /// Linear scan in BuildZones order: when zones overlap, the first one containing the cell
        /// wins, and null comes back if no zone covers it.
        /// </summary>
        public MapBuildZone GetBuildingZone(int x, int y)
        {
            var cell = GridCell.Get(x, y);
            foreach (var mZone in BuildZones)
            {
                if (mZone != null && mZone.Area.Contains(cell))
                {
                    return mZone;
                }
            }
            return null;
        }

        public MapBuildZone GetBuildingZone(BuildingEntity entity)
        {
            // Maps the building entity to its area purpose and reuses the purpose lookup,
            // including its cache.
            var areaPurpose = BuildZoneHelper.FromEntity(entity);
            return GetBuildingZone(areaPurpose);
        }

        public MapBuildZone GetBuildingZone(AreaPurpose areaPurpose)
        {
            var zone = areaPurposeMap.TryGet(areaPurpose);
            if (zone != null)
            {
                return zone;
            }
            // Only the first zone with this purpose is returned; a miss is not stored, so repeated
            // misses rescan the list.
            zone = BuildZones.FirstOrDefault(item => item.AreaPurpose == areaPurpose);
            if (zone == null)
            {
                return null;
            }
            // 缓存，直接查 Dictionary 速度更快
            areaPurposeMap.Add(areaPurpose, zone);
            return zone;
        }

        protected TerritoryEntity GetTerritoryEntity(int territoryId)
        {
            // Returns null when cityMapEntity has no territory under this id, which the
            // Territories builder treats as a skip.
            return cityMapEntity.Territories.TryGet(territoryId);
        }

        public MapTerritory GetTerritory(int territoryId)
        {
            return Territories.TryGet(territoryId);
        }

        /// <summary>
        /// Scans territories in dictionary order and returns the first whose area contains the
        /// cell, or null if none does.
        /// </summary>
        public MapTerritory GetTerritory(int x, int y)
        {
            var cell = GridCell.Get(x, y);
            foreach (var item in Territories)
            {
                var territory = item.Value;
                if (territory.Area.Contains(cell))
                {
                    return territory;
                }
            }
            return null;
        }

        public MapTerritory GetTerritory(GridCell cell)
        {
            return GetTerritory(cell.X, cell.Y);
        }

        /// <summary>
        /// Iterator, so nothing runs until it is enumerated. Each territory touched by the
        /// footprint is yielded once, in the order its first cell appears; cells outside every
        /// territory are skipped, and the pooled set tracks what was already yielded.
        /// </summary>
        public IEnumerable<MapTerritory> GetTerritory(IPlacingBuilding placingBuilding)
        {
            // null
            if (placingBuilding == null)
            {
                yield break;
            }

            // position result
            var br = ((IBuildingPositioning)placingBuilding).BuildingMovementResult;
            if (br == null)
            {
                yield break;
            }

            // occupied cells
            var boundCells = br.OccupiedCells;
            if (boundCells == null)
            {
                yield break;
            }

            // find
            var hashSet = HashSetPool<MapTerritory>.Lazy.Get();
            for (int i = 0; i < boundCells.Count; i++)
            {
                // cell?
                var mTerritory = GetTerritory(boundCells[i]);
                if (mTerritory == null)
                {
                    continue;
                }

                // add
                if (!hashSet.Add(mTerritory))
                {
                    continue;
                }

                // return
                yield return mTerritory;
            }
            HashSetPool<MapTerritory>.Lazy.Return(hashSet);
        }

        public MapTerritory GetTerritory(TerritoryEntity territory)
        {
            return territory != null ? GetTerritory(territory.entityID) : null;
        }

        /// <summary>
        /// Unlike the enumerator above, this keeps no set, so a locked territory is yielded once
        /// per occupied cell inside it: a footprint with three cells in one locked territory yields
        /// it three times.
        /// </summary>
        public IEnumerable<MapTerritory> GetLockedTerritory(IPlacingBuilding placingBuilding)
        {
            // null
            if (placingBuilding == null)
            {
                yield break;
            }

            // position result
            var br = ((IBuildingPositioning)placingBuilding).BuildingMovementResult;
            if (br == null)
            {
                yield break;
            }

            // occupied cells
            var boundCells = br.OccupiedCells;
            if (boundCells == null)
            {
                yield break;
            }

            // find
            for (int i = 0; i < boundCells.Count; i++)
            {
                // cell?
                var mTerritory = GetTerritory(boundCells[i]);
                if (City.IsTerritoryUnlocked(mTerritory))
                {
                    continue;
                }

                // return
                yield return mTerritory;
            }
        }

        public bool IsTerritoryUnlocked(IPlacingBuilding placingBuilding)
        {
            // A null building or a missing movement result counts as not unlocked.
            var mr = placingBuilding != null ? ((IBuildingPositioning)placingBuilding).BuildingMovementResult : null;
            return mr != null && IsTerritoryUnlocked(mr);
        }

        public bool IsTerritoryUnlocked([NotNull] GridCell gridCell)
        {
            var territory = GetTerritory(gridCell);
            return City.IsTerritoryUnlocked(territory);
        }

        /// <summary>
        /// All-or-nothing: a null cell list gives false, an empty list gives true, null cells are
        /// skipped, and the first cell in a locked territory ends the loop with false.
        /// </summary>
        public bool IsTerritoryUnlocked(IBuildingMovementResult movementResult)
        {
            var boundCells = movementResult.OccupiedCells;
            if (boundCells == null)
            {
                return false;
            }
            for (int i = 0; i < boundCells.Count; i++)
            {
                var cell = boundCells[i];
                if (cell != null && !IsTerritoryUnlocked(cell))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the footprint from the placed building's pivot and rotation in a pooled
        /// movement result, so the same per-cell check applies as for a building being placed.
        /// </summary>
        public bool IsTerritoryUnlocked(PlayerBuilding playerBuilding)
        {
            var buildingMovementResult = EntityMovementResult.ObjectPool.Get();
            var entity = playerBuilding.GetBuilding();
            var pivotPointOffset = entity.PivotToStaticPoint(playerBuilding.PivotPoint, playerBuilding.Rotation);
            buildingMovementResult.SetBuilding(entity, playerBuilding.Rotation, pivotPointOffset);

            var result = IsTerritoryUnlocked((IBuildingMovementResult)buildingMovementResult);

            // The pooled object goes back only after the bool has been computed, so nothing reads
            // it after Return.
            EntityMovementResult.ObjectPool.Return(buildingMovementResult);
            return result;
        }
    }
}
