/*
 * Computes and caches the grid footprint of a building at a given placement: its occupied cells,
 * the ring of side cells, that ring plus corners, the row on its facing edge, the row just in
 * front of it, and internal road pieces read from road configuration. SetBuilding stores the
 * building and calls Move. Move fixes the static point and rotation, derives the center and pivot
 * points, and empties the caches. Each list property then builds its list on first read from
 * StaticPoint and PlacableRotation. Instances are reused through a shared pool, so each use starts
 * with SetBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Grid;
using BRARIMEX.Collections;
using UnityEngine;
using Brineria.Game;
using Brineria.IO;
using BRARIMEX.Extensions;

namespace CityBuilder.Buildings.Data
{
    public class EntityMovementResult : IBuildingMovementResult, IHavePool
    {
        /// <summary>
        /// The constructor is protected, so instances are created by this pool's factory lambda;
        /// the free limit works out to 16.
        /// </summary>
        [HideInInspector]
        public static readonly Pool<EntityMovementResult> ObjectPool = new AnonymousPool<EntityMovementResult>(new QueueRepository<EntityMovementResult>(), x => new EntityMovementResult())
        {
            MaxFreeCount = 2 * 8
        };

        protected EntityMovementResult()
        {
        }

        /// <summary>
        /// These are the caches for the list properties below. Except for _cellsAround, which gets
        /// a fresh list each time, the builders append into these same instances, so a list has to
        /// be emptied before it is rebuilt or its old cells would stay.
        /// </summary>
        private List<GridCell> _occupiedCells;
        private List<GridCell> _cellsOnSides;
        private List<GridCell> _cellsAround;
        private List<GridCell> _frontCells;
        private List<PlacingRoad> _placingRoads;
        private List<GridCell> _buildingFrontCells;

        [HideInInspector]
        protected BuildingEntity buildingEntity;

        #region IHavePool

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IHavePool reference.
        /// </summary>
        Pool IHavePool.Pool { get; set; }

        #endregion IHavePool

        #region ResultData

        /// <summary>
        /// Each list property rebuilds its list whenever the cache is null or empty. A result that
        /// is rightly empty is therefore recomputed on every read, for example a building with no
        /// configured internal roads, or the front rows under a None rotation.
        /// </summary>
        [ViewField]
        public List<GridCell> OccupiedCells
        {
            get { return _occupiedCells.IsNullOrEmpty() ? _occupiedCells = GetOccupiedCells(StaticPoint, PlacableRotation) : _occupiedCells; }
        }

        [ViewField]
        public List<GridCell> CellsOnSides
        {
            get { return _cellsOnSides.IsNullOrEmpty() ? _cellsOnSides = GetCellsOnSides(StaticPoint, PlacableRotation) : _cellsOnSides; }
        }

        [ViewField]
        public List<GridCell> CellsAround
        {
            get { return _cellsAround.IsNullOrEmpty() ? _cellsAround = GetCellsAroundBuilding(StaticPoint, PlacableRotation) : _cellsAround; }
        }

        [ViewField]
        public List<GridCell> FrontCells
        {
            get { return _frontCells.IsNullOrEmpty() ? _frontCells = GetFrontCells(StaticPoint, PlacableRotation) : _frontCells; }
        }

        [ViewField]
        public List<GridCell> BuildingFrontCells
        {
            get { return _buildingFrontCells.IsNullOrEmpty() ? _buildingFrontCells = GetBuildingFrontCells(StaticPoint, PlacableRotation) : _buildingFrontCells; }
        }

        [ViewField]
        public List<PlacingRoad> PlacingRoads
        {
            get { return _placingRoads.IsNullOrEmpty() ? _placingRoads = GetBuildingRoadCells(StaticPoint, PlacableRotation) : _placingRoads; }
        }

        /// <summary>
        /// Grid anchor of the footprint: the occupied cells and side rings grow from this cell
        /// toward positive X and Y.
        /// </summary>
        [ViewField]
        public Vector3 StaticPoint { get; private set; }

        public Vector3 CenterPoint { get; private set; }

        [ViewField]
        public Vector3 PivotPoint { get; private set; }

        public PlacableRotation PlacableRotation { get; private set; }

        public BuildingEntity BuildingEntity
        {
            get { return buildingEntity; }
        }

        #endregion ResultData

        /// <summary>
        /// The building is assigned before Move because Move reads BuildingEntity to derive the
        /// center and pivot points.
        /// </summary>
        public void SetBuilding(BuildingEntity buildingEntity, PlacableRotation placableRotation,
            Vector3 staticPoint)
        {
            this.buildingEntity = buildingEntity;
            Move(staticPoint, placableRotation);
        }

        /// <summary>
        /// Saved buildings store a pivot point, so it is turned back into the static point that
        /// Move and all cell builders work from.
        /// </summary>
        public void SetBuilding(PlayerBuilding playerBuilding)
        {
            buildingEntity = playerBuilding.GetBuilding();
            Vector3 staticPoint = buildingEntity.PivotToStaticPoint(playerBuilding.PivotPoint, playerBuilding.Rotation);
            Move(staticPoint, playerBuilding.Rotation);
        }

        public void SetBuilding(IPlacingBuilding placingBuilding)
        {
            SetBuilding(placingBuilding.BuildingEntity, placingBuilding.PlacableRotation, placingBuilding.PlacementStaticPoint);
        }

        /// <summary>
        /// Sets the anchor and facing, derives CenterPoint and PivotPoint from them, then passes
        /// every cached list to TryClear so the properties rebuild against the new placement. A
        /// building must already be set, or the BuildingEntity calls have nothing to work on.
        /// </summary>
        public void Move(Vector3 staticPoint, PlacableRotation placableRotation)
        {
            StaticPoint = staticPoint;
            PlacableRotation = placableRotation;
            CenterPoint = BuildingEntity.StaticToCenterPoint(StaticPoint, PlacableRotation);
            PivotPoint = PlacableRotation == PlacableRotation.None ? StaticPoint : BuildingEntity.StaticToPivotPoint(StaticPoint, PlacableRotation);
            _occupiedCells.TryClear();
            _cellsAround.TryClear();
            _cellsOnSides.TryClear();
            _frontCells.TryClear();
            _buildingFrontCells.TryClear();
            _placingRoads.TryClear();
        }

        /// <summary>
        /// Turns in place: the static anchor stays fixed and only the facing changes. The footprint
        /// grows from the same corner cell, while pivot and center are recomputed.
        /// </summary>
        public void Rotate(PlacableRotation orientation)
        {
            Move(StaticPoint, orientation);
        }

        /// <summary>
        /// Fills the footprint rectangle from the static cell, with X in the outer loop and Y in
        /// the inner loop. Sizes swap only for NorthEast and SouthWest; None keeps SizeX by SizeY.
        /// Example: SizeX 3, SizeY 2, NorthEast, static cell (5,5) gives a 2 by 3 block, x 5..6 and
        /// y 5..7, six cells.
        /// </summary>
        protected List<GridCell> GetOccupiedCells(Vector3 staticPosition, PlacableRotation rotation)
        {
            _occupiedCells = _occupiedCells ?? new List<GridCell>();
            GridCell staticGridCell = GridCell.FromPosition(staticPosition);

            int sizeX = buildingEntity.SizeX;
            int sizeY = buildingEntity.SizeY;
            if (rotation == PlacableRotation.NorthEast || rotation == PlacableRotation.SouthWest)
            {
                sizeX = buildingEntity.SizeY;
                sizeY = buildingEntity.SizeX;
            }

            _occupiedCells.EnsureCapacity(sizeX * sizeY);
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    _occupiedCells.Add(GridCell.Get(staticGridCell.X + x, staticGridCell.Y + y));
                }
            }

            return _occupiedCells;
        }


        /// <summary>
        /// Lists the SizeX cells on the footprint's own edge on the facing side, measured from the
        /// pivot cell rather than the static cell. None matches no case and yields an empty list.
        /// Example: NorthWest with pivot cell (4,7), SizeX 3, SizeY 2 gives (4,8), (5,8), (6,8).
        /// </summary>
        protected List<GridCell> GetBuildingFrontCells(Vector3 staticPoint, PlacableRotation rotation)
        {
            _buildingFrontCells = _buildingFrontCells ?? new List<GridCell>();
            Vector3 pivotPoint = buildingEntity.StaticToPivotPoint(staticPoint, rotation);
            GridCell pivotGridCell = GridCell.FromPosition(pivotPoint);
            switch (rotation)
            {
                case PlacableRotation.NorthWest:
                    for (int x = 0; x < buildingEntity.SizeX; x++)
                    {
                        _buildingFrontCells.Add(GridCell.Get(pivotGridCell.X + x, pivotGridCell.Y + buildingEntity.SizeY - 1));
                    }

                    break;
                case PlacableRotation.NorthEast:
                    for (int y = 0; y < buildingEntity.SizeX; y++)
                    {
                        _buildingFrontCells.Add(GridCell.Get(pivotGridCell.X + buildingEntity.SizeY - 1, pivotGridCell.Y - (y + 1)));
                    }
                    break;
                case PlacableRotation.SouthEast:
                    for (int x = 0; x < buildingEntity.SizeX; x++)
                    {
                        _buildingFrontCells.Add(GridCell.Get(pivotGridCell.X - (x + 1), pivotGridCell.Y - buildingEntity.SizeY));
                    }
                    break;
                case PlacableRotation.SouthWest:
                    for (int y = 0; y < buildingEntity.SizeX; y++)
                    {
                        _buildingFrontCells.Add(GridCell.Get(pivotGridCell.X - buildingEntity.SizeY, pivotGridCell.Y + y));
                    }
                    break;
            }

            return _buildingFrontCells;
        }


        /// <summary>
        /// Uses the same rows as GetBuildingFrontCells, pushed one cell further out, so it gives
        /// the cells just outside the facing edge. In the example above, NorthWest yields (4,9),
        /// (5,9), (6,9). SouthEast and SouthWest walk in negative directions from the pivot, as
        /// they do for the building front row.
        /// </summary>
        protected List<GridCell> GetFrontCells(Vector3 staticPoint, PlacableRotation rotation)
        {
            _frontCells = _frontCells ?? new List<GridCell>();
            Vector3 pivotPoint = buildingEntity.StaticToPivotPoint(staticPoint, rotation);
            GridCell pivotGridCell = GridCell.FromPosition(pivotPoint);
            switch (rotation)
            {
                case PlacableRotation.NorthWest:
                    for (int x = 0; x < buildingEntity.SizeX; x++)
                    {
                        _frontCells.Add(GridCell.Get(pivotGridCell.X + x, pivotGridCell.Y + buildingEntity.SizeY));
                    }

                    break;
                case PlacableRotation.NorthEast:
                    for (int y = 0; y < buildingEntity.SizeX; y++)
                    {
                        _frontCells.Add(GridCell.Get(pivotGridCell.X + buildingEntity.SizeY, pivotGridCell.Y - (y + 1)));
                    }

                    break;
                case PlacableRotation.SouthEast:
                    for (int x = 0; x < buildingEntity.SizeX; x++)
                    {
                        _frontCells.Add(GridCell.Get(pivotGridCell.X - (x + 1), pivotGridCell.Y - buildingEntity.SizeY - 1));
                    }

                    break;
                case PlacableRotation.SouthWest:
                    for (int y = 0; y < buildingEntity.SizeX; y++)
                    {
                        _frontCells.Add(GridCell.Get(pivotGridCell.X - buildingEntity.SizeY - 1, pivotGridCell.Y + y));
                    }

                    break;
            }

            return _frontCells;
        }


        /// <summary>
        /// Starts from a copy of CellsOnSides, which may build that cache, and adds the four
        /// diagonal corners, giving the full one-cell ring; Distinct drops repeats. Example: a 2 by
        /// 3 NorthWest footprint at static cell (10,20) has 10 side cells plus the corners (9,19),
        /// (12,19), (9,23), (12,23), fourteen in all.
        /// </summary>
        protected List<GridCell> GetCellsAroundBuilding(Vector3 staticPoint, PlacableRotation rotation)
        {
            List<GridCell> result = CellsOnSides.ToList();
            GridCell staticGridCell = GridCell.FromPosition(staticPoint);

            int sizeX = buildingEntity.SizeX;
            int sizeY = buildingEntity.SizeY;
            // Every facing other than NorthWest and SouthEast swaps the sizes here, None included.
            // This is the same rule as GetCellsOnSides but differs from GetOccupiedCells.
            if (rotation != PlacableRotation.NorthWest && rotation != PlacableRotation.SouthEast)
            {
                sizeX = buildingEntity.SizeY;
                sizeY = buildingEntity.SizeX;
            }

            result.Add(GridCell.Get(staticGridCell.X - 1, staticGridCell.Y - 1));
            result.Add(GridCell.Get(staticGridCell.X + sizeX, staticGridCell.Y - 1));
            result.Add(GridCell.Get(staticGridCell.X - 1, staticGridCell.Y + sizeY));
            result.Add(GridCell.Get(staticGridCell.X + sizeX, staticGridCell.Y + sizeY));

            return result.Distinct().ToList();
        }

        /// <summary>
        /// Walks the four sides in turn: the left column at x-1, the top row at y+sizeY, the right
        /// column at x+sizeX and the bottom row at y-1, each as long as its edge. The result is
        /// 2*sizeX + 2*sizeY cells with no corners. The initial capacity uses the unswapped sizes,
        /// which give the same total.
        /// </summary>
        protected List<GridCell> GetCellsOnSides(Vector3 staticPoint, PlacableRotation rotation)
        {
            _cellsOnSides = _cellsOnSides ?? new List<GridCell>(2 * buildingEntity.SizeX + 2 * buildingEntity.SizeY);
            GridCell staticGridCell = GridCell.FromPosition(staticPoint);

            int staticX = staticGridCell.X;
            int staticY = staticGridCell.Y;

            int sizeX = 0;
            int sizeY = 0;

            if (rotation == PlacableRotation.NorthWest || rotation == PlacableRotation.SouthEast)
            {
                sizeX = buildingEntity.SizeX;
                sizeY = buildingEntity.SizeY;
            }
            else
            {
                sizeX = buildingEntity.SizeY;
                sizeY = buildingEntity.SizeX;
            }

            for (int y = staticY; y < staticY + sizeY; y++)
            {
                GridCell leftCell = GridCell.Get(staticX - 1, y);
                _cellsOnSides.Add(leftCell);
            }

            for (int x = staticX; x < staticX + sizeX; x++)
            {
                GridCell topRightCell = GridCell.Get(x, staticY + sizeY);
                _cellsOnSides.Add(topRightCell);
            }

            for (int y = staticY; y < staticY + sizeY; y++)
            {
                GridCell rightCell = GridCell.Get(staticX + sizeX, y);
                _cellsOnSides.Add(rightCell);
            }

            for (int x = staticX; x < staticX + sizeX; x++)
            {
                GridCell bottomCell = GridCell.Get(x, staticY - 1);
                _cellsOnSides.Add(bottomCell);
            }

            return _cellsOnSides;
        }


        /// <summary>
        /// Reads the internal road offsets for this building's name from road configuration, turns
        /// each with Rotate and adds it to the static cell. Each connection offset is turned the
        /// same way but added to that road cell, not to the static cell. Example: offset (2,1)
        /// under NorthEast becomes (1,-2), so static cell (10,10) gives road cell (11,8); a
        /// connection offset (1,0) becomes (0,-1), giving (11,7).
        /// </summary>
        protected List<PlacingRoad> GetBuildingRoadCells(Vector3 staticPoint, PlacableRotation rotation)
        {
            _placingRoads = _placingRoads ?? new List<PlacingRoad>();
            List<RoadSettingConfig.RoadCell> internalRoadsCells = ConfigService.RoadsConfig.GetInternalRoads(BuildingEntity.Name);

            if (internalRoadsCells == null || internalRoadsCells.Count == 0)
            {
                return _placingRoads;
            }

            GridCell staticGridCell = GridCell.FromPosition(staticPoint);

            foreach (RoadSettingConfig.RoadCell internalRoadCell in internalRoadsCells)
            {
                int offsetX = internalRoadCell.x;
                int offsetY = internalRoadCell.y;
                Rotate(rotation, ref offsetX, ref offsetY);
                int x = staticGridCell.X + offsetX;
                int y = staticGridCell.Y + offsetY;
                GridCell roadCell = GridCell.Get(x, y);

                List<RoadSettingConfig.RoadCell> canConnectToCells = internalRoadCell.connectsTo.GetCells();
                List<GridCell> canConnectToGridCells = new List<GridCell>();

                foreach (RoadSettingConfig.RoadCell canConnectToCell in canConnectToCells)
                {
                    int offsetXcan = canConnectToCell.x;
                    int offsetYcan = canConnectToCell.y;
                    Rotate(rotation, ref offsetXcan, ref offsetYcan);
                    canConnectToGridCells.Add(GridCell.Get(x + offsetXcan, y + offsetYcan));
                }

                var placingRoad = new InternalBuildingRoad(BuildingEntity)
                {
                    RoadMaterialType = internalRoadCell.type,
                    canConnectTo = canConnectToGridCells
                };

                // Each road piece is oriented by the result's current PlacableRotation, placed at
                // the road cell's pivot, and marked Loaded before it is cached.
                placingRoad.ChangeRotation(PlacableRotation);
                placingRoad.ChangePosition(roadCell.Pivot);
                placingRoad.Loaded = true;
                _placingRoads.Add(placingRoad);
            }


            return _placingRoads;
        }


        /// <summary>
        /// Turns a grid offset for a facing. NorthEast maps (2,1) to (1,-2), SouthWest maps (2,1)
        /// to (-1,2), SouthEast negates both x and y, and None leaves the offset as it is.
        /// </summary>
        public static void Rotate(PlacableRotation rotation, ref int x, ref int y)
        {
            switch (rotation)
            {
                // NorthWest, like None, passes offsets through unchanged. Applying NorthEast twice
                // turns (2,1) into (-2,-1), the SouthEast result, and three times into (-1,2), the
                // SouthWest result, so the cases are successive quarter turns.
                case PlacableRotation.NorthWest:
                    //  do nothing
                    break;
                case PlacableRotation.NorthEast:
                    int tmp = y;
                    y = -x;
                    x = tmp;
                    break;
                case PlacableRotation.SouthEast:
                    x = -x;
                    y = -y;
                    break;
                case PlacableRotation.SouthWest:
                    tmp = x;
                    x = -y;
                    y = tmp;
                    break;
            }
        }
    }
}
