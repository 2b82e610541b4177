/*
 * Data holder for a cell search: start cell, test, allowed area, and a field for the found cell.
 */
using System;
using CityBuilder.Grid;

public class CellPositionSearchParameters  
{
    public GridCell start;
    public Predicate<GridCell> test;
    public ICellArea allowedCells;
    public GridCell result;
}
