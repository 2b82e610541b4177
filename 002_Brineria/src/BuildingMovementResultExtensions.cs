using CityBuilder.Buildings.Data;
using CityBuilder.Grid;

public static class BuildingMovementResultExtensions
{
    /// <summary>
    /// Only the four corners of the occupied cells' bounding box are looked up; the cells between
    /// them are not. No cells gives false.
    /// </summary>
    public static bool CornersInsideCellArea(this IBuildingMovementResult result, ICellArea area)
    {
        var cells = result.OccupiedCells;
        if (cells == null || cells.Count == 0)
        {
            return false;
        }

        var minX = cells[0].X;
        var minY = cells[0].Y;
        var maxX = minX;
        var maxY = minY;
        for (var i = 1; i < cells.Count; i++)
        {
            var cell = cells[i];
            if (cell.X < minX) minX = cell.X;
            if (cell.Y < minY) minY = cell.Y;
            if (cell.X > maxX) maxX = cell.X;
            if (cell.Y > maxY) maxY = cell.Y;
        }

        var allowed = area.GridCells;
        return allowed.Contains(GridCell.Get(minX, minY)) && allowed.Contains(GridCell.Get(maxX, minY))
            && allowed.Contains(GridCell.Get(minX, maxY)) && allowed.Contains(GridCell.Get(maxX, maxY));
    }
}
