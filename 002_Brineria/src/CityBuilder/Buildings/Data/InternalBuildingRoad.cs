using System.Collections.Generic;
using Brineria.Game;
using CityBuilder.Grid;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// A road piece that is part of a building; it joins only roads on the cells listed in
    /// canConnectTo.
    /// </summary>
    public class InternalBuildingRoad : PlacingRoad
    {
        public List<GridCell> canConnectTo;

        public InternalBuildingRoad(BuildingEntity buildingEntity)
            : base(buildingEntity, false)
        {
            IsPartOfBuilding = true;
        }

        public override bool CanConnectWith(IPlacingRoad other)
        {
            return base.CanConnectWith(other) && canConnectTo != null && canConnectTo.Contains(other.RoadPosition);
        }
    }
}
