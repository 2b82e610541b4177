using CityBuilder.Grid;
using System.Collections.Generic;

/// <summary>
/// defines are spanned by grid cells
/// </summary>
public interface ICellArea 
{
    /// <summary>
    /// all cells of are
    /// </summary>
    HashSet<GridCell> GridCells { get; }

    /// <summary>
    /// cell in the left forward conner of area front side
    /// </summary>
    GridCell MinCell { get; }

    /// <summary>
    /// cell in the right backward conner of area back side
    /// </summary>
    GridCell MaxCell { get; }
}
