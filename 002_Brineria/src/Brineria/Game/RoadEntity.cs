/*
 * Pairs a grid cell with a road material type.
 */
using CityBuilder.Grid;
using CityBuilder.Roads;

namespace Brineria.Game
{
    public class RoadEntity
    {
        /// <summary>
        /// Gets the cell for these coordinates through GridCell.Get; MaterialType keeps its default
        /// value.
        /// </summary>
        public RoadEntity(int x, int y)
        {
            RoadCell = GridCell.Get(x, y);
        }

        public RoadEntity(GridCell gridCell)
        {
            RoadCell = gridCell;
        }

        public GridCell RoadCell { get; set; }
        public RoadMaterialType MaterialType { get; set; }
    }
}
