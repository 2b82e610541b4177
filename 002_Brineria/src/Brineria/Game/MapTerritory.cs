/*
 * Territory zone that pairs its cells with the TerritoryEntity CityMap found for its id.
 */
using CityBuilder.Grid;
using System.Collections.Generic;
using UnityEngine;
using CityBuilder.Buildings.Data;

namespace Brineria.Game
{
    public class MapTerritory : ZoneBase
    {
        public readonly TerritoryEntity TerritoryEntity;

        public MapTerritory(List<CellEntity> cellEntities, TerritoryEntity territoryEntity) : base(cellEntities)
        {
            // A null entity is replaced by one built with 0, so TerritoryEntity and ToString never
            // meet null.
            this.TerritoryEntity = territoryEntity ?? new TerritoryEntity(0);
        }

        public override string ToString()
        {
            return string.Format("MapTerritory {0}", TerritoryEntity.entityID);
        }
    }
}
