/*
 * Converts building positions between three reference points: the static point (the footprint's
 * lowest x/z corner), the pivot point, which depends on rotation, and the footprint center.
 * Footprint sizes are scaled by the grid's cell size. The pivot/static conversions for runtime
 * buildings (SpaceX/SpaceY) and for building entities (SizeX/SizeY) all call two size-based
 * methods. The file also orders buildings by grid cell, matches a road node's neighbour layout to
 * a configured connection setting, and places arrow anchors on a building's edges.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace CityBuilder.Buildings.Data
{
    public class TopLeftPlayerBuildingComparer : IComparer<PlayerBuilding>
    {
        private static IComparer<PlayerBuilding> defaultComparer;
        /// <summary>
        /// Created on first access and then reused. DefaultInverted wraps this same instance in
        /// ReverseProxyComparer.
        /// </summary>
        public static IComparer<PlayerBuilding> Default {
            get { return defaultComparer ?? (defaultComparer = new TopLeftPlayerBuildingComparer()); }
        }

        private static IComparer<PlayerBuilding> defaultInvertedComparer;
        public static IComparer<PlayerBuilding> DefaultInverted {
            get { return defaultInvertedComparer ?? (defaultInvertedComparer = new ReverseProxyComparer<PlayerBuilding>(Default)); }
        }

        public int Compare(PlayerBuilding x, PlayerBuilding y)
        {
            // The cell of y goes into a and the cell of x into b, so the order is descending:
            // larger cell X comes first, and for equal X the larger Y comes first. For example, x
            // in column 2 and y in column 5 gives 5.CompareTo(2) = 1, so x sorts after y.
            var a = GridCell.FromPosition(y.PivotPoint);
            var b = GridCell.FromPosition(x.PivotPoint);
            return a.X == b.X ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
        }
    }

    public static class RuntimeBuildingExtensionMethods
    {
        private static GridManager mGridManager;

        /// <summary>
        /// Looked up through the service locator on first use and cached in a static field. If the
        /// lookup returns null, it is tried again on the next access.
        /// </summary>
        private static GridManager GridManager
        {
            get
            {
                if (mGridManager == null) {
                    mGridManager = Services.Get<GridManager>();
                }
                return mGridManager;
            }
        }

        /// <summary>
        /// The stored placement pivot is first turned back into the footprint's static corner, then
        /// mapped to a cell.
        /// </summary>
        public static GridCell PlacementPivotCell(this IRuntimeBuilding runtimeBuilding)
        {
            return GridCell.FromPosition(runtimeBuilding.PivotToStaticPoint(runtimeBuilding.PlacementPivotPoint));
        }

        public static Vector3 StaticToPivotPoint(this IRuntimeBuilding rBuilding, Vector3 staticPivotPoint, PlacableRotation orientation)
        {
            return StaticToPivotPoint(rBuilding.SpaceX, rBuilding.SpaceY, staticPivotPoint, orientation);
        }

        /// <summary>
        /// Moves the static corner to the pivot by whole footprint lengths. NorthWest returns the
        /// point unchanged, including its y. SouthWest adds sizeY cells on x, NorthEast adds sizeX
        /// cells on z, and SouthEast adds sizeX cells on x and sizeY cells on z. Any other rotation
        /// is handled like NorthEast. Every case except NorthWest sets y to 0.
        /// </summary>
        public static Vector3 StaticToPivotPoint(int sizeX, int sizeY, Vector3 staticPivotPoint, PlacableRotation orientation)
        {
            switch (orientation)
            {
                case PlacableRotation.NorthEast:
                    return new Vector3(staticPivotPoint.x, 0, staticPivotPoint.z + sizeX * GridManager.cellSize);
                case PlacableRotation.SouthEast:
                    return new Vector3(staticPivotPoint.x + sizeX * GridManager.cellSize, 0, staticPivotPoint.z + sizeY * GridManager.cellSize);
                case PlacableRotation.SouthWest:
                    return new Vector3(staticPivotPoint.x + sizeY * GridManager.cellSize, 0, staticPivotPoint.z);
                case PlacableRotation.NorthWest:
                    return staticPivotPoint;
                default:
                    return new Vector3(staticPivotPoint.x, 0, staticPivotPoint.z + sizeX * GridManager.cellSize);
            }
        }

        public static Vector3 StaticToPivotPoint(this IRuntimeBuilding rBuilding, Vector3 staticPivotPoint)
        {
            return rBuilding.StaticToPivotPoint(staticPivotPoint, rBuilding.PlacableRotation);
        }

        public static Vector3 PivotToStaticPoint(this IRuntimeBuilding rBuilding, Vector3 pivotPoint, PlacableRotation orientation)
        {
            return PivotToStaticPoint(rBuilding.SpaceX, rBuilding.SpaceY, pivotPoint, orientation);
        }

        /// <summary>
        /// For points at y = 0 this reverses the size-based StaticToPivotPoint for the four named
        /// rotations. An unknown rotation gives Vector3.zero instead of the NorthEast fallback.
        /// Example with sizeX 2, sizeY 3, cell size 10 and SouthEast: pivot (50,0,60) becomes
        /// (30,0,30), and StaticToPivotPoint maps that back to (50,0,60).
        /// </summary>
        public static Vector3 PivotToStaticPoint(int sizeX, int sizeY, Vector3 pivotPoint, PlacableRotation orientation)
        {
            switch (orientation)
            {
                case PlacableRotation.NorthEast:
                    return new Vector3(pivotPoint.x, 0, pivotPoint.z - sizeX * GridManager.cellSize);
                case PlacableRotation.SouthEast:
                    return new Vector3(pivotPoint.x - sizeX * GridManager.cellSize, 0, pivotPoint.z - sizeY * GridManager.cellSize);
                case PlacableRotation.SouthWest:
                    return new Vector3(pivotPoint.x - sizeY * GridManager.cellSize, 0, pivotPoint.z);
                case PlacableRotation.NorthWest:
                    return pivotPoint;
                default:
                    return Vector3.zero;
            }
        }

        public static Vector3 CenterToPivotPoint(this IRuntimeBuilding rBuilding, Vector3 pivotPoint, PlacableRotation orientation)
        {
            var cellSize = GridManager.cellSize;
            var sizeX = rBuilding.SpaceX;
            var sizeY = rBuilding.SpaceY;

            // Integer division happens before scaling, so a 3-cell side gives an offset of 2 cells
            // and a 4-cell side gives 3 cells.
            var xOffset = ((sizeX/2) + 1) * cellSize;
            var yOffset = ((sizeY/2) + 1) * cellSize;
            // NorthEast and NorthWest subtract the y offset from x and the x offset from z.
            // SouthEast and SouthWest subtract them the other way round. Any other rotation
            // returns Vector3.zero.
            switch (orientation)
            {
                case PlacableRotation.NorthEast:
                    return new Vector3(pivotPoint.x - yOffset, 0, pivotPoint.z - xOffset);
                case PlacableRotation.SouthEast:
                    return new Vector3(pivotPoint.x - xOffset, 0, pivotPoint.z - yOffset);
                case PlacableRotation.SouthWest:
                    return new Vector3(pivotPoint.x - xOffset, 0, pivotPoint.z - yOffset);
                case PlacableRotation.NorthWest:
                    return new Vector3(pivotPoint.x - yOffset, 0, pivotPoint.z - xOffset);
                default:
                    return Vector3.zero;
            }
        }

        public static Vector3 PivotToStaticPoint(this IRuntimeBuilding rBuilding, Vector3 pivotPoint)
        {
            return rBuilding.PivotToStaticPoint(pivotPoint, rBuilding.PlacableRotation);
        }

        public static Vector3 StaticToCenterPoint(this IRuntimeBuilding rBuilding, Vector3 staticPivotPoint, PlacableRotation rotation)
        {
            return rBuilding.BuildingEntity.StaticToCenterPoint(staticPivotPoint, rotation);
        }

        public static Vector3 StaticToCenterPoint(this IRuntimeBuilding rBuilding, Vector3 staticPivotPoint)
        {
            return rBuilding.BuildingEntity.StaticToCenterPoint(staticPivotPoint, rBuilding.PlacableRotation);
        }

        /// <summary>
        /// Uses the building's stored placement static point and its current rotation.
        /// </summary>
        public static Vector3 StaticToCenterPoint(this IRuntimeBuilding rBuilding)
        {
            return rBuilding.BuildingEntity.StaticToCenterPoint(rBuilding.PlacementStaticPoint, rBuilding.PlacableRotation);
        }

        public static Vector3 StaticToPivotPoint(this BuildingEntity buildingEntity, Vector3 staticPivotPoint, PlacableRotation orientation)
        {
            return StaticToPivotPoint(buildingEntity.SizeX, buildingEntity.SizeY, staticPivotPoint, orientation);
        }

        public static Vector3 PivotToStaticPoint(this BuildingEntity buildingEntity, Vector3 pivotPoint, PlacableRotation orientation)
        {
            return PivotToStaticPoint(buildingEntity.SizeX, buildingEntity.SizeY, pivotPoint, orientation);
        }

        /// <summary>
        /// The middle of the footprint whose lowest corner is the static point; NorthEast and
        /// SouthWest swap the footprint's width and depth.
        /// </summary>
        public static Vector3 StaticToCenterPoint(this BuildingEntity buildingEntity, Vector3 staticPivotPoint, PlacableRotation rotation)
        {
            bool swap = rotation == PlacableRotation.NorthEast || rotation == PlacableRotation.SouthWest;
            // Example: SizeX 2 and SizeY 4 at NorthEast with cell size 1 gives width 4 and depth
            // 2, so the center is the static point plus (2, 0, 1). The result's y is always 0.
            float width = (swap ? buildingEntity.SizeY : buildingEntity.SizeX) * GridManager.CellSize;
            float depth = (swap ? buildingEntity.SizeX : buildingEntity.SizeY) * GridManager.CellSize;
            return new Vector3(staticPivotPoint.x + width / 2f, 0, staticPivotPoint.z + depth / 2f);
        }

        /// <summary>
        /// Returns -1 and sets the out setting to null when the connection setting or the road
        /// type's config entry is missing. Otherwise it returns the configured roadUpgradeLevel and
        /// passes back the matched setting.
        /// </summary>
        public static int AdjustedRoadBuildingLevel(this IRoadNode placedRoad, out RoadConnectionSetting connectionSetting)
        {
            var returnSetting = placedRoad.GetRoadSettings();
            if (returnSetting == null)
            {
                Debug.Log("Could not find connection settings ");
                connectionSetting = null;
                return -1;
            }

            var settingsJson = ConfigService.RoadsConfig.GetSettings(returnSetting.roadType);
            if (settingsJson == null)
            {
                Debug.Log("Could not find needed road settings");
                connectionSetting = null;
                return -1;
            }

            connectionSetting = returnSetting;
            return settingsJson.roadUpgradeLevel;
        }

        public static RoadConnectionSetting GetRoadSettings(this IRoadNode placedRoad)
        {
            var mOffsets = new List<CellOffset>(4);

            // Only connections that are IRoadNode are counted. Each adds its grid position minus
            // this node's position, so a neighbour at (5,3) seen from (4,3) gives offset (1,0).
            for (var i = 0; i < placedRoad.Connections.Count; i++)
            {
                var node = placedRoad.Connections[i] as IRoadNode;
                if (node != null)
                {
                    var connection = node;
                    var offset = new CellOffset { offsetX = connection.RoadPosition.X - placedRoad.RoadPosition.X, offsetY = connection.RoadPosition.Y - placedRoad.RoadPosition.Y};
                    mOffsets.Add(offset);
                }
            }

            // A configured setting that matches the collected offsets is returned. Without a
            // match, a new Straight, NorthEast setting holding the collected offsets is built, so
            // this method does not return null.
            var setting = ConfigService.RoadsConfig.roadConnectionSettings.TryFind(x => x.HasSameOffsets(mOffsets));
            if (setting != null) return setting;

            return new RoadConnectionSetting
            {
                offsets = mOffsets,
                roadType = RoadType.Straight,
                rotation = PlacableRotation.NorthEast
            };
        }

        public class ArrowMountingPoints
        {
            public Vector3 front;
            public Vector3 back;
            public Vector3 left;
            public Vector3 right;
        }

        public static ArrowMountingPoints GetArrowMountingPoints(this IRuntimeBuilding building)
        {
            var gManager = Services.Get<GridManager>();
            Vector2 buildingSize;
            // NorthWest and SouthEast keep SpaceX along world x. Other rotations swap the two
            // sides, the same swap StaticToCenterPoint makes.
            if (building.PlacableRotation == PlacableRotation.NorthWest || building.PlacableRotation == PlacableRotation.SouthEast)
            {
                buildingSize = new Vector2((building.SpaceX * gManager.cellSize), (building.SpaceY * gManager.cellSize));
            }
            else
            {
                buildingSize = new Vector2((building.SpaceY * gManager.cellSize), (building.SpaceX * gManager.cellSize));
            }

            var staticPivot = building.PivotToStaticPoint(building.PlacementPivotPoint);

            // Each point is the middle of one footprint edge, measured from the static corner:
            // front on the far z edge, back on the near z edge, left on the near x edge and right
            // on the far x edge. For example, 2 by 3 cells with cell size 1 at NorthWest gives
            // front = static + (1,0,3).
            return new ArrowMountingPoints {
                front = staticPivot + new Vector3(buildingSize.x/2, 0, buildingSize.y),
                back = staticPivot + new Vector3(buildingSize.x/2, 0, 0),
                left = staticPivot + new Vector3(0, 0, buildingSize.y/2),
                right = staticPivot + new Vector3(buildingSize.x, 0, buildingSize.y/2)
            };
        }
    }
}
