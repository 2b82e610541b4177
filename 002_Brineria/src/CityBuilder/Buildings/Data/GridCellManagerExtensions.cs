/*
 * Watches a GridCellManager's ConflictingCellsProperty by handing that key, the handler and the
 * auto flag to WatchProperty.
 */
using System.ComponentModel;
using BRARIMEX.Reactive;

namespace CityBuilder.Buildings.Data
{
    public static class GridCellManagerExtensions
    {
        public static PropertyWatch ConflictingCells(this GridCellManager o, PropertyChangedEventHandler e, bool auto = false)
        {
            return o.WatchProperty(GridCellManager.ConflictingCellsProperty, e, auto);
        }
    }
}
