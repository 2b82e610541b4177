using System;
using System.Collections.Generic;
using CityBuilder.Grid;

/// <summary>
/// describes are spanned by grid cells for runtime building worker purposes
/// </summary>
public interface IRuntimeCellArea
{
    /// <summary>
    /// common with IBuildingData are infromation
    /// </summary>
    ICellArea CellArea { get; }

    /// <summary>
    /// every IRuntimeCellArea corresponds to building with 
    /// particular area so this properties contains buildings 
    /// which can have node that may lead to this area too
    /// </summary>
    List<IRuntimeCellArea> NeighboringCellAreas { get; }

    /// <summary>
    /// true if area is outer 
    /// </summary>
    Boolean IsOuter { get; }

}
