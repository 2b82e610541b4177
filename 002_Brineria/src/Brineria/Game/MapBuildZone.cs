/*
 * Gives map zones a cell set built lazily from their CellEntity list, with MapBuildZone adding the
 * area purpose that CityMap uses to find a zone by purpose.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using UnityEngine;

namespace Brineria.Game
{
    public class ZoneBase
    {
        protected HashSet<GridCell> area;

        public readonly CityMap cityMap;
        protected List<CellEntity> cellEntities;

        public ZoneBase(List<CellEntity> cellEntities)
        {
            this.cellEntities = cellEntities;
        }

        public HashSet<GridCell> Area
        {
            get
            {
                if (area == null)
                {
                    // A null list logs and returns null without caching, so every read repeats the
                    // error and callers must handle a null Area.
                    if (cellEntities == null)
                    {
                        Debug.LogError("Zone area is null.");
                        return null;
                    }
                    // Converts each x,y pair to a GridCell once; duplicate coordinates collapse in
                    // the set.
                    area = new HashSet<GridCell>(cellEntities.Select(item => GridCell.Get(item.x, item.y)));
                }
                return area;
            }
        }
    }

    public class MapBuildZone : ZoneBase
    {
        public readonly AreaPurpose AreaPurpose;

        public MapBuildZone(List<CellEntity> cellEntities, AreaPurpose areaPurpose) : base(cellEntities)
        {
            this.AreaPurpose = areaPurpose;
        }

        public override string ToString()
        {
            return string.Format("MapBuildZone {0}", AreaPurpose.ToString());
        }
    }
}
