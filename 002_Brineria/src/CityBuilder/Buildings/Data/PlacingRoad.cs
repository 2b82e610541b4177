using System.Collections.Generic;
using Brineria;
using Brineria.Game;
using CityBuilder.Grid;
using CityBuilder.Roads;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// A road piece on one grid cell. It links to the roads on the cells beside it; from those
    /// links Recalculate picks the piece (RoadIndex) and its facing from the road config.
    /// </summary>
    public class PlacingRoad : PlacingBuilding, IPlacingRoad
    {
        protected int roadIndex;

        public PlacingRoad(BuildingEntity buildingEntity, bool persistant)
            : base(buildingEntity, persistant)
        {
            Connections = new List<INode>();
            RoadMaterialType = RoadMaterialType.Asphalt;
        }

        public RoadMaterialType RoadMaterialType { get; set; }

        public int RoadIndex
        {
            get { return roadIndex; }
            set { SetProperty(ref roadIndex, value, PlacingRoadWatch.RoadIndexProperty); }
        }

        public bool IsBeingDestroyed { get; set; }

        public bool IsPartOfBuilding { get; set; }

        public List<INode> Connections { get; private set; }

        public GridCell RoadPosition
        {
            get { return GridCell.FromPosition(PlacementStaticPoint); }
        }

        public bool IsEditing()
        {
            return Editing;
        }

        /// <summary>
        /// Roads join when the road config lets their materials meet.
        /// </summary>
        public virtual bool CanConnectWith(IPlacingRoad other)
        {
            return other != null && other != this && ConfigService.RoadsConfig.CanConnect(RoadMaterialType, other.RoadMaterialType);
        }

        public void Connect(IRoadNode otherRoad)
        {
            if (otherRoad == null || otherRoad == this || Connections.Contains(otherRoad)) return;
            Connections.Add(otherRoad);
        }

        public void RemoveConnection(IRoadNode roadNode)
        {
            Connections.Remove(roadNode);
        }

        /// <summary>
        /// The city keeps the player's roads for the save: a committed road is added to it and a
        /// removed one taken out. A building's own roads come with the building.
        /// </summary>
        protected override void Commit()
        {
            var cell = RoadPosition;
            var removed = Hidden;
            base.Commit();
            if (IsPartOfBuilding) return;

            var city = GameService.ActivePlayer.City.Entity;
            if (removed)
                city.RemoveRoad(cell);
            else
                city.AddRoad(new RoadEntity(cell) { MaterialType = RoadMaterialType });
        }

        /// <summary>
        /// Turns the piece to fit its current links.
        /// </summary>
        public void Recalculate()
        {
            RoadConnectionSetting setting;
            int level = this.AdjustedRoadBuildingLevel(out setting);
            if (level < 0) return;
            if (setting.rotation != PlacableRotation)
                ChangeRotation(setting.rotation);
            RoadIndex = level;
        }
    }
}
