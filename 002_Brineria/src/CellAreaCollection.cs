/*
 * Enumerates a list of runtime cell areas; the non-generic enumerator hands off to the generic one
 * over the same list.
 */
using CityBuilder.Grid;
using System.Collections;
using System.Collections.Generic;

public class CellAreaCollection : IEnumerable<IRuntimeCellArea>
{
    private List<IRuntimeCellArea> _runtimeCellAreas;
        
    public CellAreaCollection (IEnumerable<ICellArea> cells)
    {

    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private void Generate()
    {
    }

    public IEnumerator<IRuntimeCellArea> GetEnumerator()
    {
        return _runtimeCellAreas.GetEnumerator();
    }
}
