/*
 * Serializable map data: a name, lists of build zones and territories, and a flat list of cells.
 * Each cell holds one territory id and a bitmask of build-zone purposes. Queries scan Cells
 * linearly. SaveZone picks the build-zone or territory path from the zone's runtime type and
 * rewrites membership in two passes: it clears the zone's mark on every cell, then sets it on the
 * new cell set. GetCell creates any cell that is missing.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Grid;         
using UnityEngine;
using BRARIMEX.Collections;
using GridCell = CityBuilder.Grid.GridCell;

[Serializable]
public class MapEntity
{
    public string                         name;
    [SerializeField]
    public List<BuildZoneEntity> BuildZones;
    public List<TerritoryZoneEntity>      Territories;
    [SerializeField]
    public List<CellEntity>               Cells;

    #region Routine
    /// <summary>
    /// Purpose n is bit 1 &lt;&lt; n in each cell's buildZones, so a cell can belong to several
    /// purposes at once.
    /// </summary>
    public List<CellEntity> GetBuildZoneCells(AreaPurpose area)
    {
        var result = new List<CellEntity>();
        var buildzone =(1 << (int)area);
        for (int i = 0; i < Cells.Count; i++)
        {
            var entity = Cells[i];
            if ((entity.buildZones & buildzone) >0)
            {
                result.Add(entity);
            }
        }

        return result;
    }

    List<CellEntity> GetTerritoryCells(int territoryId)
    {
        var result = new List<CellEntity>();
        for (int i = 0; i < Cells.Count; i++)
        {
            var entity = Cells[i];
            if (entity.territoryId != territoryId)
                continue;
            
            result.Add(entity);
        }

        return result;
    }

    /// <summary>
    /// Lookup is a linear scan on x and y; the first match wins.
    /// </summary>
    public CellEntity GetCell(int x, int y, bool safe = true)
    {
        // We need to iterate over all Cells to see if maybe the cell is already in the serialized list
        for (int i = 0; i < Cells.Count; i++)
        {
            var cell = Cells[i];
            if (cell.x == x && cell.y == y)
                return cell;
        }

        // If not safe then dont insert the entity if it ddoesnt exist
        if (!safe)
        {
            return null;
        }

        // If it doesn't exists then add it
        var entity = new CellEntity(x, y);
        Cells.Add(entity);
        return entity;
    }

    /// <summary>
    /// Returns null for any object other than the two zone entity types.
    /// </summary>
    public List<CellEntity> GetCells(object zone)
    {
        BuildZoneEntity buildZoneEntity = zone as BuildZoneEntity;
        if (buildZoneEntity != null)
        {
            return GetBuildZoneCells(buildZoneEntity.purpose);
        }

        TerritoryZoneEntity territoryEntity = zone as TerritoryZoneEntity;
                
        if (territoryEntity != null)
        {
            return GetTerritoryCells(territoryEntity.territoryId);
        }

        return null;
    }

    public void SaveZone(object zone, HashSet<GridCell> cellSet)
    {
        BuildZoneEntity buildZoneEntity = zone as BuildZoneEntity;
        if (buildZoneEntity != null)
        {
            SaveBuildZone(cellSet, buildZoneEntity);
            return;
        }

        TerritoryZoneEntity territoryEntity = zone as TerritoryZoneEntity;

        if (territoryEntity != null)
        {
            SaveTerritory(cellSet, territoryEntity);
            return;
        }
    }

    /// <summary>
    /// Example: territory 3 previously had cells A and B, and the new set is {B, C}. A drops to id
    /// 0, B stays 3, and C is created if needed and set to 3.
    /// </summary>
    void SaveTerritory(HashSet<GridCell> cellSet, TerritoryZoneEntity territory)
    {
        int territoryId = territory.territoryId;
        // Remove all previous cells that belong to this territory
        for (int i = 0; i < Cells.Count; i++)
        {
            var cell = Cells[i];

            if (cell == null)
                continue;

            if (cell.territoryId == territoryId)
                cell.territoryId = 0;
        }

        // Add the cells 
        foreach (var item in cellSet)
        {
            var entity = GetCell(item.X, item.Y);
            entity.territoryId = territoryId;
        }
    }

    /// <summary>
    /// Clears only this purpose's bit on every cell, leaving other purposes intact, then sets the
    /// bit on each saved cell. For purpose 2 the mask is 4.
    /// </summary>
    void SaveBuildZone(HashSet<GridCell> cellSet, BuildZoneEntity buildZone)
    {
        var buildZonePurpose = 1 << (int)buildZone.purpose;
        // Wipe out the existing cells
        for (int i = 0; i < Cells.Count; i++)
        {
            var cell = Cells[i];

            if (cell == null)
                continue; ;

            cell.buildZones &= ~buildZonePurpose;
        }

        // Add the cells 
        foreach (var item in cellSet)
        {
            var entity = GetCell(item.X, item.Y);
            entity.buildZones |= buildZonePurpose;
        }
    }
    #endregion
}
