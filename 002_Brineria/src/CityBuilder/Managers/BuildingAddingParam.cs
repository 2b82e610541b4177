/*
 * Bundles one building to be added with the options and callbacks for adding it. Each constructor
 * resolves the BuildingEntity in its own way: from a GameData lookup by id or name, from the
 * entity itself, or from a PlayerBuilding. Only the PlayerBuilding constructor sets
 * playerBuildingEntity and marks the request as persistant. The caller sets the flags and
 * delegates after construction, and Finish closes the request.
 */
using CityBuilder.Buildings.Data;
using Brineria.Game;
using System;

namespace CityBuilder.Managers
{
    public class BuildingAddingParam
    {
        public readonly BuildingEntity buildingEntity;
        public readonly PlayerBuilding playerBuildingEntity;
        public bool persistant;

        public Action<IPlacingBuilding> actionAfterCreating;
        public Func<BuildingAddingParam, CityBuilder.Buildings.Data.PlacingBuilding> factoryCtor;
        
        public bool testForPlacementConflicts;
        public bool testForRoadAvailability;
        public bool waitForFinish;
        public bool Finished { get; private set; }

        /// <summary>
        /// Action to be called when building is finished
        /// </summary>
        public Action Finishing;
        /// <summary>
        /// Action to be called before adding the building
        /// </summary>
        public Action<IPlacingBuilding> ActionBeforeAdding;

        /// <summary>
        /// Predefined playerBuildingEntity that can define level and skin (read-only)
        /// </summary>
        public PlayerBuilding predefinedBuilding;

        public BuildingAddingParam(int id)
        {
            this.buildingEntity = GameData.Buildings[id];
        }

        public BuildingAddingParam(string name)
        {
            this.buildingEntity = GameData.Buildings[name];
        }

        public BuildingAddingParam(BuildingEntity buildingEntity)
        {
            this.buildingEntity = buildingEntity;
        }

        /// <summary>
        /// The only constructor that fills playerBuildingEntity; the building type is taken from
        /// the player building, and persistant starts as true.
        /// </summary>
        public BuildingAddingParam(PlayerBuilding playerBuildingEntity)
        {
            this.playerBuildingEntity = playerBuildingEntity;
            this.persistant = true;
            this.buildingEntity = playerBuildingEntity.GetBuilding();
        }

        /// <summary>
        /// Runs the Finishing callback before Finished becomes true, so a handler still reads
        /// Finished as false; with no handler only the flag is set.
        /// </summary>
        public void Finish()
        {
            if (Finishing != null)
                Finishing();
            Finished = true;
        }
    }
}
