/*
 * Upgrades a stored player save from one version to the next. The base type pairs a From/To
 * version with a save and a player, and it can load the bundled default save of any version from
 * the config's defaultSaves list. The version-2 to version-3 step rebuilds the default city
 * against the version-3 default save. It sorts the current buildings by type, strips trash, veils
 * and fillers, and moves system buildings to the positions of their counterparts. It then copies
 * in the new save's trash, veils and fillers and re-places player-built buildings by radial
 * search. The steps share the fields MigrateBuildings fills, so they only work in the order it
 * calls them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using Brineria.IO;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{

    /// <summary>
    /// Subclasses are picked by their FromVersion/ToVersion pair. Save and Player are assigned
    /// before Migrate runs, and a negative return from Migrate means the step failed.
    /// </summary>
    public abstract class GameMigration
    {
        public Player Player { get; set; }
        public PlayerSave Save { get; set; }
        public abstract int FromVersion { get; }
        public abstract int ToVersion { get; }
        /// <summary>
        /// Returns null in three cases: the config has no entry for the version, the resource does
        /// not load, or it holds no bytes. Otherwise the bytes are turned into text and parsed as
        /// an XML save.
        /// </summary>
        public PlayerSave GetDefaultPlayerSave(int version)
        {
            string savePath = GetDefaultSavePath(version);
            if(savePath == null)
            {
                return null;
            }
            TextAsset defaultTextFile = Resources.Load<TextAsset>(savePath);
            // default(TextAsset) is null, so this catches a failed Resources.Load.
            if (defaultTextFile == default(TextAsset))
            {
                return null;
            }

            byte[] bytes = defaultTextFile.bytes;
            if (bytes == null || bytes.Length <= 0)
            {
                return null;
            }
            return GameSaveService.XmlToPlayerSave(GameSaveService.BytesToText(bytes));
        }
        /// <summary>
        /// Searches the config's defaultSaves in order, and the first entry whose version matches
        /// wins. A null result means that version has no bundled default save.
        /// </summary>
        public static string GetDefaultSavePath(int version)
        {
            List<VersionedTextAsset> list = Brineria.IO.ConfigFile<MiscConfig>.SafeLoad().defaultSaves;
            for (int i = 0; i < list.Count; i++)
            {
                VersionedTextAsset versionedTextAsset = list[i];
                if (versionedTextAsset.version == version)
                {
                    return versionedTextAsset.resourcePath;
                }
            }
            return null;
        }
        public abstract int Migrate();

    }

    public class GameV2Migration : GameMigration
    {
        /// <summary>
        /// Name of a scene GameObject whose position seeds the radial search for player-built
        /// buildings. When no such object is found, a fixed position is used instead.
        /// </summary>
        public static string migrationCenterPoint = "MIGRATION_CENTER_POINT";

        protected DynamicArray<Func<int>> Steps;
        private HashSet<GridCell> occupiedCells;

        /// <summary>
        /// Building definition IDs taken over from the version-3 default save. Matching buildings
        /// are added to the migrated city with fresh instance IDs.
        /// </summary>
        public static List<int> newBuildings = new List<int>()
                                               {
                                                  1249,
                                                  1247,
                                                  1259,
                                                  1258,
                                               };

        /// <summary>
        /// Building definition IDs removed from the migrated city after placement. For each ID,
        /// only the single building that GetBuilding returns is removed, if there is one.
        /// </summary>
        public static List<int> oldBuildingsNotNeeded = new List<int>()
                                                        {
                                                            1149
                                                        };

        public override int FromVersion => 2;

        public override int ToVersion => 3;
        public PlayerCity PlayerCity;
        public PlayerCityEntity CityEntity;
        /// <summary>
        /// Shared by PlacePlayerBuiltBuildings and OnTest. The placement loop sets buildingEntity
        /// before each search so that OnTest can look up that building's build zone.
        /// </summary>
        private BuildingPositionSearchParameters _buildingPositionSearchParameters;
        /// <summary>
        /// Default city of the version-3 default save. Its map supplies territories and build
        /// zones, while unlock state is still read from the player's own city.
        /// </summary>
        private PlayerCity NewPlayerCity;
        /// <summary>
        /// Filled by FillOldBuildings from the save's current buildings, with one list per building
        /// type.
        /// </summary>
        private DynamicArray<PlayerBuilding> oldSystemBuildings;
        private DynamicArray<PlayerBuilding> oldTrashBuildings;
        private DynamicArray<PlayerBuilding> oldPlayerSetBuildings;
        private DynamicArray<PlayerBuilding> oldTerritoryVeils;
        private DynamicArray<PlayerBuilding> oldSpaceFillers;

        public override int Migrate()

        {
            return MigrateBuildings();
        }

        private int MigrateTerritories()
        {
            return 0;
        }


        /// <summary>
        /// Loaded in MigrateBuildings from the default save for ToVersion. Its default city's
        /// buildings are the reference layout for every later step.
        /// </summary>
        private PlayerSave newDefaultSave;
        private GridOperations GridOperations;
        private List<PlayerBuilding> newDefaultSaveBuildings;

        /// <summary>
        /// Given that we are moving from V2 to V3 and we need to remove those extra buildings
        /// We decided to write this semi manually by comparing the two saves input.sav|oldDefault.sav
        /// and output.sav|NewDefault.sav
        /// </summary>
        public int MigrateBuildings()
        {
            if(Save == null)
            {
                Debug.LogError("NO SAVE");
            }

            // Player is rebuilt from the save here, replacing whatever the caller assigned. The
            // last steps (floor count, jobs, extra cities) work on this object.
            Player = Save.CreatePlayer();
            if (Save.player == null)
            {
                Debug.LogError("NO PLAYER IN SAVE");
            }
            if (Save.player.country == null)
            {
                Debug.LogError(" NO COUNTRY IN PLAYER");
            }
            if (Save.player.country.GetDefaultCity() == null)
            {
                Debug.LogError(" NO DEFAULT CITY IN COUNTRY");
            }
            // Building steps work on the default city read from the save's player. A missing city
            // ends the migration with -1, which the caller treats as failure.
            PlayerCity = Save.player.country.GetDefaultCity();
            if (PlayerCity == null)
            {
                return -1;
            }

            CityEntity = PlayerCity.Entity;
            this.GridOperations = Services.Get<GridOperations>();
            MapConfig mapConfig = Brineria.Game.MapConfigStorage.ByVesion(this.FromVersion);
            this.newDefaultSave = GetDefaultPlayerSave(this.ToVersion);
            if (newDefaultSave == null)
            {
                Debug.LogError("NO NEW DEFAULT SAVE");
            }
            if (newDefaultSave.player == null)
            {
                Debug.LogError("NO NEW DEFAULT SAVE PLAYER");
            }
            if (newDefaultSave.player.country == null)
            {
                Debug.LogError("NO NEW DEFAULT SAVE PLAYER COUNTRY");
            }
            if(newDefaultSave.player.country.GetDefaultCity() == null)
            {
                Debug.LogError("NO NEW DEFAULT SAVE PLAYER COUNTRY DEF CITY");
            }

            // The new save's building list is copied once here. Later steps iterate this list and
            // hand its PlayerBuilding objects over to the player's city as they are.
            this.NewPlayerCity = newDefaultSave.player.country.GetDefaultCity();
            this.newDefaultSaveBuildings = this.NewPlayerCity.Entity.GetBuildings().ToList();
            // FillOldBuildings must run first because the removal, move and placement steps read
            // the lists it fills. New-save trash, veils and fillers are added before player
            // buildings are placed, so their cells already count as occupied during the search.
            FillOldBuildings();
            var old = newDefaultSaveBuildings;
            RemoveTrashBuildings();
            MoveSystemBuildingsAccordingToNewSave(old);

            ProcessNewSaveBuildings();
            PlacePlayerBuiltBuildings();

            // Buildings listed in newBuildings are added after placement, so their cells were not
            // part of the occupied set that the radial search checked.
            AddManuallyResolvedBuildingsFromNewSave();
            RemoveManuallyResolvedBuildingsFromSave();
            InitializePlayerMaps();

            /// In some rare cases the jobs can get corrupted. 
            /// e.g. fishing boad must be able to give the reward
            /// e.g montage respawning
            RemoveDecorJobs();
            // Runs after the job wipe, so cities copied in from the new default save keep their
            // jobs.
            AddMissingCities();
            FixFloorCount();
            return 0;
        }

        /// <summary>
        /// Any building in the player's default city stored with zero floors is set to one floor;
        /// other counts are left as they are.
        /// </summary>
        private void FixFloorCount()
        {
            PlayerCity defaultCity = this.Player.country.GetDefaultCity();
            foreach (var keyValuePair in defaultCity.Entity.buildings)
            {
                if (keyValuePair.Value.Floors == 0)
                {
                    keyValuePair.Value.Floors = 1;
                }
            }
        }

        /// <summary>
        /// Registers every city of the new default save, except that save's default city, into the
        /// migrated player's country. The city objects are passed over directly.
        /// </summary>
        private void AddMissingCities()
        {
            List<KeyValuePair<int, PlayerCity>> cities = this.newDefaultSave.player.country.Cities
                .Where(x => newDefaultSave.player.country.GetDefaultCity() != x.Value).ToList();
            foreach (KeyValuePair<int, PlayerCity> item in cities)
            {
                Player.country.RegisterCity(item.Value);
            }
        }

        /// <summary>
        /// Clears the whole playerJobs collection of every city the migrated player has at this
        /// point, not only decor jobs.
        /// </summary>
        private void RemoveDecorJobs()
        {
            // decor job remove 
            foreach (KeyValuePair<int, PlayerCity> keyValuePair in this.Player.country.Cities)
            {
                keyValuePair.Value.playerJobs.Clear();
            }
        }

        /// <summary>
        /// Uses the map config of ToVersion, falling back to the default config with an error log.
        /// It looks up the map entity by the city's scene name before initialising the city's maps.
        /// </summary>
        private void InitializePlayerMaps()
        {
            MapConfig mapConfig = Brineria.Game.MapConfigStorage.ByVesion(this.ToVersion);
            if (mapConfig == null)
            {
                mapConfig = MapConfigStorage.Default();
                Debug.LogError("Unable to get MapConfig by version " + ToVersion +
                               ". Using default which is " + mapConfig.vesion);
            }
            MapEntity mapEntity = mapConfig.GetMapEntity(CityEntity.SceneName);
            this.PlayerCity.InitializeMaps(CityEntity.SceneName, mapEntity);
        }

        private void RemoveManuallyResolvedBuildingsFromSave()
        {
            for (int i = 0; i < oldBuildingsNotNeeded.Count; i++)
            {
                int buildingID = oldBuildingsNotNeeded[i];
                PlayerBuilding building = PlayerCity.Entity.GetBuilding(x => x.GetBuilding().ID == buildingID);
                if (building != null)
                {
                    PlayerCity.Entity.RemoveBuilding(building);
                }
            }
        }

        private void AddManuallyResolvedBuildingsFromNewSave()
        {
            for (int i = 0; i < newDefaultSaveBuildings.Count; i++)
            {
                PlayerBuilding building = newDefaultSaveBuildings[i];
                if (newBuildings.Contains(building.GetBuilding().ID))
                {
                    // The instance gets a fresh ID from PlayerBuilding.UID instead of keeping the
                    // ID it carried in the default save.
                    building.ID = PlayerBuilding.UID.Next();
                    this.PlayerCity.AddBuilding(building);
                }
            }
        }

        /// <summary>
        /// Takes every player-set building out of the city and marks the cells of everything left
        /// as occupied. Each removed building then gets a new spot by radial search from the center
        /// point, checked by OnTest. A building with no spot goes to the player's storage as one
        /// construction item instead.
        /// </summary>
        private void PlacePlayerBuiltBuildings()
        {
            foreach (PlayerBuilding playerBuilding in oldPlayerSetBuildings)
            {
                CityEntity.RemoveBuilding(playerBuilding);
            }
            _buildingPositionSearchParameters = new BuildingPositionSearchParameters();

            GameObject migrationCenterPoint = GameObject.Find(GameV2Migration.migrationCenterPoint);
            if (migrationCenterPoint == null)
            {
                _buildingPositionSearchParameters.startPos = new Vector3(93.5f,8.2f,154.6f);
            }
            else
            {
                _buildingPositionSearchParameters.startPos = migrationCenterPoint.transform.position;
            }
            
            // One pooled result entry is reused for every footprint in both loops, and each
            // footprint is read right after its SetBuilding call.
            PoolEntry<EntityMovementResult> r = EntityMovementResult.ObjectPool.GetEntry();
            occupiedCells = new HashSet<GridCell>();
            foreach (PlayerBuilding playerBuilding in CityEntity.GetBuildings())
            {
                EntityMovementResult p = r.Value;
                p.SetBuilding(playerBuilding);
                for (int i = 0; i < p.OccupiedCells.Count; i++)
                {
                    occupiedCells.Add(p.OccupiedCells[i]);
                }
            }
            _buildingPositionSearchParameters.test = OnTest;

            foreach (PlayerBuilding playerBuilding in oldPlayerSetBuildings)
            {
#pragma warning disable
                Brineria.Game.BuildingEntity building = playerBuilding.GetBuilding();
                _buildingPositionSearchParameters.buildingEntity = building;
                _buildingPositionSearchParameters.preserveRoation = playerBuilding.Rotation;
                BuildingSpot spot = GridOperations.RadialSpotFinder(_buildingPositionSearchParameters);
                if (spot == null)
                {
                    Debug.LogError("UNABLET TO FIND SPOT for BUILDING " + building);
                    // The building's StorageID picks the storage. One construction entity of this
                    // building ID is deposited, and the building is not added back to the city.
                    PlayerStorage storage = Player.Inventory.RequireStorage(building.StorageID);
                    storage.Deposit(GameEntity.Construction(building.ID), 1);
                    continue;
                }
                // The finder returns a static position, which is converted to the pivot point the
                // building stores. This is the reverse of the PivotToStaticPoint call in
                // ProcessNewSaveBuildings.
                Vector3 pivot = building.StaticToPivotPoint(spot.position, spot.rotation);
                playerBuilding.PivotPoint = pivot;
                playerBuilding.Rotation = spot.rotation;
                EntityMovementResult p = r.Value;
                p.SetBuilding(playerBuilding);
                for (int i = 0; i < p.OccupiedCells.Count; i++)
                {
                    GridCell cell = p.OccupiedCells[i];
                    // Cells taken here join the set, so later buildings in this loop cannot
                    // overlap them. A cell that is already present is only logged.
                    var result = occupiedCells.Add(cell);
                    if (result == false)
                    {
                        Debug.Log("failed to add a cell " + cell);
                    }
                }
                PlayerCity.AddBuilding(playerBuilding);
#pragma warning restore
            }
        }

        /// <summary>
        /// Brings over new-save buildings that are not player-built. Trash and territory veils come
        /// over only when the territory under their center cell is missing or still locked for the
        /// player. Space fillers always come over, and any other type never does. Example: a veil
        /// whose center cell falls in a territory the player has unlocked is dropped, leaving that
        /// land open.
        /// </summary>
        private void ProcessNewSaveBuildings()
        {
            foreach (PlayerBuilding playerBuilding in newDefaultSaveBuildings)
            {
                Brineria.Game.BuildingEntity building = playerBuilding.GetBuilding();
                BuildingType buildingType = PlayerSaveValidator.GetBuildingType(building);
                EntityMovementResult entityMovementResult = EntityMovementResult.ObjectPool.Get();
                var rotation = playerBuilding.Rotation;
                var pivotPoint = playerBuilding.PivotPoint;
                // The saved pivot is converted back to a static point so that the footprint, and
                // with it the center cell, can be computed.
                Vector3 pos = building.PivotToStaticPoint(pivotPoint, rotation);
                entityMovementResult.SetBuilding(building, rotation, pos);
                switch (buildingType)
                {
                    case BuildingType.Trash:
                    case BuildingType.TerritoryVeil:
                        GridCell centerCell = GridCell.FromPosition(entityMovementResult.CenterPoint);
                        MapTerritory territory = NewPlayerCity.Map.GetTerritory(centerCell.X, centerCell.Y);
                        bool unlocked = PlayerCity.IsTerritoryUnlocked(territory);
                        if (territory == null || !unlocked)
                        {
                            CityEntity.AddBuilding(playerBuilding);
                        }


                        break;
                    case BuildingType.SpaceFiller:
                        CityEntity.AddBuilding(playerBuilding);
                        break;
                }

                EntityMovementResult.ObjectPool.Return(entityMovementResult);
            }
        }

        /// <summary>
        /// Gives each old system building the position and rotation of its same-or-related building
        /// from the new default save. A building with no match keeps its old place.
        /// </summary>
        private void MoveSystemBuildingsAccordingToNewSave(List<PlayerBuilding> playerBuildings)
        {
            for (int i = 0; i < oldSystemBuildings.size; i++)
            {
                PlayerBuilding systemBuilding = oldSystemBuildings.array[i];
                PlayerBuilding newSaveMatch = FindSameOrAncestor(systemBuilding, playerBuildings);
                // When this swap happens, the replacement takes the position found for the old
                // building, because newSaveMatch was looked up first. The array slot is
                // overwritten, so the list then holds the replacement.
                if (systemBuilding.GetBuilding().ID == 1170 && Player.Level >= 2)
                {
                    // it is the supper and it must have an uncompleted base
                    PlayerCity.Entity.RemoveBuilding(systemBuilding);
                    int uid = Player.ConstructionUID.Next();
                    systemBuilding = oldSystemBuildings.array[i] =  new PlayerBuilding(uid,1122);
                    PlayerCity.Build(systemBuilding);
                    PlayerCity.OpenBaseConstruction(systemBuilding);
                    IslandGenerator.FixBuilding(systemBuilding);
                }

                if (newSaveMatch != null)
                {
                    systemBuilding.PivotPoint = newSaveMatch.PivotPoint;
                    systemBuilding.Rotation = newSaveMatch.Rotation;
                }
            }
        }

        /// <summary>
        /// Removes every old trash, territory veil and space filler building from the city by
        /// instance. The new save's versions of these come back in ProcessNewSaveBuildings.
        /// </summary>
        private void RemoveTrashBuildings()
        {
            for (int i = 0; i < oldTrashBuildings.size; i++)
            {
                PlayerBuilding pb = oldTrashBuildings.array[i];
                CityEntity.RemoveBuilding(pb);
            }

            for (int i = 0; i < oldTerritoryVeils.size; i++)
            {
                PlayerBuilding pb = oldTerritoryVeils.array[i];
                CityEntity.RemoveBuilding(pb);
            }

            for (int i = 0; i < oldSpaceFillers.size; i++)
            {
                PlayerBuilding pb = oldSpaceFillers.array[i];
                CityEntity.RemoveBuilding(pb);
            }
            
        }
        /// <summary>
        /// Sorts the player's current buildings into five lists: system, trash,
        /// player-set, territory veil and space filler. An unknown type throws and
        /// aborts the whole migration.
        /// </summary>
        private void FillOldBuildings()
        {
            oldSystemBuildings = new DynamicArray<PlayerBuilding>();
            oldTrashBuildings = new DynamicArray<PlayerBuilding>();
            oldPlayerSetBuildings = new DynamicArray<PlayerBuilding>();
            oldTerritoryVeils = new DynamicArray<PlayerBuilding>();
            oldSpaceFillers = new DynamicArray<PlayerBuilding>();
            List<PlayerBuilding> list = this.Save.player.City.Entity.GetBuildings().ToList();
            foreach (PlayerBuilding playerBuilding in list)
            {
                Brineria.Game.BuildingEntity building = playerBuilding.GetBuilding();
                BuildingType buildingType = PlayerSaveValidator.GetBuildingType(building);
                switch (buildingType)
                {
                    // Buildings of type None are only logged. They stay in the city, and no later
                    // step removes or moves them.
                    case BuildingType.None:
                        Debug.LogError("No building type for building " + building);
                        break;
                    case BuildingType.System:
                        oldSystemBuildings.Add(playerBuilding);
                        break;
                    case BuildingType.Trash:
                        oldTrashBuildings.Add(playerBuilding);
                        break;
                    case BuildingType.PlayerSetBuilding:
                        oldPlayerSetBuildings.Add(playerBuilding);
                        break;
                    case BuildingType.TerritoryVeil:
                        oldTerritoryVeils.Add(playerBuilding);
                        break;
                    case BuildingType.SpaceFiller:
                        oldSpaceFillers.Add(playerBuilding);
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Search predicate for RadialSpotFinder. It rejects a footprint as soon as any cell is
        /// already occupied, lies in a territory the player has not unlocked, or sits in a build
        /// zone other than the building's own. An empty footprint passes. Territories and zones
        /// come from the new default map.
        /// </summary>
        private bool OnTest(IBuildingMovementResult result)
        {
            for (int i = 0; i < result.OccupiedCells.Count; i++)
            {
                GridCell cell = result.OccupiedCells[i];
                if (occupiedCells.Contains(cell))
                {
                    return false;
                }

                MapTerritory territory = NewPlayerCity.Map.GetTerritory(cell);
                bool unlocked = this.PlayerCity.IsTerritoryUnlocked(territory);
                if (unlocked == false)
                {
                    return false;
                }

                MapBuildZone cellZone = NewPlayerCity.Map.GetBuildingZone(cell.X, cell.Y);
                MapBuildZone buildingZone = NewPlayerCity.Map.GetBuildingZone(this._buildingPositionSearchParameters.buildingEntity);
                if (cellZone != buildingZone)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Finds the new-save building to align with. Walking candidates in order, the first one
        /// that has the same definition, or whose jobs can reward a construction of the searched
        /// building, wins. Failing that, it returns the first candidate whose definition is a
        /// construction rewarded by the searched building's own jobs, and otherwise null. Example:
        /// searching A in [B, A], where a B job rewards A, returns B because B is checked first.
        /// </summary>
        public PlayerBuilding FindSameOrAncestor(PlayerBuilding playerBuilding, List<PlayerBuilding> input)
        {

            BuildingEntity loking = playerBuilding.GetBuilding();
            for (int i = 0; i < input.Count; i++)
            {
                PlayerBuilding candidate = input[i];
                BuildingEntity playerInput = candidate.GetBuilding();
                if (playerInput == loking)
                {
                    return candidate;
                }

                for (int j = 0; j < playerInput.jobs.size; j++)
                {
                    int jobID = playerInput.jobs.array[j];
                    JobEntity job = GameData.Jobs.GetByID(jobID);
                    // Jobs missing from GameData or with no reward list are skipped, and rewards
                    // that are not constructions are ignored.
                    if (job == null)
                    {
                        continue;
                    }
                    if (job.reward == null)
                    {
                        continue;
                    }
                    for (int k = 0; k < job.reward.Count; k++)
                    {
                        ProbableRewardItem reward = job.reward[k];
                        GameEntityCount rewardGiven = reward.Reward;
                        Brineria.Game.BuildingEntity c;
                        if (!rewardGiven.entity.AsConstruction(out c))
                        {
                            continue;
                        }
                        if (c == loking)
                        {
                            return candidate;
                        }
                    }
                }
            }
            // The second pass looks the other way: it takes the constructions rewarded by the
            // searched building's jobs and matches each against the whole candidate list in order.
            for (int j = 0; j < loking.jobs.Count; j++)
            {
                int jobID = loking.jobs[j];
                JobEntity job = GameData.Jobs.GetByID(jobID);
                if (job == null)
                {
                    continue;
                }
                if (job.reward == null)
                {
                    continue;
                }
                for (int k = 0; k < job.reward.Count; k++)
                {
                    ProbableRewardItem reward = job.reward[k];
                    GameEntityCount rewardGiven = reward.Reward;
                    Brineria.Game.BuildingEntity c;
                    if (rewardGiven.entity.AsConstruction(out c))
                    {
                        for (int l = 0; l < input.Count; l++)
                        {
                            PlayerBuilding candidate = input[l];
                            if (candidate.GetBuilding() == c)
                            {
                                return candidate;
                            }
                        }
                    }

                }
            }
            return null;
        }

        public Vector3 FindPositionInCity(PlayerCityEntity playerCityEntity, PlayerBuilding playerBuilding)
        {
            return Vector3.zero;


        }

    }
}
