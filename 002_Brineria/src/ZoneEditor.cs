/*
 * One editing session over a single zone. It copies the zone's cells into cellSet and highlights
 * them. Add and Remove change only cells whose membership actually changes, push an undoable
 * EditingAction and update the highlight. Accept writes cellSet back through the map entity's
 * SaveZone; Discard only removes the highlight and leaves the map entity untouched. The same
 * ticket, mTicket, is used for the initial display, for edits and for undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Grid;
using Brineria.App;
using Brineria.Game;
using UnityEngine;
using GridCell = CityBuilder.Grid.GridCell;
using Operation = ZoneEditor.Operation;
using BRARIMEX.Extensions;

#region ZoneEditor class
[Serializable]
public class ZoneEditor
{
    #region Nested Types

    public enum Operation
    {
        None = 0,
        Add = 1,
        Remove = 2,
    }
    #endregion

    #region Fields

    /// <summary>
    /// Each entry holds the cells changed by one Add or Remove call; an UndoAction closure restores
    /// them.
    /// </summary>
    public Stack<EditingAction>       operationHistory = new Stack<EditingAction>();
    MapEntity     _mapEntity;
    GridHighlightTicket mTicket = new GridHighlightTicket();
    public object zone;
    public HashSet<GridCell> cellSet = new HashSet<GridCell>();
    Func<GridCell, float>    _heightFunc;
    public Color     highlightColor;
    
    #endregion

    #region Properties
    #endregion

    #region Constructors/Destructor

    public ZoneEditor(MapEntity mapEntity, object zone, Func<GridCell, float> heightFunc)
    {
        this._mapEntity = mapEntity;
        this.zone      = zone;
        _heightFunc    = heightFunc;
        List<CellEntity> cells = mapEntity.GetCells(zone);
        cellSet    = new HashSet<GridCell>(cells.Select(item => GridCell.Get(item.x, item.y)));
        // This replaces the ticket built by the field initializer.
        mTicket = new GridHighlightTicket();

        {
            var buildZoneEntity = zone as BuildZoneEntity;
            // Colour resolution: a build zone's purpose is looked up in the config. If that gives
            // nothing, a territory's own Color is used; anything else falls back to white.
            var zoneHighlight   = buildZoneEntity == null ? null : MapConfigStorage.Default().highlightColors.TryFind(x => x.purpose == buildZoneEntity.purpose);

            if (zoneHighlight != null)
            {
                highlightColor = zoneHighlight.highlightColor;
            }
            else
            {
                TerritoryZoneEntity territoryEntity = zone as TerritoryZoneEntity;
                highlightColor = territoryEntity != null ? territoryEntity.Color : Color.white;
            }
        }

        AddToDisplay(cellSet);
    }
    #endregion

    #region Routine
    protected void AddToDisplay(IEnumerable<GridCell> cell)
    {
        mTicket.AddCells(cell, highlightColor, _heightFunc);
    }
    protected void RemoveFromDisplay(IEnumerable<GridCell> cell)
    {
        if (mTicket != null)
        {
                mTicket.RemoveCells(cell);
        }
    }
    public void Undo()
    {
        // Undo is skipped on an empty stack or a null top entry. Otherwise the top action is
        // popped and its Undo runs.
        if (operationHistory == null || operationHistory.Count <= 0 || operationHistory.Peek() == null)
            return;

        operationHistory.Pop().Undo();
    }
    public void Accept()
    {
        _mapEntity.SaveZone(zone, cellSet);
        RemoveFromDisplay(cellSet);
    }

    public void Discard()
    {
        RemoveFromDisplay(cellSet);
    }

    public void Remove(IEnumerable<GridCell> cells)
    {
        // HashSet.Remove returns true only for cells that were present, so only those are
        // recorded. ToList runs the filter exactly once; a second lazy pass would find the cells
        // already gone.
        var validCells = cells.Where(item => cellSet.Remove(item)).ToList();
        Push(validCells, Operation.Remove);
        RemoveFromDisplay(validCells);
    }

    public void Add(GridCell cell)
    {
        Add(new List<GridCell>() { cell });
    }
    public void Add(IEnumerable<GridCell> cells)
    {
        // With cellSet {A}, adding [A, B] records and displays only [B]. An action is pushed even
        // when the filtered list is empty.
        var validCells = cells.Where(item=>cellSet.Add(item)).ToList();
        Push(validCells, Operation.Add);
        AddToDisplay(validCells);
    }

    public void Remove(GridCell cell)
    {
        Remove(new List<GridCell>() { cell });
    }

    /// <summary>
    /// The closure captures the operation and reverses it against cellSet and the display: added
    /// cells are removed and removed cells are added back.
    /// </summary>
    protected void Push(List<GridCell> cells, Operation operation)
    {
        operationHistory.Push(new EditingAction(operation, cells)
                                  {
                                      UndoAction = (list) =>
                                                       {
                                                           if (operation == Operation.Add)
                                                           {
                                                               list.ForEach(item => cellSet.Remove(item));
                                                               RemoveFromDisplay(list);
                                                           }
                                                           if (operation == Operation.Remove)
                                                           {
                                                               list.ForEach(item => cellSet.Add(item));
                                                               AddToDisplay(list);
                                                           }
                                                       },
                                      currentTicket = mTicket
                                  });
    }

    #endregion
}
#endregion
