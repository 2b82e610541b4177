/*
 * Keeps one pooled highlight object per grid cell and places it on that cell. Every add first
 * releases any highlight the cell already has, then asks GridHighlighterPool for one by highlight
 * type or by color, positions it at the cell centre and stores it by cell. Removal releases the
 * highlight and drops its entry. Hidden is passed to the pool so that new highlights start
 * inactive.
 */
using CityBuilder.Managers;
using UnityEngine;
using System.Collections.Generic;
using System;
using CityBuilder.Grid;

[Serializable]
public class GridHighlightTicket: IDisposable {
    /// <summary>
    /// Read on each add, so changing it leaves highlights already shown untouched.
    /// </summary>
    public bool Hidden;
    /// <summary>
    /// Holds at most one highlighter per cell, owned by this ticket until it is released.
    /// </summary>
    public Dictionary<GridCell, GridHighlighter> highlighters = new Dictionary<GridCell, GridHighlighter>();

    public GridHighlightTicket()
    {
        
    }

    /// <summary>
    /// Releases every highlighter and sets the dictionary to null; the null check lets a second
    /// call pass through harmlessly.
    /// </summary>
    public void Dispose()
    {
        if (highlighters != null)
        {
            foreach (var item in highlighters)
            {
                item.Value.Release();
            }
            highlighters.Clear();
        }
        highlighters = null;
    }

    /// <summary>
    /// Looks up the highlight type separately for each cell through highlightColor.
    /// </summary>
    public void AddCells(IEnumerable<GridCell> cells, Func<GridCell, GridHighlightType> highlightColor)
    {
        foreach (var item in cells)
        {
            // Releasing the old entry first keeps Dictionary.Add from throwing when a cell is
            // added twice.
            RemoveCell(item);
            var gridHighlighter = GridHighlighterPool.Get(highlightColor(item), Hidden);
            // When the pool returns null, the cell is left without a highlight.
            if (gridHighlighter != null)
            {
                // Grid X maps to world x and grid Y to world z, at the cell centre on the ground
                // plane: with CellSize 10, cell (2, 3) lands at (25, 0, 35).
                gridHighlighter.GameObject.transform.position = new Vector3(item.X * GridManager.CellSize + GridManager.CellSize / 2f, 0, item.Y * GridManager.CellSize + GridManager.CellSize / 2f);
                highlighters.Add(item, gridHighlighter);
            }
        }
    }

    public void AddCells(IEnumerable<GridCell> cells, GridHighlightType highlightColor)
    {
        foreach (var item in cells)
        {
            RemoveCell(item);
            var gridHighlighter = GridHighlighterPool.Get(highlightColor, Hidden);
            if (gridHighlighter != null)
            {
                gridHighlighter.GameObject.transform.position = new Vector3(item.X * GridManager.CellSize + GridManager.CellSize / 2f, 0, item.Y * GridManager.CellSize + GridManager.CellSize / 2f);
                highlighters.Add(item, gridHighlighter);
            }
        }
    }

    public void AddCells(IEnumerable<GridCell> cells, GridHighlightType highlightColor, Func<GridCell, float> heightFunc)
    {
        foreach (var item in cells)
        {
            RemoveCell(item);
            var gridHighlighter = GridHighlighterPool.Get(highlightColor, Hidden);
            if (gridHighlighter != null)
            {
                // Same centre as above, but heightFunc supplies the height for each cell.
                gridHighlighter.GameObject.transform.position = new Vector3(item.X * GridManager.CellSize + GridManager.CellSize / 2f, heightFunc(item), item.Y * GridManager.CellSize + GridManager.CellSize / 2f);
                highlighters.Add(item, gridHighlighter);
            }
        }
    }

    public void AddCell(GridCell cell, GridHighlightType highlightType, Func<GridCell, float> heightFunc)
    {
        RemoveCell(cell);
        var gridHighlighter = GridHighlighterPool.Get(highlightType, Hidden);
        if (gridHighlighter != null)
        {
            gridHighlighter.GameObject.transform.position = new Vector3(cell.X * GridManager.CellSize + GridManager.CellSize / 2, heightFunc(cell), cell.Y * GridManager.CellSize + GridManager.CellSize / 2f);
            highlighters.Add(cell, gridHighlighter);
        }
    }

    public void AddCells(IEnumerable<GridCell> cells, Color color, Func<GridCell, float> heightFunc)
    {
        foreach (var item in cells)
        {
            AddCell(item, color, heightFunc);
        }
    }

    public void AddCell(GridCell cell, Color color, Func<GridCell, float> heightFunc)
    {
        RemoveCell(cell);
        var gridHighlighter = GridHighlighterPool.Get(color, Hidden);
        if (gridHighlighter != null)
        {
            // A null heightFunc puts the highlight at height 0.
            gridHighlighter.GameObject.transform.position = new Vector3(cell.X * GridManager.CellSize + GridManager.CellSize / 2f, heightFunc == null ? 0 : heightFunc(cell), cell.Y * GridManager.CellSize + GridManager.CellSize / 2f);
            highlighters.Add(cell, gridHighlighter);
        }
    }

    /// <summary>
    /// Cells that have no highlight are skipped.
    /// </summary>
    public void RemoveCells(IEnumerable<GridCell> cells)
    {
        foreach (var item in cells)
        {
            if (highlighters.ContainsKey(item))
            {
                highlighters[item].Release();
                highlighters.Remove(item);
            }
        }
    }

    public void RemoveCell(GridCell mGridCell)
    {
        if (highlighters.ContainsKey(mGridCell))
        {
            highlighters[mGridCell].Release();
            highlighters.Remove(mGridCell);
        }
    }

    /// <summary>
    /// Unlike Dispose, this keeps the dictionary, so the ticket can be filled again.
    /// </summary>
    public void Clear()
    {
        if (highlighters != null)
        {
            foreach (var item in highlighters)
            {
                item.Value.Release();
            }
            highlighters.Clear();
        }

    }
}
