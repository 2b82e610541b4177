/*
 * Extension helpers that answer questions about a placed player building by reading its
 * BuildingEntity definition and build settings, and that look up its placed object, bound pet and
 * destruction job. Several checks go through GetBuilding, which maps a null entity to a null
 * definition, so they return false instead of throwing. For auto-contract buildings, the
 * destruction-job lookup first tries the job unlocked by the launched-contract count. It falls
 * back to the first destroy job among the building's contract jobs.
 */
using System;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public static class PlayerBuildingExtensions
    {
        public static BuildingEntity GetBuilding(this PlayerBuilding entity)
        {
            return entity != null ? entity.Building : null;
        }

        /// <summary>
        /// Returns false when there is no building definition; otherwise the chance, event and item
        /// test is left to BuildingEntity.HasDrop.
        /// </summary>
        public static bool HasDropDelta(this PlayerBuilding entity, int minChance, DropEvent eventType, int itemID)
        {
            var building = entity.GetBuilding();
            return building != null && building.HasDrop(minChance, eventType, itemID);
        }

        public static IPlacingBuilding GetPlacingBuilding(this PlayerBuilding entity)
        {
            return entity != null ? BuildService.FindObject(entity) : null;
        }

        /// <summary>
        /// Unlike the null-tolerant helpers here, this reads entity.ID directly, so entity must not
        /// be null; the pet is found by that player-building ID.
        /// </summary>
        public static RuntimePet GetBoundPet(this PlayerBuilding entity)
        {
            return NpcManager.Mono.GetRuntimePet(entity.ID);
        }

        /// <summary>
        /// Compares the floor count with MinFloors from the building's settings; false when either
        /// the definition or its settings are missing.
        /// </summary>
        public static bool HasMinFloorsFromEntity(this PlayerBuilding entity)
        {
            BuildingEntity building = entity.GetBuilding();

            if (building == null)
            {
                return false;
            }

            BuildSettingsEntity settings = building.GetSettings();

            return settings != null && entity.Floors >= settings.MinFloors;
        }

        /// <summary>
        /// A layout's floor count takes precedence; with no layout, or a layout reporting zero
        /// floors, the settings minimum is used. Example: layout floors 3 and Floors 2 gives false,
        /// while layout floors 0 defers to HasMinFloorsFromEntity.
        /// </summary>
        public static bool HasMinFloors(this PlayerBuilding entity)
        {
            var layout = entity.Layout;
            if (layout == null)
            {
                return entity.HasMinFloorsFromEntity();
            }
            var minFloorCount = layout.GetFloors();
            if (minFloorCount == 0)
            {
                return entity.HasMinFloorsFromEntity();
            }
            return entity.Floors >= minFloorCount;
        }
        
        /// <summary>
        /// True once Floors is at or above MaxFloors; false without a definition or settings.
        /// </summary>
        public static bool HasMaxFloors(this PlayerBuilding entity)
        {
            BuildingEntity building = entity.GetBuilding();

            if (building == null)
            {
                return false;
            }

            BuildSettingsEntity settings = building.GetSettings();

            return settings != null && entity.Floors >= settings.MaxFloors;
        }

        public static bool HasBase(this PlayerBuilding entity)
        {
            return entity != null && entity.HasBase;
        }

        public static bool HasUpgrades(this PlayerBuilding entity)
        {
            BuildingEntity building = entity.GetBuilding();

            if (building == null)
            {
                return false;
            }

            BuildSettingsEntity settings = building.GetSettings();

            return settings != null && settings.MaxFloors > 1;
        }

        /// <summary>
        /// Required and Optional slots both count here; IsStrictSlot below accepts Required only.
        /// </summary>
        public static bool IsBuildingSlot(this PlayerBuilding entity)
        {
            switch (entity.SlotType)
            {
                case BuildingSlotType.Required:
                case BuildingSlotType.Optional:
                    return true;
            }
            return false;
        }

        public static bool IsStrictSlot(this PlayerBuilding entity)
        {
            switch (entity.SlotType)
            {
                case BuildingSlotType.Required:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For auto-contract buildings the counter-based lookup runs first and wins if it finds a
        /// job; otherwise the first contract job flagged IsDestroyJob is returned, or null.
        /// </summary>
        public static JobEntity GetDestructionJob(this PlayerBuilding playerBuilding)
        {
            JobEntity destructionJob = null;

            if (playerBuilding.GetBuilding().IsAutocontractBuilding())
            {
                destructionJob = playerBuilding.GetDestructionJobFromAutoDestructionBuilding();
                if (destructionJob != null)
                    return destructionJob;
            }
            
            // The list is borrowed via Lazy.Get only after the early return above, and it is
            // handed back with Return before the method exits.
            var contractsJobs = BRARIMEX.Collections.DynamicArray<Brineria.Game.Jobs.JobEntity>.Lazy.Get();
            playerBuilding.GetBuilding().GetContractJobs(contractsJobs);
            for (int i = 0; destructionJob == null && i < contractsJobs.size; i++)
            {
                JobEntity job = contractsJobs.array[i];
                if (!job.IsDestroyJob)
                {
                    continue;
                }

                destructionJob = job;
            }
            BRARIMEX.Collections.DynamicArray<Brineria.Game.Jobs.JobEntity>.Lazy.Return(ref contractsJobs);
            return destructionJob;
        }

        public static JobEntity GetDestructionJobFromAutoDestructionBuilding(this PlayerBuilding playerBuilding)
        {
            if (!playerBuilding.GetBuilding().IsAutocontractBuilding())
                return null;

            int contractCount;
            // The launched-contract count comes from the building's counter; a building with no
            // such entry has no auto-destruction job.
            if (!playerBuilding.Counter.values.TryGetValue(ConstructionCounter.LaunchContract(), out contractCount))
                return null;
        
            var destructionJob = playerBuilding.GetBuilding().GetDestructionJobFromAutoDestructionBuilding(contractCount);
            return destructionJob;
        }

        /// <summary>
        /// Scans GameData.Jobs in enumeration order and returns the first job whose
        /// OnContractFinish generator names this building in val1, within 0.01, and whose val2,
        /// truncated to int, is at most contractCount. Example: val1 12.0 and val2 3.0 for building
        /// 12 return the job once contractCount is 3 or more, and nothing at 2.
        /// </summary>
        public static JobEntity GetDestructionJobFromAutoDestructionBuilding(this BuildingEntity buildingEntity, int contractCount)
        {
            foreach (var jobEntity in GameData.Jobs)
            {
                if (jobEntity == null)
                {
                    continue;
                }
                for (int i = 0; i < jobEntity.generatorDescriptions.Count; i++)
                {
                    Brineria.Game.Jobs.JobGeneratorDescription generatorDescription = jobEntity.generatorDescriptions[i];
                    if (generatorDescription.jobGenerationType != Brineria.Game.Jobs.JobGenerationType.OnContractFinish)
                    {
                        continue;
                    }
                    
                    if (Math.Abs(generatorDescription.val1 - buildingEntity.ID) >= 0.01f)
                    {
                        continue;
                    }
                    
                    bool isEnough = (int)generatorDescription.val2 <= contractCount;
                    if (!isEnough)
                    {
                        continue;
                    }

                    return jobEntity;
                }
            }
            return null;
        }
    }
}
