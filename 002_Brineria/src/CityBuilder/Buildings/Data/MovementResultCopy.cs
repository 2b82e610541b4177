/*
 * Holds a fixed snapshot of a movement result that cannot be moved. OnlyOccupied copies the
 * rotation, static point and occupied cells from any result, leaving the other lists null and the
 * other points at zero.
 */
using System.Collections.Generic;
using CityBuilder.Grid;
using UnityEngine;

namespace CityBuilder.Buildings.Data
{
    public class MovementResultCopy : IBuildingMovementResult
    {
        public MovementResultCopy()
        {
        }

        public List<GridCell> OccupiedCells { get; private set; }

        public List<GridCell> CellsOnSides { get; private set; }

        public List<GridCell> CellsAround { get; private set; }

        public List<GridCell> FrontCells { get; private set; }

        public List<GridCell> BuildingFrontCells { get; private set; }

        public List<PlacingRoad> PlacingRoads { get; private set; }
        
        /// <summary>
        /// Throws NotSupportedException on every call, since a snapshot's values come only from
        /// OnlyOccupied.
        /// </summary>
        public void Move(Vector3 staticPoint, PlacableRotation placableRotation)
        {
            throw new System.NotSupportedException("A movement result copy cannot be moved.");
        }

        public Vector3 StaticPoint { get; private set; }

        public Vector3 CenterPoint { get; private set; }

        public Vector3 PivotPoint { get; private set; }

        public PlacableRotation PlacableRotation { get; private set; }

        public IPlacingBuilding PlacingBuilding { get; private set; }

        /// <summary>
        /// Null input gives an empty copy with all lists null and rotation None. Otherwise the
        /// cells go into a new list, so the copy keeps its cells when a pooled EntityMovementResult
        /// is later moved or reused. Reading OccupiedCells on such a source may first build its
        /// cells.
        /// </summary>
        public static IBuildingMovementResult OnlyOccupied(IBuildingMovementResult buildingMovementResult)
        {
            if (buildingMovementResult == null)
            {
                return new MovementResultCopy();
            }

            var result = new MovementResultCopy();
            if (buildingMovementResult.OccupiedCells != null)
            {
                result.OccupiedCells = new List<GridCell>(buildingMovementResult.OccupiedCells.Count);
            }

            result.PlacableRotation = buildingMovementResult.PlacableRotation;
            result.StaticPoint = buildingMovementResult.StaticPoint;
 
            if (buildingMovementResult.OccupiedCells != null)
            {
                result.OccupiedCells.AddRange(buildingMovementResult.OccupiedCells);
            }

            return result;
        }
    }
}
