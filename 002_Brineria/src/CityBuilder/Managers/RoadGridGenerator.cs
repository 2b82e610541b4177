/*
 * Lays out a square road grid of count by count blocks, each block spanning length cells.
 * RoadCells yields the cells of the grid lines, and GetCellAreas yields the interior rectangle of
 * each block. Called with the same offset, length and count, each block fills the space between
 * two neighbouring lines on each axis.
 */
using System.Collections.Generic;
using CityBuilder.Grid;
using UnityEngine;

namespace CityBuilder.Managers
{
    public class RoadGridGenerator
    {
        public RoadGridGenerator()
        {
        }

        public IEnumerable<CellArea> GetCellAreas(GridCell offset, int length, int count)
        {
            // The shift by one skips the road line at offset. With offset (0,0) and length 4, the
            // first block runs from (1,1) to (3,3), which leaves columns and rows 0 and 4 for
            // roads.
            offset = GridCell.Get(offset.X + 1, offset.Y + 1);
            // Blocks are yielded with x in the outer loop, so all z blocks of a column come before
            // the next column.
            for (int x = 0; x < count; ++x)
            for (int z = 0; z < count; ++z)
            {
                var start = GridCell.Get(offset.X + x * length, offset.Y + z * length);
                var end = GridCell.Get(start.X + length - 2, start.Y + length - 2);
                yield return new CellArea(start, end);
            }
        }

        /// <summary>
        /// Yields count+1 lines each way, each count*length+1 cells long; crossing cells are yielded
        /// twice, once per direction.
        /// </summary>
        public IEnumerable<GridCell> RoadCells(GridCell offset, int length, int count)
        {
            for (var z = 0; z < count + 1; ++z)
            {
                var cz = offset.Y + z * length;
                for (var x = 0; x <= count * length; ++x)
                    yield return GridCell.Get(offset.X + x, cz);
            }

            for (var x = 0; x < count + 1; ++x)
            {
                var cx = offset.X + x * length;
                for (var z = 0; z <= count * length; ++z)
                    yield return GridCell.Get(cx, offset.Y + z);
            }
        }
    }
}
