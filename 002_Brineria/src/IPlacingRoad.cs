/*
 * A road piece being placed, which is both a road node and a placing building. It adds a material
 * type, an index, editing and destruction state, and a check for whether it can connect to another
 * road.
 */
using CityBuilder.Roads;
using CityBuilder.Buildings.Data;

public interface IPlacingRoad : IRoadNode, IPlacingBuilding
{
    RoadMaterialType RoadMaterialType { get; set; }
    int RoadIndex { get; set; }

    bool IsEditing();
    bool IsBeingDestroyed { get; set; }
    bool IsPartOfBuilding { get; set; }
    bool CanConnectWith(IPlacingRoad other);
}
