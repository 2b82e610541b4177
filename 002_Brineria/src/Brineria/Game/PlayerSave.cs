/*
 * Saves and restores a player, and checks where the saved city's buildings stand.
 * PlayerSave.Update captures a live Player: it keeps references to its subsystems, copies its
 * external contracts into a new list, and stores the running building-opening flow as a building
 * ID and status. CreatePlayer works the other way: it builds a new Player from the save, copies
 * values into it, re-registers each external contract and restarts the saved opening flow.
 * PlayerSaveValidator takes a save through SetSave, and Validate then runs three placement checks
 * over the default city. The checks add to one shared error list, and TestStatus is set from its
 * size.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.AI;
using Brineria.Game.Data;
using Brineria.Game.Trades;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    public class PlayerSave
    {
        protected object syncRoot;
        /// <summary>
        /// Filled by Update with a fresh list, so later changes to the player's commerce collection
        /// do not alter it; the PlayerContract objects themselves are the same instances.
        /// </summary>
        protected List<PlayerContract> externalContracts;

        /// <summary>
        /// Holds the ID and status of the opening flow that was running at the last Update, or null
        /// when none with a building was running.
        /// </summary>
        protected BuildingOpeningFlowEntity flowEntity;

        /// <summary>
        /// The player last given to Update; CreatePlayer copies its values into the Player it
        /// builds.
        /// </summary>
        public Player player;
        public PlayerProfile profile;
        public PlayerAchievementsLog achievements;
        public PlayerVault vault;
        public PlayerMisc misc;

        public PlayerContractsSave contracts;

        /// <summary>
        /// The version the one-argument constructor stamps on a new save.
        /// </summary>
        public static readonly int
            RecentVersion = 3;

        public object SyncRoot
        {
            get { return this.syncRoot ?? (this.syncRoot = new object()); }
        }

        public bool IsMainPlayer { get; set; }

        public int Version { get; set; }
        public PlayerIntroEntity PlayerIntroEntity { get; set; }
        public PlayerInventory Inventory { get; set; }
        public PlayerTutorial Tutorial { get; set; }
        public PlayerStaff PlayerStaff { get; set; }

        public List<PlayerContract> ExternalContracts
        {
            get { return this.externalContracts; }
            set { this.externalContracts = value; }
        }

        public PlayerQuestLog Quests { get; set; }

        public PlayerChests Chests { get; set; }

        public PlayerCollections Collections { get; set; }

        public PlayerTraders Traders { get; set; }
        public PlayerTrades Trades { get; set; }

        public PlayerChallenges Challenges { get; set; }

        public PlayerOffers Offers { get; set; }

        public PlayerDiscounts Discounts { get; set; }

        public PlayerABStats ABStats { get; set; }

        public BuildingOpeningFlowEntity FlowEntity
        {
            get { return flowEntity; }
            set { flowEntity = value; }
        }

        public PlayerSave(Player player)
            : this(player, RecentVersion)
        {
        }

        /// <summary>
        /// Version is set first, then Update fills every other field from the player; a null player
        /// leaves the subsystem properties unset but still records the flow state.
        /// </summary>
        public PlayerSave(Player player, int version)
        {
            this.Version = version;

            this.Update(player);
        }

        /// <summary>
        /// Order matters: values are copied before the ID is refreshed and the country updated, and
        /// contracts and the flow are restored only once the player's commerce and city exist.
        /// </summary>
        public Player CreatePlayer()
        {
            Player player = new Player(this);

            player.CopyValuesOf(this.player);
            player.UpdatePlayerID();

            player.country.Update();

            if (this.externalContracts != null)
            {
                PlayerCommerce commerce = player.Commerce;

                foreach (PlayerContract contract in this.externalContracts)
                {
                    // Each saved contract is validated before it is stored in the new player's
                    // commerce.
                    commerce.ValidateContract(contract);
                    commerce.SaveContract(contract);
                }
            }
            
            // Any running flow is ended first, so a save without a flow entity leaves no flow
            // running after the restore.
            BuildingOpeningFlowService.Terminate();
            if (flowEntity != null)
            {
                PlayerCity playerCity = player.City;

                // The construction is found again by the saved ID; the rebuilt flow carries only
                // that building and the saved status.
                var buildingEntity = playerCity.Entity.GetConstructionByID(flowEntity.id);

                BuildingOpeningFlow flow = new BuildingOpeningFlow();
                flow.status = flowEntity.status;
                flow.playerBuildingEntity = buildingEntity;

                BuildingOpeningFlowService.Load(flow);
            }

            return player;
        }

        /// <summary>
        /// Apart from the contracts list, every subsystem is kept by reference, so the save shows
        /// later changes made to the live objects.
        /// </summary>
        public void Update(Player other)
        {
            player = other;

            if (other != null)
            {
                Inventory = other.Inventory;
                IsMainPlayer = other.IsMain;
                profile = other.Profile;
                PlayerIntroEntity = other.Intro;
                Quests = other.Quests;
                Chests = other.Chests;
                Traders = other.Traders;
                Collections = other.Collections;
                Trades = other.Trades;
                ExternalContracts =
                    new List<PlayerContract>(other.Commerce.GetExternalContracts().Select(x => x));
                Tutorial = other.Tutorial;
                PlayerStaff = other.Staff;
                Challenges = other.Challenges;

                achievements = other.achievements;

                Offers = other.Offers;

                Discounts = other.Discounts;

                ABStats = other.ABStats;

                vault = other.vault;
                misc = other.misc;
            }

            // The flow is read from the service, not from the player, so what is saved is whatever
            // flow is running when Update is called.
            BuildingOpeningFlow mono = BuildingOpeningFlowService.Mono;
            if (mono != null && mono.playerBuildingEntity != null)
            {
                if (flowEntity == null)
                {
                    flowEntity = new BuildingOpeningFlowEntity();
                }

                flowEntity.id = mono.playerBuildingEntity.ID;
                flowEntity.status = mono.status;
            }
            else
            {
                // Clears any older record so CreatePlayer does not restore a flow that has since
                // ended.
                flowEntity = null;
            }
        }
    }


/// <summary>
/// Collects placement errors for one save; call SetSave before Validate, and Clear between runs,
/// because errors build up across calls.
/// </summary>
public class PlayerSaveValidator
    {
        /// <summary>
        /// Added to by the three Validate* methods and emptied only by Clear.
        /// </summary>
        public DynamicArray<PlayerSaveValidationError> errors;
        
        private PlayerSave playerSave;

        public enum SaveValidationErrorType
        {
            None = 0,
            BuildingIntersection,
            PlayerSetBuildingOnLockedTerritory,
            PlayerSetBuildingOnWrongZone,
        }

        /// <summary>
        /// The error field holds the object matching type: an IntersectionError, a
        /// PlayerSetBuildingOnLockedTerritory or a PlayerSetBuildingOnWrongZone.
        /// </summary>
        public struct PlayerSaveValidationError
        {
            public SaveValidationErrorType type;
            public object error;

            public override string ToString()
            {
                // The pooled builder is returned only after its text has been copied to a string.
                var stringBuilder = StringBuilderPool.Lazy.Get();

                stringBuilder.AppendLine(type.ToString());
                stringBuilder.AppendLine(error.ToString());

                var outputStr = stringBuilder.ToString();
                StringBuilderPool.Lazy.Return(stringBuilder);
                return outputStr;
            }
        }

        /// <summary>
        /// The list holds two buildings: the one that first took the cell, then the one found on it
        /// later.
        /// </summary>
        public class IntersectionError
        {
            public DynamicArray<PlayerBuilding> playerBuildings;
            public GridCell gridCell;

            public override string ToString()
            {
                var stringBuilder = StringBuilderPool.Lazy.Get();

                stringBuilder.AppendLine("Building intersection error for: ");
                foreach (PlayerBuilding building in playerBuildings)
                {
                    stringBuilder.AppendLine(building.ID + " " + building.GetBuilding().ToString());
                }

                stringBuilder.AppendLine("On cell ");

                stringBuilder.Append(gridCell);

                var outputStr = stringBuilder.ToString();
                StringBuilderPool.Lazy.Return(stringBuilder);
                return outputStr;
            }
        }

        public class PlayerSetBuildingOnLockedTerritory
        {
            public PlayerBuilding playerBuilding;
            public MapTerritory mapTerritory;

            public override string ToString()
            {
                var stringBuilder = StringBuilderPool.Lazy.Get();

                stringBuilder.AppendLine("Player placed building on locked territory: ");
                stringBuilder.AppendLine(playerBuilding.ID + " " + playerBuilding.GetBuilding().ToString());
                if (mapTerritory != null)
                {
                    stringBuilder.AppendLine(mapTerritory.ToString());
                }
                else
                {
                    stringBuilder.AppendLine("NO TERRITORY PREDEFINED");
                }

                var outputStr = stringBuilder.ToString();
                StringBuilderPool.Lazy.Return(stringBuilder);
                return outputStr;
            }
        }

        /// <summary>
        /// Uses the same text as the territory error when no zone is set, because the building had
        /// no zone to break.
        /// </summary>
        public class PlayerSetBuildingOnWrongZone
        {
            public PlayerBuilding playerBuilding;
            public MapBuildZone mapBuildZone;

            public override string ToString()
            {
                var stringBuilder = StringBuilderPool.Lazy.Get();

                stringBuilder.AppendLine("Player placed building on wrong build zone: ");
                stringBuilder.AppendLine(playerBuilding.ID + " " + playerBuilding.GetBuilding().ToString());
                if (mapBuildZone != null)
                {
                    stringBuilder.AppendLine(mapBuildZone.ToString());
                }
                else
                {
                    stringBuilder.AppendLine("NO TERRITORY PREDEFINED");
                }

                var outputStr = stringBuilder.ToString();
                StringBuilderPool.Lazy.Return(stringBuilder);
                return outputStr;
            }
        }

        public PlayerSaveValidator()
        {
            this.errors = new DynamicArray<PlayerSaveValidationError>();
        }

        /// <summary>
        /// None after Clear, and Passed or Failed after Validate.
        /// </summary>
        public TestStatus TestStatus { get; protected set; }
        
        public void SetSave(PlayerSave save)
        {
            this.playerSave = save;
        }

        ///<summary>Validates player save. Auto updates test status.</summary>
        public bool Validate()
        {
            // Only the country's default city is checked; errors from earlier calls stay in the
            // list and still count.
            PlayerCity playerCity = this.playerSave.player.country.GetDefaultCity();
            this.ValidateBuildingIntersections(playerCity);
            this.ValidateUnlockedTerritories(playerCity);
            this.ValidateBuildZones(playerCity);

            // Passed only when the list is empty, so one error from any check, or one left from a
            // previous run, gives Failed.
            TestStatus = (this.errors.size == 0)
                ? TestStatus.Passed
                : TestStatus.Failed;

            return (TestStatus == TestStatus.Passed);
        }

        public void Clear()
        {
            this.errors.Clear();
            TestStatus = TestStatus.None;
        }

        /// <summary>
        /// Maps each occupied cell to the first building that claimed it. For example, A takes
        /// (0,0) and (1,0), and B then tries (1,0) and (2,0): (1,0) is already A's, so one error
        /// lists [A, B] and B's other cells are never indexed.
        /// </summary>
        public void ValidateBuildingIntersections(PlayerCity playerCity)
        {
            List<PlayerBuilding> playerBuildings = playerCity.Entity.GetBuildings().ToList();

            Dictionary<GridCell, PlayerBuilding> cellIndexer = new Dictionary<GridCell, PlayerBuilding>();

            foreach (PlayerBuilding playerBuilding in playerBuildings)
            {
                EntityMovementResult entityMovementResult = EntityMovementResult.ObjectPool.Get();
                BuildingEntity buildingEntity = playerBuilding.GetBuilding();
                PlacableRotation rotation = playerBuilding.Rotation;
                Vector3 pivot = playerBuilding.PivotPoint;
                // The stored pivot is turned into a static point for the building's rotation
                // before its cells are worked out, so a rotated footprint covers the right cells.
                Vector3 actualPivot = buildingEntity.PivotToStaticPoint(pivot, rotation);

                entityMovementResult.SetBuilding(buildingEntity, rotation, actualPivot);

                bool intersectionError = false;
                for (int i = 0; i < entityMovementResult.OccupiedCells.Count; i++)
                {
                    // Together with the continue below, this ends the loop at the first
                    // overlapping cell, so each building adds at most one intersection error.
                    if (intersectionError)
                    {
                        break;
                    }

                    GridCell gridCell = entityMovementResult.OccupiedCells[i];

                    PlayerBuilding intersectionBuilding = cellIndexer.TryGet(gridCell);
                    if (intersectionBuilding != null)
                    {
                        intersectionError = true;
                        this.errors.Add(new PlayerSaveValidationError()
                        {
                            type = SaveValidationErrorType.BuildingIntersection,
                            error = new IntersectionError()
                            {
                                gridCell = gridCell,
                                playerBuildings =
                                    new DynamicArray<PlayerBuilding>() {intersectionBuilding, playerBuilding},
                            }
                        });

                        continue;
                    }
                    else
                    {
                        // A cell is only added when it is free, so the first building to take a
                        // cell stays its owner.
                        cellIndexer.Add(gridCell, playerBuilding);
                    }
                }

                // The pooled result goes back after each building, and is filled again for the
                // next one.
                EntityMovementResult.ObjectPool.Return(entityMovementResult);
            }
        }

        /// <summary>
        /// Only PlayerSetBuilding types are checked; system, trash, veil and filler buildings may
        /// stand on locked land.
        /// </summary>
        public void ValidateUnlockedTerritories(PlayerCity playerCity)
        {
            List<PlayerBuilding> playerBuildings = playerCity.Entity.GetBuildings().ToList();

            foreach (PlayerBuilding playerBuilding in playerBuildings)
            {
                BuildingType buildingType = GetBuildingType(playerBuilding.GetBuilding());

                EntityMovementResult entityMovementResult = EntityMovementResult.ObjectPool.Get();
                BuildingEntity buildingEntity = playerBuilding.GetBuilding();
                PlacableRotation rotation = playerBuilding.Rotation;
                Vector3 pivot = playerBuilding.PivotPoint;
                Vector3 actualPivot = buildingEntity.PivotToStaticPoint(pivot, rotation);

                entityMovementResult.SetBuilding(buildingEntity, rotation, actualPivot);

                bool territoryError = false;
                for (int i = 0; i < entityMovementResult.OccupiedCells.Count; i++)
                {
                    GridCell gridCell = entityMovementResult.OccupiedCells[i];

                    MapTerritory mapTerritory = playerCity.Map.GetTerritory(gridCell);
                    // The lock state is read from the city, so a territory may be unlocked in one
                    // city and locked in another.
                    bool isMapTerritoryUnlocked = playerCity.IsTerritoryUnlocked(mapTerritory);

                    switch (buildingType)
                    {
                        case BuildingType.None:
                        case BuildingType.System:
                        case BuildingType.Trash:
                        case BuildingType.TerritoryVeil:
                        case BuildingType.SpaceFiller:
                            break;
                        case BuildingType.PlayerSetBuilding:
                            if (!isMapTerritoryUnlocked)
                            {
                                territoryError = true;
                            }

                            break;
                        default:
                            // GetBuildingType returns only the five values handled above, so its
                            // results never reach this branch.
                            throw new ArgumentOutOfRangeException();
                    }

                    // The first locked cell records one error for the building and ends its loop,
                    // so there is at most one territory error per building.
                    if (territoryError)
                    {
                        this.errors.Add(new PlayerSaveValidationError()
                        {
                            type = SaveValidationErrorType.PlayerSetBuildingOnLockedTerritory,
                            error = new PlayerSetBuildingOnLockedTerritory()
                            {
                                playerBuilding = playerBuilding,
                                mapTerritory = mapTerritory
                            }
                        });

                        break;
                    }
                }

                EntityMovementResult.ObjectPool.Return(entityMovementResult);
            }
        }

        /// <summary>
        /// Checks that each player-set building's cells all lie within the area of the zone the map
        /// gives that building.
        /// </summary>
        public void ValidateBuildZones(PlayerCity playerCity)
        {
            List<PlayerBuilding> playerBuildings = playerCity.Entity.GetBuildings().ToList();

            foreach (PlayerBuilding playerBuilding in playerBuildings)
            {
                BuildingEntity buildingEntity = playerBuilding.GetBuilding();
                BuildingType buildingType = GetBuildingType(buildingEntity);

                // The zone is read for every building, including types that skip the check; a
                // building whose map has no zone for it may stand anywhere.
                MapBuildZone mapBuildZone = playerCity.Map.GetBuildingZone(buildingEntity);

                EntityMovementResult entityMovementResult = EntityMovementResult.ObjectPool.Get();
                PlacableRotation rotation = playerBuilding.Rotation;
                Vector3 pivot = playerBuilding.PivotPoint;
                Vector3 actualPivot = buildingEntity.PivotToStaticPoint(pivot, rotation);

                entityMovementResult.SetBuilding(buildingEntity, rotation, actualPivot);

                bool isWrongZone = false;
                for (int i = 0; i < entityMovementResult.OccupiedCells.Count; i++)
                {
                    GridCell gridCell = entityMovementResult.OccupiedCells[i];

                    // A null zone counts every cell as correct, so such a building can never be
                    // reported here.
                    bool isCorrectZone = mapBuildZone == null || mapBuildZone.Area.Contains(gridCell);

                    switch (buildingType)
                    {
                        case BuildingType.None:
                        case BuildingType.System:
                        case BuildingType.Trash:
                        case BuildingType.TerritoryVeil:
                        case BuildingType.SpaceFiller:
                            break;
                        case BuildingType.PlayerSetBuilding:
                            if (!isCorrectZone)
                            {
                                isWrongZone = true;
                            }

                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    if (isWrongZone)
                    {
                        this.errors.Add(new PlayerSaveValidationError()
                        {
                            type = SaveValidationErrorType.PlayerSetBuildingOnWrongZone,
                            error = new PlayerSetBuildingOnWrongZone()
                            {
                                playerBuilding = playerBuilding,
                                mapBuildZone = mapBuildZone
                            }
                        });

                        // As with territories, the first cell outside the zone gives one error for
                        // the building and stops checking the rest of its cells.
                        break;
                    }
                }

                EntityMovementResult.ObjectPool.Return(entityMovementResult);
            }
        }

        /// <summary>
        /// Returns an empty string when there are no errors; otherwise each error's text, which
        /// already ends in line breaks, is written on lines of its own.
        /// </summary>
        public string GetErrorOutput()
        {
            var stringBuilder = StringBuilderPool.Lazy.Get();

            if (this.errors != null)
            {
                foreach (PlayerSaveValidationError validationError in this.errors)
                {
                    stringBuilder.AppendLine(validationError.ToString());
                }
            }

            var outputStr = stringBuilder.ToString();
            StringBuilderPool.Lazy.Return(ref stringBuilder);
            return outputStr;
        }

        /// <summary>
        /// The tags are checked in a fixed order and the first match wins: a building tagged both
        /// SPACE_FILLER and BUILDING_ON_MAP is SpaceFiller, and a building with none of the four
        /// tags is PlayerSetBuilding.
        /// </summary>
        public static BuildingType GetBuildingType(BuildingEntity buildingEntity)
        {
            if (buildingEntity.HasTag(GameTags.SPACE_FILLER))
            {
                return BuildingType.SpaceFiller;
            }

            if (buildingEntity.HasTag(GameTags.TERRITORY_VEIL))
            {
                return BuildingType.TerritoryVeil;
            }

            if (buildingEntity.HasTag(GameTags.BUILDING_ON_MAP))
            {
                return BuildingType.System;
            }

            if (buildingEntity.HasTag(GameTags.TRASH_ON_MAP))
            {
                return BuildingType.Trash;
            }

            return BuildingType.PlayerSetBuilding;
        }
    }
}
