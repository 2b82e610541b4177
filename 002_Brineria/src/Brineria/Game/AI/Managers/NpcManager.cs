/*
 * Keeps one flat list of runtime NPC objects (professionals, workers, citizens, special citizens,
 * transports and pets) that mirror model data held by the player's staff. Awake creates the list
 * and registers the instance with the service locator, and the static Mono accessor reads it back
 * from there. Initialize attaches a player's staff and builds professionals.
 * UpdateRuntimeFromModel walks each staff collection and adds a runtime object for any model that
 * is not yet mirrored, resolving a creature entity for it first. Lookups scan the list in order,
 * filter by runtime type with "as" or "is", and return the first match or null.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.Game.AI.Runtime;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.AI.Managers
{
    /// <summary>
    /// Scene component reached through the static Mono property once Awake has bound it. Within
    /// this class, entries leave runtimeNpcs only when ClearRuntimeNpcs empties the whole list.
    /// </summary>
    [RequireEditor(typeof(NpcManager))]
    public class NpcManager : MonoBehaviour
    {
        public const string PROFESSIONAL_ALREADY_REGISTERED = "PROFESSIONAL_ALREADY_REGISTERED";
        public const string PROFESSIONAL_NOT_REGISTERED = "PROFESSIONAL_NOT_REGISTERED";

        /// <summary>
        /// Cached instance, filled lazily by Mono from the service locator.
        /// </summary>
        protected static NpcManager mono;

        /// <summary>
        /// Source of every model collection the Update methods mirror. While it is null, each
        /// Update method returns without doing anything.
        /// </summary>
        public PlayerStaff playerStaff;

        /// <summary>
        /// Mixed list holding every kind of runtime NPC. Typed lookups skip entries of other kinds
        /// because the "as" cast yields null for them.
        /// </summary>
        [ViewField]
        public List<RuntimeNpc> runtimeNpcs;

        /// <summary>
        /// Resolves the creature entity for professional, worker, special citizen and pet models;
        /// created in Awake.
        /// </summary>
        protected NpcEntityTools npcEntityTools;

        #region Mono
        public static NpcManager Mono
        {
            get
            {
                // A Unity object that has been destroyed compares equal to null, so a destroyed
                // cached instance is looked up again rather than returned.
                if (mono == null) { mono = Services.Get<NpcManager>(); } return mono;
            }
        }

        protected void Awake()
        {
            // The list and tools are created before the instance is bound, so any caller that
            // reaches it through Mono finds them ready.
            runtimeNpcs = new List<RuntimeNpc>();
            npcEntityTools = new NpcEntityTools();

            Services.Bind<NpcManager>().ToConstant(this);
        }

        protected void Start()
        {
        }
        #endregion

        public bool Initialize(Player player)
        {
            // Returns false for a null player, or when this player's staff is already attached, so
            // repeated calls do not rebuild anything.
            if (player == null || playerStaff == player.Staff)
                return false;

            playerStaff = player.Staff;

            // Only professionals are built here; the other kinds are added when
            // UpdateRuntimeFromModel runs.
            UpdateProfessionals();
            return true;
        }

        /// <summary>
        /// Returns the first professional in list order for which the predicate is true, or null if
        /// none matches.
        /// </summary>
        public RuntimeProfessional GetProfessional(Predicate<RuntimeProfessional> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeProfessional professional = runtimeNpc as RuntimeProfessional;
                if (professional == null)
                    continue;
                if(predicate(professional))
                    return professional;
            }
            return null;
        }

        public RuntimeProfessional GetProfessional(int id)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeProfessional professional = runtimeNpc as RuntimeProfessional;
                // Professionals with no model are skipped before ProfId is read. For example, an
                // id of 7 returns the first professional whose model.ProfId is 7.
                if (professional == null || professional.model == null)
                    continue;
                if (professional.model.ProfId == id)
                    return professional;
            }
            return null;
        }

        public RuntimeProfessional GetProfessional(PlayerProf model)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeProfessional professional = runtimeNpc as RuntimeProfessional;
                if (professional == null)
                    continue;
                // Matches by model reference, so an equal but separate PlayerProf instance will
                // not match.
                if (professional.model == model)
                    return professional;
            }
            return null;
        }

        public RuntimeProfessional GetProfessionalForBuilding(PlayerBuilding playerBuilding)
        {
            // Asks the staff which professional serves the building, then maps that model to its
            // runtime object. This needs playerStaff to be set.
            PlayerProf playerProf = playerStaff.FindProfessionalForBuilding(playerBuilding);
            if (playerProf == null)
                return null;
            return GetProfessional(playerProf);
        }

        public RuntimePet GetRuntimePet(PlayerPet playerPet)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimePet runtimePet = runtimeNpc as RuntimePet;
                if (runtimePet == null)
                    continue;
                if (runtimePet.model == playerPet)
                    return runtimePet;
            }
            return null;
        }
        
        public RuntimePet GetRuntimePet(int buildingID)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimePet runtimePet = runtimeNpc as RuntimePet;
                if (runtimePet == null)
                    continue;
                // Matches on the pet model's buildingID rather than on the pet model itself.
                if (runtimePet.model.buildingID == buildingID)
                    return runtimePet;
            }
            return null;
        }

        public RuntimePet GetRuntimePet(IPlacingBuilding placing)
        {
            // Resolves the building entity ID of the placed building and delegates to the ID
            // lookup.
            int buildingID = placing.PlayerBuildingEntity.ID;
            return GetRuntimePet(buildingID);
        }

        /// <summary>
        /// Unlike GetProfessionalForBuilding, this method does not ask the staff. It compares each
        /// professional's own model.buildingID with the building's ID and returns the first hit.
        /// </summary>
        public RuntimeNpc GetBoundProfessional(PlayerBuilding playerBuilding)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeProfessional professional = runtimeNpc as RuntimeProfessional;
                if (professional == null)
                    continue;
                if (professional.model.buildingID == playerBuilding.ID)
                    return professional;
            }
            return null;
        }
        
        public RuntimeWorker GetWorker(Predicate<RuntimeWorker> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeWorker worker = runtimeNpc as RuntimeWorker;
                if (worker == null)
                    continue;
                if(predicate(worker))
                    return worker;
            }
            return null;
        }

        public RuntimeWorker GetWorker(int id)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeWorker worker = runtimeNpc as RuntimeWorker;
                if (worker == null)
                    continue;
                // Matches the worker model's ID, returning the first such worker in list order.
                if (worker.model.ID == id)
                    return worker;
            }
            return null;
        }

        public RuntimeWorker GetWorker(PlayerWorker model)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeWorker worker = runtimeNpc as RuntimeWorker;
                if (worker == null)
                    continue;
                if (worker.model == model)
                    return worker;
            }
            return null;
        }
        
        public RuntimeCitizen GetCitizen(Predicate<RuntimeCitizen> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeCitizen citizen = runtimeNpc as RuntimeCitizen;
                if (citizen == null)
                    continue;
                if(predicate(citizen))
                    return citizen;
            }
            return null;
        }
        
        public RuntimeSpecialCitizen GetSpecialCitizen(Predicate<RuntimeSpecialCitizen> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeSpecialCitizen citizen = runtimeNpc as RuntimeSpecialCitizen;
                if (citizen == null)
                    continue;
                if(predicate(citizen))
                    return citizen;
            }
            return null;
        }

        public RuntimeSpecialCitizen GetSpecialCitizen(int id)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeSpecialCitizen citizen = runtimeNpc as RuntimeSpecialCitizen;
                if (citizen == null)
                    continue;
                // Matches the special citizen model's ID, so the first entry with that ID wins
                // when several share it.
                if (citizen.model.ID == id)
                    return citizen;
            }
            return null;
        }
        
        public RuntimeTransport GetRuntimeTransport(Predicate<RuntimeTransport> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimeTransport transport = runtimeNpc as RuntimeTransport;
                if (transport == null)
                    continue;
                if (predicate(transport))
                    return transport;
            }
            return null;
        }
        
        public RuntimePet GetRuntimePet(Predicate<RuntimePet> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                RuntimePet pet = runtimeNpc as RuntimePet;
                if (pet == null)
                    continue;
                if (predicate(pet))
                    return pet;
            }
            return null;
        }

        public RuntimeNpc GetRuntimeNpc(Predicate<RuntimeNpc> predicate)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                // This general lookup is one of the two scans that explicitly skip null entries
                // before calling the predicate.
                if (runtimeNpc == null)
                    continue;
                if (predicate(runtimeNpc))
                    return runtimeNpc;
            }
            return null;
        }

        public IEnumerable<RuntimeNpc> GetAllRuntimeNpcs()
        {
            // Returns the live list itself, so callers see later additions, and modifying the list
            // while enumerating it through this reference throws.
            return runtimeNpcs;
        }

        /// <summary>
        /// Lazy iterator that indexes the list and rereads Count on every step. Entries added while
        /// a caller is still enumerating are therefore included.
        /// </summary>
        public IEnumerable<RuntimeNpc> GetProfessionals()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimeProfessional)
                    yield return runtimeNpc;
            }
        }
        
        /// <summary>
        /// Appends to the caller's buffer without clearing it first, which avoids allocating an
        /// iterator.
        /// </summary>
        public void FillProfessionals(IList<RuntimeNpc> buffer)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if(runtimeNpc is RuntimeProfessional professional)
                    buffer.Add(professional);
            }
        }

        public IEnumerable<RuntimeNpc> GetRuntimeCitizens()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimeCitizen)
                    yield return runtimeNpc;
            }
        }
        
        public IEnumerable<RuntimeNpc> GetSpecialCitizens()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimeSpecialCitizen)
                    yield return runtimeNpc;
            }
        }

        public IEnumerable<RuntimeNpc> GetRuntimeWorkers()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimeWorker)
                    yield return runtimeNpc;
            }
        }

        public IEnumerable<RuntimeNpc> GetRuntimeTransports()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimeTransport)
                    yield return runtimeNpc;
            }
        }

        public IEnumerable<RuntimeNpc> GetRuntimePets()
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc is RuntimePet)
                    yield return runtimeNpc;
            }
        }

        /// <summary>
        /// Skips null entries. Count is reread on each pass, so NPCs that the action adds are
        /// visited too.
        /// </summary>
        public void Foreach(Action<RuntimeNpc> action)
        {
            for (int i = 0; i < runtimeNpcs.Count; i++)
            {
                RuntimeNpc runtimeNpc = runtimeNpcs[i];
                if (runtimeNpc == null)
                    continue;
                action(runtimeNpc);
            }
        }

        public void UpdateRuntimeFromModel()
        {
            // Each step adds only models that are missing a runtime object. Models skipped for
            // lack of a creature entity are retried on the next call.
            UpdateProfessionals();
            UpdateWorkers();
            UpdateCitizens();
            UpdateSpecialCitizens();
            UpdateTransport();
            UpdatePets();
        }

        public void ClearRuntimeNpcs()
        {
            // Only the runtime list is emptied; the staff models are untouched, so the next
            // UpdateRuntimeFromModel rebuilds every entry.
            runtimeNpcs.Clear();
        }

        public void CreateRuntimeCitizen()
        {
            // Created without a model or a creature entity; UpdateCitizens tracks citizens by
            // count alone.
            RuntimeCitizen citizen = new RuntimeCitizen();
            runtimeNpcs.Add(citizen);
        }

        public void CreateConstructionWorker()
        {
            // The model is built here instead of coming from the staff, and every call adds a
            // further entry with the same values.
            var specialCitizen = new SpecialCitizen();
            specialCitizen.SpecialCitizenID = 4;
            specialCitizen.Name = "Construction worker";
            specialCitizen.ID = 4;

            var specialRuntime = new RuntimeSpecialCitizen
            {
                model = specialCitizen
            };
            // UpdateSpecialCitizens compares model references, so it never treats this entry as
            // the runtime object for a staff model.
            runtimeNpcs.Add(specialRuntime);
        }

        protected void UpdateSpecialCitizens()
        {
            if (playerStaff == null)
                return;
            
            List<SpecialCitizen> specialCitizens = playerStaff.SpecialCitizens;
            for (int i = 0; i < specialCitizens.Count; i++)
            {
                SpecialCitizen model = specialCitizens[i];
                
                // Matching by model reference means a special citizen that is already mirrored is
                // left as it is.
                RuntimeSpecialCitizen specialRuntime = GetSpecialCitizen(x=>x.model == model);
                if(specialRuntime == null)
                {
                    CreatureEntity creature = npcEntityTools.Get(model);
                    if (creature == null)
                    {
                        // A model without a creature entity is logged and skipped, and is tried
                        // again on the next update.
                        UnityEngine.Debug.LogErrorFormat("NpcEntity is null for {0} :{1}", model.Name, model.ID);
                        continue;
                    }

                    // The model's name is replaced with the creature entity's name.
                    model.Name = creature.name;

                    specialRuntime = new RuntimeSpecialCitizen
                    {
                        creatureEntity = creature,
                        model = model,
                        Mood = Mood.Neutral,
                        Gender = creature.creatureClassifier.gender
                    };
                    
                    runtimeNpcs.Add(specialRuntime);
                }
            }
        }

        protected void UpdateTransport()
        {
            if (playerStaff == null)
                return;
            
            // Transports take their creature entity from the game data by CreatureID instead of
            // going through npcEntityTools.
            List<BuildingTransport> LazyTransports = playerStaff.LazyTransports;
            for (int i = 0; i < LazyTransports.Count; i++)
            {
                BuildingTransport model = LazyTransports[i];
                
                RuntimeTransport transport = GetRuntimeTransport(x=>x.model == model);
                if(transport == null)
                {
                    CreatureEntity creature = GameData.CreatureEntities.GetByID(model.CreatureID);
                    if (creature == null)
                    {
                        UnityEngine.Debug.LogErrorFormat("NpcEntity is null for {0} :{1}", model.Name, model.ID);
                        continue;
                    }
                    // As with special citizens, the model's name is replaced with the creature
                    // name.
                    model.Name = creature.name;
                    transport = new RuntimeTransport
                    {
                        model = model,
                        creatureEntity = creature,
                    };
                    
                    runtimeNpcs.Add(transport);
                }
            }
        }
        
        protected void UpdatePets()
        {
            if (playerStaff == null)
                return;
            List<PlayerPet> Pets = playerStaff.Pets;
            for (int i = 0; i < Pets.Count; i++)
            {
                PlayerPet pet = Pets[i];
                
                // A pet is looked up by model reference; only pets with no runtime object get one.
                RuntimePet transport = GetRuntimePet(x=>x.model == pet);
                if(transport == null)
                {
                    // The pet's creature entity is resolved from its PetEntity rather than from
                    // the pet model itself.
                    CreatureEntity creature = npcEntityTools.Get(pet.PetEntity);
                    if (creature == null)
                    {
                        UnityEngine.Debug.LogErrorFormat("NpcEntity is null for {0} :{1}", pet.Name, pet.ID);
                        continue;
                    }
                    pet.Name = creature.name;
                    transport = new RuntimePet
                    {
                        model = pet,
                        creatureEntity = creature,
                    };
                    
                    runtimeNpcs.Add(transport);
                }
            }
        }

        public void PushRuntimeNpc(RuntimeNpc runtimeNpc)
        {
            // Adds the entry without checking for duplicates or null; a null entry is skipped only
            // by GetRuntimeNpc and Foreach.
            runtimeNpcs.Add(runtimeNpc);
        }

        protected void UpdateCitizens()
        {
            if (playerStaff == null)
                return;
            
            // Target count comes from the city's produced people value, not from a staff list.
            int actualPeople = playerStaff.Player.City.Produce.people;
            var actualCount = runtimeNpcs.GetCount(x => x is RuntimeCitizen);
            // With 12 people and 9 runtime citizens, 3 are added. If people drops to 5 while there
            // are 9, the difference is -4, the loop does not run and no citizen is removed.
            var citizensToAdd = actualPeople - actualCount;

            for (int i = 0; i < citizensToAdd; i++)
            {
                CreateRuntimeCitizen();
            }
        }

        protected void UpdateProfessionals()
        {
            if (playerStaff == null)
                return;
            
            // Each staff professional without a runtime object gets one, paired with its creature
            // entity's gender and a neutral mood.
            List<PlayerProf> profs = playerStaff.LazyProfs;
            for (int i = 0; i < profs.Count; i++)
            {
                PlayerProf model = profs[i];
                RuntimeProfessional professional = GetProfessional(model);
                if (professional == null)
                {
                    CreatureEntity creature = npcEntityTools.Get(model);
                    // Unlike the other kinds, a professional with no creature entity is skipped
                    // without logging anything.
                    if(creature == null)
                        continue;
                    professional = new RuntimeProfessional
                    {
                        creatureEntity = creature,
                        model = model,
                        Gender = creature.creatureClassifier.gender,
                        Mood = Mood.Neutral
                    };
                    runtimeNpcs.Add(professional);
                }
            }
        }

        protected void UpdateWorkers()
        {
            if (playerStaff == null)
                return;
            
            List<PlayerWorker> workers = playerStaff.LazyWorkers;
            for (int i = 0; i < workers.Count; i++)
            {
                PlayerWorker model = workers[i];
                // Workers are matched by model reference through the predicate lookup.
                RuntimeWorker worker = GetWorker(x => x.model == model);
                if (worker == null)
                {
                    CreatureEntity creature = npcEntityTools.Get(model);
                    if (creature == null)
                    {
                        // The error names the worker entity's ID, or "(null)" when the model has
                        // no entity.
                        UnityEngine.Debug.LogError("Unable to find config settings for WORKER " + (model.Entity != null ? model.Entity.ID.ToString() : "(null)"));
                        continue;
                    }

                    // New workers start with a neutral mood and take their gender from the
                    // creature classifier.
                    worker = new RuntimeWorker
                    {
                        creatureEntity = creature,
                        model = model,
                        Gender = creature.creatureClassifier.gender,
                        Mood = Mood.Neutral
                    };
                    
                    runtimeNpcs.Add(worker);
                }
            }
        }
    }
}
