/*
 * Contract for the registry of placed buildings: lookups by game object, position, grid cell or
 * entity, nearest-match searches with a filter, and building one, many or asynchronously.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using Brineria.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CityBuilder.Managers
{
    public interface IBuildingManager
    {
        PublicReadonlyObservableCollection<IPlacingBuilding> PlacedBuildings { get; }
        IPlacingBuilding GetByGameObject(GameObject pGameObject);
        IPlacingBuilding GetByPosition(Vector3 position);
        IPlacingBuilding GetByCell(GridCell cell);
        /// <summary>
        /// Cond and filter take a building and return whether it qualifies.
        /// </summary>
        IPlacingBuilding FindNearest(Vector3 position, Func<IPlacingBuilding, bool> cond);
        IPlacingBuilding FindNearestByCell(Vector3 position, Func<IPlacingBuilding, bool> filter);
        IPlacingBuilding GetByEntity(PlayerBuilding entity);
        IPlacingBuilding GetByBuildingEntity(BuildingEntity buildingEntity);
        List<IPlacingBuilding> BuildMany(IEnumerable<BuildingAddingParam> buildingAddingParams);
        IPlacingBuilding Build(BuildingAddingParam buildingAddingParam, bool testPlacedLazy = false);
        /// <summary>
        /// The built building arrives through the callback rather than a return value.
        /// </summary>
        void AsyncBuild(BuildingAddingParam buildingAddingParam, Action<IPlacingBuilding> callback);
        void RemoveAll();
    }
}
