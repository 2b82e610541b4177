/*
 * A set of grid cells with cached bounding corners. The list constructor keeps the given cells as
 * they are and computes the corners lazily on first read. The corner constructor fills the full
 * rectangle between the two cells. Expand grows the rectangle on every side and refills the set.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Grid;
using BRARIMEX;
using UnityEngine;

public class CellArea : ICellArea
{
    public CellArea(IEnumerable<GridCell> allowedCells)
    {
        GridCells = new HashSet<GridCell>(allowedCells);
    }

    /// <summary>
    /// Corners are normalised first. For example, (5,1) and (2,4) give min (2,1) and max (5,4),
    /// which fills 4 by 4 = 16 cells.
    /// </summary>
    public CellArea (GridCell first, GridCell second)
    {
        var minX = Mathf.Min(first.X, second.X);
        var minY = Mathf.Min(first.Y, second.Y);
        var maxX = Mathf.Max(first.X, second.X);
        var maxY = Mathf.Max(first.Y, second.Y);
        _minCell = GridCell.Get(minX, minY);
        _maxCell = GridCell.Get(maxX, maxY);
        RecalculateCells();

    }

    GridCell _minCell;

    /// <summary>
    /// Once set, the cached corner is returned unchanged, even if GridCells is replaced later.
    /// </summary>
    public GridCell MinCell
    {
        get
        {
            if (_minCell != null)
                return _minCell;

            var minX = GridCells.GetMin(cell => cell.X);
            var minY = GridCells.GetMin(cell => cell.Y);
            _minCell = GridCell.Get(minX, minY);
            return _minCell;
        }
    }

    GridCell _maxCell;

    public GridCell MaxCell
    {
        get
        {
            if (_maxCell != null)
                return _maxCell;
            
            var maxX = GridCells.GetMax(cell => cell.X);
            var maxY = GridCells.GetMax(cell => cell.Y);
            _maxCell = GridCell.Get(maxX, maxY);
            return _maxCell;
        }
    }

    void RecalculateCells()
    {
        var min = MinCell;
        var max = MaxCell;
        var minX = min.X;
        var minY = min.Y;
        var maxX = max.X;
        var maxY = max.Y;
        
        GridCells = new HashSet<GridCell>();

        for(var x = minX; x <= maxX; x++)
        {
            for (var y = minY; y <= maxY; y++)
            {
                GridCells.Add(GridCell.Get(x, y));
            }
        }
    }

    public HashSet<GridCell> GridCells { get; private set; }

    /// <summary>
    /// Works from the current corners, so a set built from a list becomes its full rectangle, grown
    /// by dx columns and dy rows on each side. For example, corners (2,1) and (5,4) with dx = dy =
    /// 1 become (1,0) and (6,5), 36 cells. If negative values push min past max, the loops add
    /// nothing and the set ends empty.
    /// </summary>
    public void Expand(int dx, int dy)
    {
        var min = MinCell;
        var max = MaxCell;
        _minCell = GridCell.Get(min.X - dx, min.Y - dy);
        _maxCell = GridCell.Get(max.X + dx, max.Y + dy);
        RecalculateCells();
    }

    public void Expand(int dt)
    {
        Expand(dt, dt);
    }
}
