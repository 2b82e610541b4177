/*
 * Holds a player's staff: workers, professionals, pets, transports and special citizens, each in
 * its own list. Workers are bought with coins and then moved between Free and Busy through
 * UpdateWorkerStatus, which raises property changes for the free and busy counts. Professionals
 * are created from item entities and matched to buildings by WorkingProfessionalID and
 * AssignedPlayerBuilding. Pets and transports are created from their entities and appended.
 * Workers and Profs may return null where LazyWorkers and LazyProfs create the list, so read-only
 * queries guard against null. GetPlayerCreature maps a game entity back to the matching record.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class PlayerStaff : Player.ReactiveComponent
    {
        public static readonly string WorkersCountProperty = "WorkersCount";

        /// <summary>
        /// Result of BuyWorker; any other value is a failure.
        /// </summary>
        public enum ErrorCode
        {
            None = 0,
        }

        public static readonly string BusyWorkersCountProperty = "BusyWorkersCount";

        public static readonly string FreeWorkersCountProperty = "FreeWorkersCount";

        protected static readonly int MaxWorkersCount = 5;

        protected List<PlayerWorker> workers;

        protected List<PlayerProf> profs;

        protected List<BuildingTransport> transports;

        protected List<PlayerPet> pets;

        /// <summary>
        /// Created eagerly, unlike the other lists; GetPlayerCreature searches it by ID.
        /// </summary>
        public List<SpecialCitizen> SpecialCitizens = new List<SpecialCitizen>();
		
        public PlayerStaff(Player player) : base(player)
        {
            this.player = player;
        }

        #region WORKERS

        /// <summary>
        /// May be null until a worker is bought or InitializeFreeWorkers runs; LazyWorkers creates
        /// the list instead.
        /// </summary>
        public List<PlayerWorker> Workers
        {
            get { return workers; }
        }

        public List<PlayerWorker> LazyWorkers
        {
            get { return workers ?? (workers = new List<PlayerWorker>()); }
        }

        public int WorkersCount
        {
            get { return workers.TryCount(); }
        }

        public int BusyWorkersCount
        {
            get { return workers.TryCount(x => x.Status == OccupationStatus.Busy); }
        }

        public int FreeWorkersCount
        {
            get { return workers.TryCount(x => x.Status == OccupationStatus.Free); }
        }

        /// <summary>
        /// Ranks with WorkerByStatusOrTime, so a free worker is preferred and only non-free workers
        /// fall back to lowest ID. It leaves the status unchanged, unlike AcquireFreeWorker.
        /// </summary>
        public PlayerWorker GetNextAvailableWorker()
        {
            if (workers == null)
            {
                return null;
            }
            return workers.GetMin(WorkerByStatusOrTime);
        }

        /// <summary>
        ///     Find player worker
        /// </summary>
        public PlayerWorker FindWorker(int uniqueID)
        {
            if (workers == null)
            {
                return null;
            }

            for (int index = 0, count = workers.Count; index < count; index++)
            {
                var worker = workers[index];
                if (worker.ID == uniqueID)
                {
                    return worker;
                }
            }

            return null;
        }

        /// <summary>
        ///     Find and lock free worker
        /// </summary>
        public PlayerWorker AcquireFreeWorker()
        {
            // Takes the first free worker in list order; switching it to Busy raises both count
            // notifications.
            var worker = workers == null ? null : workers.Find(x => x.Status == OccupationStatus.Free);
            if (worker == null)
            {
                return null;
            }
            UpdateWorkerStatus(worker, OccupationStatus.Busy);
            return worker;
        }

        /// <summary>
        ///     Find and unlock worker
        /// </summary>
        public void ReturnWorker(int uniqueID)
        {
            // Unknown IDs are ignored, and a worker that is already Free triggers no notification.
            var worker = FindWorker(uniqueID);
            if (worker != null)
            {
                UpdateWorkerStatus(worker, OccupationStatus.Free);
            }
        }

        public bool HasEmployedWorker(int workerID)
        {
            var worker = FindWorker(workerID);
            // Relies on enum order: any status numerically above None counts as employed, so Free
            // and Busy both do.
            return worker != null && worker.Status > OccupationStatus.None;
        }

        public bool HasFreeWorker()
        {
            return workers != null && workers.Exists(x => x.Status == OccupationStatus.Free);
        }

        /// <summary>
        /// A worker is locked when its ID is more than one past the highest owned ID: with IDs 1..3
        /// owned, 4 is open and 5 is locked. If workers is null or empty, the highest owned ID
        /// is taken as 0.
        /// </summary>
        public bool IsWorkerLocked(int workerID)
        {
            int biggestID = workers == null || workers.Count == 0 ? 0 : workers.GetMax(WorkerByID).ID;
            return workerID > (biggestID + 1);
        }

        public bool IsWorkerBusy(int workerID)
        {
            var worker = FindWorker(workerID);
            return worker != null && worker.Status == OccupationStatus.Busy;
        }

        /// <summary>
        /// Return codes: 1 already employed, -1 no WorkerEntity with that ID, -3 locked, -4 coins
        /// withdrawal refused, 0 bought. All checks run before Withdraw, so coins are taken only
        /// for a worker that is then added. Example: with workers 1 to 3 owned, buying 5 returns -3
        /// without charging.
        /// </summary>
        public int BuyWorker(int workerID)
        {
            if (HasEmployedWorker(workerID))
            {
                return 1;
            }
            var workerEntity = GameData.Workers.GetByID(workerID);
            if (workerEntity == null)
            {
                return -1;
            }

            if (IsWorkerLocked(workerID))
            {
                return -3;
            }

            int coinsPrice = workerEntity.CoinsPrice;
            if (!player.Withdraw(new GameEntityCount(GameEntity.Coins, coinsPrice)))
            {
                return -4;
            }
            // The status is moved to Free through UpdateWorkerStatus rather than by setting
            // Status, so the count notifications fire unless the new worker already reads Free.
            var playerWorker = new PlayerWorker(this, workerEntity);
            LazyWorkers.Add(playerWorker);
            UpdateWorkerStatus(playerWorker, OccupationStatus.Free);
            return 0;
        }

        /// <summary>
        /// Tops the list up to amount workers, numbering new ones from the current count. With 2
        /// present and amount 5 it adds WorkerIDs 3, 4 and 5, all Free. Statuses are set directly,
        /// so no count notifications are raised, and an amount at or below the current count adds
        /// nothing.
        /// </summary>
        public void InitializeFreeWorkers(int amount)
        {
            if (workers != null)
            {
                workers.EnsureCapacity(amount);
            }
            else
            {
                workers = new List<PlayerWorker>(amount);
            }
            for (int i = workers.Count; i < amount; i++)
            {
                Workers.Add(new PlayerWorker(this) { WorkerID = i + 1, Status = OccupationStatus.Free });
            }
        }

        /// <summary>
        /// Returns early when the status is unchanged. Notifies when the old or new status is Free
        /// or Busy, since only those affect the two counts: None to Free notifies, while a change
        /// where neither side is Free or Busy does not.
        /// </summary>
        protected void UpdateWorkerStatus(PlayerWorker worker, OccupationStatus status)
        {
            if (worker.Status == status)
            {
                return;
            }

            bool property = status == OccupationStatus.Free || status == OccupationStatus.Busy;
            // Evaluated before the assignment below, so this reads the old status.
            property |= worker.Status == OccupationStatus.Free || worker.Status == OccupationStatus.Busy;
            worker.Status = status;

            if (property)
            {
                OnPropertyChanged(FreeWorkersCountProperty);
                OnPropertyChanged(BusyWorkersCountProperty);
            }
        }

        /// <summary>
        /// Trace: x free and y not gives -1; y free gives 1, also when both are free; when neither
        /// is free, IDs decide.
        /// </summary>
        private static int WorkerByStatusOrTime(PlayerWorker x, PlayerWorker y)
        {
            if (x.Status == OccupationStatus.Free && y.Status != OccupationStatus.Free)
            {
                return -1;
            }

            if (y.Status == OccupationStatus.Free)
            {
                return 1;
            }
            return WorkerByID(x, y);
        }

        private static int WorkerByID(PlayerWorker x, PlayerWorker y)
        {
            return x.ID.CompareTo(y.ID);
        }

        #endregion

        #region Profs

        /// <summary>
        /// May be null until a prof is created; LazyProfs creates the list instead.
        /// </summary>
        public List<PlayerProf> Profs
        {
            get { return profs; }
        }

        public List<PlayerProf> LazyProfs
        {
            get { return profs ?? (profs = new List<PlayerProf>()); }
        }
		
        public List<BuildingTransport> LazyTransports
        {
            get { return transports ?? (transports = new List<BuildingTransport>()); }
        }

        /// <summary>
        /// Unlike Workers and Profs, this always creates the list, so pet queries need no null
        /// check.
        /// </summary>
        public List<PlayerPet> Pets
        {
            get { return pets ?? (pets = new List<PlayerPet>()); }
        }

        /// <summary>
        /// Profs whose Entity resolves to null are skipped before the predicate runs, so predicates
        /// may read prof.Entity directly.
        /// </summary>
        public PlayerProf GetProf(Predicate<PlayerProf> predicate)
        {
            if (profs == null)
            {
                return null;
            }
            for (int index = 0, count = profs.Count; index < count; index++)
            {
                var prof = profs[index];
                if (prof.Entity == null)
                {
                    continue;
                }
                if (predicate.Invoke(prof))
                {
                    return prof;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the resolved Entity.ID and returns the first match in list order.
        /// </summary>
        public PlayerProf GetProf(int id)
        {
            if (profs == null)
            {
                return null;
            }
            for (int index = 0, count = profs.Count; index < count; index++)
            {
                var prof = profs[index];
                if (prof.Entity == null)
                {
                    continue;
                }
                if (prof.Entity.ID == id)
                {
                    return prof;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares with == and, unlike the other overloads, does not skip profs with a null
        /// Entity, so a null argument matches the first such prof.
        /// </summary>
        public PlayerProf GetProf(ItemEntity entity)
        {
            if (profs == null)
            {
                return null;
            }
            for (int index = 0, count = profs.Count; index < count; index++)
            {
                var prof = profs[index];
                if (prof.Entity == entity)
                {
                    return prof;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no item has this ID. Otherwise the new prof starts at proficiency
        /// level 1 and is not assigned to any building.
        /// </summary>
        public PlayerProf CreateProf(int id)
        {
            var entity = GameData.Items.GetByID(id);
            if (entity == null)
            {
                return null;
            }

            var prof = new PlayerProf(this, entity);
            LazyProfs.Add(prof);
            return prof;
        }

        /// <returns>null if not found</returns>
        public PlayerProf FindProfessionalForBuilding(BuildingEntity buildingEntity)
        {
            // A WorkingProfessionalID of 0 or below means the building has no professional, and
            // this is logged as an error.
            if (buildingEntity.WorkingProfessionalID <= 0)
            {
                UnityEngine.Debug.LogError("buildingEntity.WorkingProfessionalID is null. Building ID: " + buildingEntity.ID);
                return null;
            }
            // Only unassigned professionals qualify, so one already working in a building is not
            // handed out again.
            return GetProf(x => x.Entity.ID == buildingEntity.WorkingProfessionalID && x.AssignedPlayerBuilding == null);
        }

        public PlayerProf FindProfessionalForBuilding(PlayerBuilding playerBuilding)
        {
            var buildingEntity = playerBuilding.GetBuilding();
            if (buildingEntity.WorkingProfessionalID <= 0)
            {
                UnityEngine.Debug.LogError("buildingEntity.WorkingProfessionalID is null. Building ID: " + buildingEntity.ID);
                return null;
            }
            // A prof already assigned to this building is preferred; otherwise any unassigned prof
            // of the required profession is returned.
            PlayerProf playerProf = GetProf(x => x.AssignedPlayerBuilding == playerBuilding);
            if (playerProf == null)
            {
                playerProf = FindProfessionalForBuilding(buildingEntity);
            }
            return playerProf;
        }

        public PlayerProf CreateProfessionalForBuilding(BuildingEntity buildingEntity)
        {
            if (buildingEntity == null)
            {
                return null;
            }

            if (!AITools.HasWorkingProfessional(buildingEntity))
            {
                UnityEngine.Debug.LogError(string.Format("In building {0} WorkingProfessionalID is null.", buildingEntity.ID));
                return null;
            }
            int professionalId = buildingEntity.WorkingProfessionalID;
            // Finds only unassigned profs. The log below does not stop creation, so a second prof
            // of the same kind can be added.
            PlayerProf existsPlayerProf = FindProfessionalForBuilding(buildingEntity);
            if (existsPlayerProf != null)
            {
                UnityEngine.Debug.LogError(string.Format("player prof for building {0} already exist. Prof: {1}", buildingEntity.ID, professionalId));
            }
            var res = CreateProf(professionalId);
            if (res == null)
            {
                UnityEngine.Debug.LogError(string.Format("Can't create prof {0} for building {1}", professionalId, buildingEntity.ID));
                return null;
            }
            return res;
        }
        /// <summary>
        /// The result of the BuildingEntity overload is unassigned; this overload then assigns it
        /// to building.
        /// </summary>
        public PlayerProf CreateProfessionalForBuilding(PlayerBuilding building)
        {
            if (building == null)
            {
                return null;
            }
            PlayerProf playerProf = FindProfessionalForBuilding(building);
            if (playerProf != null)
            {
                UnityEngine.Debug.LogError(string.Format("player prof for building {0} already exist.", building.ID));
            }
            var buildingEntity = building.GetBuilding();
            var res = CreateProfessionalForBuilding(buildingEntity);
            if (res == null)
            {
                return null;
            }
            // Stores building.ID in AssignedPlayerBuildingId.
            res.AssignedPlayerBuilding = building;
            return res;
        }
        #endregion


        #region Pet
        /// <summary>
        /// Appends without consulting CanAddPet.
        /// </summary>
        public PlayerPet CreatePet(PetEntity petEntity)
        {
            var playerPet = new PlayerPet(petEntity, this);
            Pets.Add(playerPet);
            return playerPet;
        }
        /// <summary>
        /// Re-links a record built without a staff, such as one made with the parameterless
        /// PlayerPet constructor, and then appends it.
        /// </summary>
        public void SavePet(PlayerPet playerPet)
        {
            playerPet.PlayerStaff = this;
            Pets.Add(playerPet);
        }

        /// <summary>
        /// Compares the resolved PetEntity with ==, so pets known only by petEntityID are loaded
        /// from GameData during the scan.
        /// </summary>
        public PlayerPet GetPet(PetEntity petEntity)
        {
            for (int index = 0, count = Pets.Count; index < count; index++)
            {
                if (Pets[index].PetEntity == petEntity)
                    return Pets[index];
            }
            return null;
        }

        /// <summary>
        /// Counts the player's pets of this kind, placed ones (with a building) and/or unplaced ones.
        /// </summary>
        public int GetPetCount(PetEntity petEntity, bool placed, bool unplaced)
        {
            // Example: two pets of this kind, one with buildingID 3 and one with 0, give 1 for
            // (true, false), 1 for (false, true) and 2 for (true, true).
            int result = 0;
            for (int index = 0, count = Pets.Count; index < count; index++)
            {
                var pet = Pets[index];
                if (pet.PetEntity != petEntity)
                    continue;
                bool isPlaced = pet.buildingID > 0;
                if ((isPlaced && placed) || (!isPlaced && unplaced))
                    result++;
            }
            return result;
        }

        /// <summary>
        /// A pet of each kind can be had once.
        /// </summary>
        public bool CanAddPet(PetEntity petEntity)
        {
            // True only when the player has no pet of this kind, whether placed or not.
            return GetPetCount(petEntity, true, true) == 0;
        }
        #endregion

        /// <summary>
        /// Like CreateTransport, this sets PlayerStaff, so PlayerBuilding on the resulting
        /// transport can resolve through it.
        /// </summary>
        public void SaveTransport(CreatureEntity creatureEntity)
        {
            // playerBuildingID is left at 0, and the transport is not returned.
            var transport = new BuildingTransport();
            transport.PlayerStaff = this;
            transport.CreatureID = creatureEntity.ID;
            transport.Name = creatureEntity.name;
            LazyTransports.Add(transport);
        }

        /// <summary>
        /// Returns a PlayerProf, SpecialCitizen, PlayerWorker or PlayerPet as object, so callers
        /// must cast. Items resolve only when they are of Profession type; creatures resolve by
        /// their classifier's subtype and identifierID. Unresolvable entities log an error and give
        /// null, while a non-profession item gives null without logging.
        /// </summary>
        public object GetPlayerCreature(GameEntity entity)
        {
            switch (entity.type)
            {
                case GameEntityType.Item:
                    ItemEntity itemEntity = entity.AsItem();
                    if (itemEntity == null)
                    {
                        UnityEngine.Debug.LogError("Unknown creature " + entity);
                        return null;
                    }

                    if (itemEntity.Type != ItemType.Profession)
                    {
                        return null;
                    }

                    return GetProf(itemEntity.ID);
                case GameEntityType.Creature:
                    CreatureEntity creatureEntity = entity.AsCreature();
                    if (creatureEntity == null)
                    {
                        UnityEngine.Debug.LogError("Unknown creature " + entity);
                        return null;
                    }

                    CreatureClassifier creatureClassifier = creatureEntity.creatureClassifier;
                    switch (creatureClassifier.creatureSubtype)
                    {
                        case CreatureSubtype.Professional:
                            return GetProf(creatureClassifier.identifierID);
                        case CreatureSubtype.SpecialCitizen:
                            return SpecialCitizens.Find(it => it.ID == creatureClassifier.identifierID);
                        case CreatureSubtype.Worker:
                            // Worker IDs are WorkerEntity IDs; the null checks cover lists that
                            // are not created eagerly.
                            return workers == null ? null : workers.Find(it => it.ID == creatureClassifier.identifierID);
                        case CreatureSubtype.Pet:
                            return pets == null ? null : pets.Find(it => it.ID == creatureClassifier.identifierID);
                        default:
                            UnityEngine.Debug.LogError("Player staff unsupport creature entity " + entity);
                            return null;
                    }
                default:
                    UnityEngine.Debug.LogError("Player staff unsupport entity " + entity);
                    return null;
            }
        }

        /// <summary>
        /// Sets the same fields as SaveTransport but returns the transport; playerBuildingID is
        /// left at 0.
        /// </summary>
        public BuildingTransport CreateTransport(CreatureEntity creatureEntity)
        {
            var transport = new BuildingTransport();
            transport.PlayerStaff = this;
            transport.Name = creatureEntity.name;
            transport.CreatureID = creatureEntity.ID;
            LazyTransports.Add(transport);
            return transport;
        }
    }

    public class SpecialCitizen : IHaveID, IHaveName
    {
        public int ID { get; set; }

        public int SpecialCitizenID { get; set; }

        public string Name { get; set; }

		/// <summary>
		/// Only city 1 allows spawning, with no introduction check, unlike PlayerProf.
		/// </summary>
		public bool SpawnInCity(int id)
		{
			return id == 1;
		}
    }
}
