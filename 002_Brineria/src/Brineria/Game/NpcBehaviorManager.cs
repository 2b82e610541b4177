/*
 * Runs NPC behavior each frame and decides which behavior each kind of NPC starts with. The
 * component binds itself as a service on Awake, and Start launches a Ticker coroutine. Once per
 * frame, Ticker ticks every group behavior that has actors, drops empty groups, and ticks the
 * behavior controller of each registered agent whose GameObject is active and has a view.
 * GenerateAutonomousDescription picks settings by NPC kind and defers to FlowManager for
 * professionals not yet introduced. PairPets puts two pets into a timed group animation, and
 * Unpair returns a pet to wandering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Promises;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Brineria.Game
{
    [RequireEditor(typeof(NPCBehaviorManager))]
    public class NPCBehaviorManager : MonoBehaviour
    {
        protected static NPCBehaviorManager mono;

        public static NPCBehaviorManager Mono
        {
            // Fetched from Services on first use, which works only after Awake has bound the
            // instance.
            get { if (mono == null) { mono = Services.Get<NPCBehaviorManager>(); } return mono; }
        }

        /// <summary>
        /// NPCs ticked by Ticker; RegisterBehavior keeps each entry unique.
        /// </summary>
        public List<RuntimeNpc> Agents;
       
        /// <summary>
        /// Cancelable handle to the running Ticker coroutine, created in Start.
        /// </summary>
        public ICancelablePromise ticker;
        
        
        public BRARIMEX.Collections.DynamicArray<GroupBehavior> groupBehaviors;

        /// <summary>
        /// Both collections are created here, before Start launches the ticker that reads them.
        /// </summary>
        void Awake()
        {
            Services.Bind<NPCBehaviorManager>().ToConstant(this);
            
            groupBehaviors = new BRARIMEX.Collections.DynamicArray<GroupBehavior>();
            Agents = new List<RuntimeNpc>();
        }
        
        void Start()
        {
            ticker = Ticker().AsCancelable();
        }

        /// <summary>
        /// Picks one of the two colliding NPCs at random: a when Random.value is above 0.5, b
        /// otherwise. It then forces that NPC's autonomous behavior to idle and to stop wandering.
        /// Fewer than two objects, a null pick or a behavior that isn't autonomous leave everything
        /// as it is.
        /// </summary>
        private void CharacterCollision(object[] objects)
        {
            if (objects.Length < 2)
            {
                return;
            }

            RuntimeNpc a = objects[0] as RuntimeNpc;
            RuntimeNpc b = objects[1] as RuntimeNpc;
            var npc = Random.value > .5f ? a : b;
            if (npc != null)
            {
                var behavior = npc.BehaviorController.CurrentBehavior as AutonomousBehaviorDescription;
                if (behavior != null)
                {
                    behavior.forcedIdle = true;
                    behavior.interruptWandering = true;
                }
            }
        }

        private IEnumerator Ticker()
        {
            while (true)
            {
                /// Tick group behaviors
                /// Group behaviors should detect when all group behavior actors are destroyed 
                /// and enqueue the group behavior to be removed from group behaviors
                var removables = BRARIMEX.Collections.DynamicArray<GroupBehavior>.Lazy.Get();
                // Empty groups are collected into a pooled array and removed after the loop, so
                // removals don't shift the indices being walked; the pooled array is returned once
                // they are removed.
                for (int i = 0; i < groupBehaviors.Count; ++i)
                {
                    var groupBehavior = groupBehaviors[i];

                    if (groupBehavior.actors.Count > 0)
                    {
                        groupBehavior.Tick(Time.deltaTime);
                    }
                    else
                    {
                        removables.Add(groupBehavior);
                    }
                }

                for (int i = 0; i < removables.size; ++i)
                {
                    var removable = removables.array[i];
                    groupBehaviors.Remove(removable);
                }
                BRARIMEX.Collections.DynamicArray<GroupBehavior>.Lazy.Return(ref removables);

                // Agents whose GameObject is gone, inactive in the hierarchy or without a view are
                // skipped this frame but stay registered.
                for (int i = 0; i < Agents.Count; ++i)
                {
                    var agent = Agents[i];

                    if (agent.GameObject == null)
                    {
                        continue;
                    }

                    if (!agent.GameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (agent.HasView)
                    {
                        agent.BehaviorController.Tick();
                    }
                }

                // Yielding null resumes the loop on the next frame.
                yield return null;
            }
        }

        public void RegisterBehavior(RuntimeNpc runtimeNpc)
        {
            if (!Agents.Contains(runtimeNpc))
            {
                Agents.Add(runtimeNpc);
            }
        }

        public void UnregisterBehavior(RuntimeNpc runtimeNpc)
        {
            Agents.Remove(runtimeNpc);
        }
        

        /// <summary>
        /// Scans each task of each quest and stops at the first IQuestTaskEntity whose objective is
        /// a JobObjective whose job is either null or has ID JOB_ID_SAVE_HEIHEI. It returns whether
        /// the active player has done that quest, or false when no such task exists.
        /// </summary>
        public static bool FinishedHeiheiQuest()
        {
            foreach (var quest in GameData.Quests)
            {
                foreach (var task in quest.Tasks)
                {
                    var questEntity = task as IQuestTaskEntity;
                    if (questEntity == null)
                    {
                        continue;
                    }
                    var jobObjective = questEntity.Objective as JobObjective;
                    if (jobObjective == null)
                    {
                        continue;
                    }
                    var job = jobObjective.Entity.AsJob();
                    if (job != null && job.ID != GameConstants.JOB_ID_SAVE_HEIHEI)
                    {
                        continue;
                    }
                    return GameService.ActivePlayer.Quests.HasDone(quest);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the starting behavior for an NPC, checking its kind in a fixed order: Tui, Maui,
        /// boat, animal, pet, then HeiHei while FinishedHeiheiQuest is false, with wandering
        /// settings for anything else. The early returns skip the factory call at the end: a flow
        /// behavior, the Maui chest behavior, a bare description for a boat that isn't a transport,
        /// and null for a paired pet. The other paths get their behavior from
        /// AutonomyBehaviorFactory.
        /// </summary>
        public AutonomousBehaviorDescription GenerateAutonomousDescription(RuntimeNpc runtimeNpc)
        {
            var autonomous = new AutonomousBehaviorDescription(runtimeNpc);

            if (runtimeNpc.IsTui())
            {
                var runtimeProfessional = runtimeNpc as RuntimeProfessional;
                if (runtimeProfessional.model.Introduced)
                {
                    autonomous.behaviorSettings = AutonomyFactory.Behavior.Wanderer();
                    autonomous.travelSettings = AutonomyFactory.Traveling.WanderingProfessional();
                }
                else
                {
                    // Until the NPC is introduced, its behavior comes from the flow with ID 242
                    // through FlowManager; this is null if that flow's action maps to no behavior.
                    var flowEntity = GameData.Flows.GetByID(242);
                    return FlowManager.Mono.GetByFlowEntity(flowEntity, runtimeNpc);
                }
            }
            else if (runtimeNpc.IsMaui())
            {
                var runtimeProfessional = runtimeNpc as RuntimeProfessional;
                if (runtimeProfessional.model.Introduced)
                {
                    if (NpcCityManager.NpcShortcuts.AnimateMauiChest &&
                        GameService.ActivePlayer.Chests.OpeningChestsCount > 0)
                    {
                        var chest = GameService.ActivePlayer.Chests.chests.FirstOrDefault(x => x.IsOpening);
                        if (chest != null)
                        {
                            // State is 2 when the chest is ready to open, otherwise 1 while it is
                            // opening, otherwise 0. Because the chest was found through IsOpening,
                            // a chest that isn't ready gives 1.
                            int state = chest.IsReadyToOpen ? 2 : chest.IsOpening ? 1 : 0;
                            ExtraDecorData decorData = new ExtraDecorData()
                            {
                                decorId = chest.ChestEntity.altarDecorId,
                                state = state
                            };
                            return new MauiChestOpeningBehaviorDescription(runtimeNpc, decorData);
                        }
                    }
                    else
                    {
                        autonomous.behaviorSettings = AutonomyFactory.Behavior.Wanderer();
                        autonomous.travelSettings = AutonomyFactory.Traveling.WanderingProfessional();
                    }
                }
                else
                {
                    var flowEntity = GameData.Flows.GetByID(240);
                    return FlowManager.Mono.GetByFlowEntity(flowEntity, runtimeNpc);
                }
            }
            else if (runtimeNpc.IsBoat())
            {
                var transportNpc = runtimeNpc as RuntimeTransport;
                if (transportNpc == null)
                {
                    // A boat that isn't a RuntimeTransport gets a description with no settings and
                    // no factory behavior.
                    return autonomous;
                }
                autonomous.travelSettings = AutonomyFactory.Traveling.Boat();
                var placingBuilding = transportNpc.model.PlayerBuilding;

                // The boat idles when it has no building or its building has no contract;
                // otherwise only the boat travel settings are set here.
                if (placingBuilding == null || placingBuilding.Contract == null)
                {
                    autonomous.behaviorSettings = AutonomyFactory.Behavior.IdlingBoat();
                }
            }
            else if (runtimeNpc.IsAnimal())
            {
                autonomous.behaviorSettings = AutonomyFactory.Behavior.Wanderer();
                autonomous.travelSettings = AutonomyFactory.Traveling.Animal();
            }
            else if (runtimeNpc.IsPet())
            {
                var petNpc = runtimeNpc as RuntimePet;
                if (petNpc != null)
                {
                    if (petNpc.pairedTo != null)
                    {
                        // A pet that is already paired gets null, so callers must handle a null
                        // description.
                        return null;
                    }

                    var pet = new PetBehaviorDescription(runtimeNpc);
                    pet.behaviorSettings = AutonomyFactory.Behavior.Pet();
                    var location = SpawnPointManager.Mono.FindSpawn(petNpc.model.buildingID, petNpc.model.spawnPointID);
                    // Only when a spawn point is found does the pet snap to idle and claim that
                    // point; without one it keeps the pet settings but has no assigned point.
                    if (location != null)
                    {
                        runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams() {actionType = "idle", forceInstant = true, fireAndForget = true});
                        pet.assignedSpawnPoint = location;
                        pet.assignedSpawnPoint.AssignCreature(runtimeNpc);
                    }

                    autonomous = pet;
                }
            }
            else if (runtimeNpc.IsHeiHei() && FinishedHeiheiQuest() == false)
            {
                var heiheiProfessional = runtimeNpc as RuntimeProfessional;
                if (heiheiProfessional != null)
                {
                    var hei = new PetBehaviorDescription(runtimeNpc);
                    var location = SpawnPointManager.Mono.FindSpawn(heiheiProfessional.model.buildingID,
                        heiheiProfessional.model.spawnPointID);
                    // The pet-style description replaces the plain one only when a spawn point is
                    // found; otherwise the plain description, with no settings, goes to the
                    // factory.
                    if (location != null)
                    {
                        location.AssignCreature(runtimeNpc);
                        hei.assignedSpawnPoint = location;
                        autonomous = hei;
                    }
                }
            }
            else
            {
                autonomous.behaviorSettings = AutonomyFactory.Behavior.Wanderer();
                autonomous.travelSettings = AutonomyFactory.Traveling.WanderingProfessional();
            }


            // The factory reads the settings filled in by the branches above, so this call comes
            // after all of them.
            autonomous.behavior = AutonomyBehaviorFactory.GetBehavior(autonomous, runtimeNpc);
            autonomous.SetBehavior(autonomous.behavior);

            return autonomous;
        }

        /// <summary>
        /// First detaches each pet from any group it belongs to. Then, only when there are exactly
        /// two pets, it turns both to face one shared direction, applies a paired behavior to each
        /// and starts a TimerGroupBehavior for them. With any other count, the pets are only
        /// detached.
        /// </summary>
        public void PairPets(BRARIMEX.Collections.DynamicArray<RuntimeNpc> pets)
        {
            for (int i = 0; i < pets.size; ++i)
            {
                var pet = pets.array[i];
                if (pet.BehaviorController == null)
                {
                    continue;
                }

                var currentBehavior = pet.BehaviorController.CurrentBehavior;
                if (currentBehavior != null && currentBehavior.groupBehavior != null)
                {
                    currentBehavior.groupBehavior.RemoveActor(pet);
                }
            }

            if (pets.Count != 2)
            {
                return;
            }

            var left = pets[0];
            var right = pets[1];

            var cameraPosition = GameService.ActivePlayer.City.Camera.position;
            var center = left.GameObject.transform.position;
            var root = left.GameObject.transform.root.position;
            var leftPosition = left.GameObject.transform.position;
            var rightPosition = right.GameObject.transform.position;

            // Both forwards are horizontal, perpendicular to the line between the pets and as long
            // as their horizontal distance, pointing opposite ways. With the left pet at (0,0,0),
            // the right pet at (2,0,0) and the camera at (0,10,-10), forwardA is (0,0,2) and
            // forwardB is (0,0,-2). Their tips lie about 15.6 and 12.8 from the camera, so
            // forwardB, the side toward the camera, is chosen.
            var offset = center + Vector3.up;

            var forwardA = Vector3.Cross(center - offset, rightPosition - offset);
            var forwardB = Vector3.Cross(rightPosition - offset, center - offset);

            var aDistance = (center + (forwardA) - cameraPosition).magnitude;
            var bDistance = (center + (forwardB) - cameraPosition).magnitude;

            Vector3 chosenForward = aDistance < bDistance ? forwardA : forwardB;
          
            SetForward(chosenForward, left.GameObject.transform).AsPromise();
            SetForward(chosenForward, right.GameObject.transform).AsPromise();

            var midpoint = (center + rightPosition) / 2;

            var nextPoint = midpoint + chosenForward;

            // leftSide and rightSide are 2D cross products on the x-z plane; their signs tell
            // which side of the line from midpoint along chosenForward each pet lies on. In the
            // example above, midpoint (1,0,0) and nextPoint (1,0,-2) give 2 for the left pet and
            // -2 for the right, so the left pet becomes rightNpc.
            var leftSide = (center.x - midpoint.x) * (nextPoint.z - midpoint.z) -
                           (center.z - midpoint.z) * (nextPoint.x - midpoint.x);
            var rightSide = (rightPosition.x - midpoint.x) * (nextPoint.z - midpoint.z) -
                            (rightPosition.z - midpoint.z) * (nextPoint.x - midpoint.x);

            RuntimeNpc rightNpc = null;

            rightNpc = leftSide > rightSide ? left : right;

            // Each pet's paired behavior is made current before the group is created and before
            // ProcessEvent sends the group event.
            for (int i = 0; i < pets.size; ++i)
            {
                var pet = pets.array[i];
                var pairedBehavior = new PairedPetBehaviorDescription(pet);
                pet.BehaviorController.SetNextBehavior(pairedBehavior);
                pet.BehaviorController.ApplyNextBehavior();
            }

            var groupBehavior = new TimerGroupBehavior(pets, TimerGroupBehavior.GROUP_ANIMATION);
            this.groupBehaviors.Add(groupBehavior);
            // The factory gives rightNpc a boxed true and the other pet a boxed false, and it is
            // assigned before ProcessEvent is called.
            groupBehavior.settingFactory = (npc) => npc == rightNpc ? new BRARIMEX.Box<bool>(true) : new BRARIMEX.Box<bool>(false);
            groupBehavior.ProcessEvent();
        }

        /// <summary>
        /// Finds the target rotation by setting transform.forward, reading the resulting euler
        /// angles and restoring the old ones, then yields SetHorizontalEuler toward that target.
        /// PairPets starts both turns as promises without waiting on them.
        /// </summary>
        public static IEnumerator SetForward(Vector3 forwardVector, Transform transform)
        {
            var savedRotation = transform.eulerAngles;
            transform.forward = forwardVector;
            var targetRotation = transform.eulerAngles;
            transform.eulerAngles = savedRotation;
            yield return transform.SetHorizontalEuler(targetRotation);
        }

        public void UnpairPets(BRARIMEX.Collections.DynamicArray<RuntimeNpc> pets)
        {
            for (int i = 0; i < pets.size; ++i)
            {
                var pet = pets.array[i];
                Unpair(pet);
            }
        }

        /// <summary>
        /// Only RuntimePet NPCs are affected. Clearing pairedTo lets GenerateAutonomousDescription
        /// build a pet behavior again, and ApplyNextBehavior then applies whatever
        /// SetDefaultWandering queued.
        /// </summary>
        public void Unpair(RuntimeNpc runtimeNpc)
        {
            var petNpc = runtimeNpc as RuntimePet;
            if (petNpc != null)
            {
                petNpc.pairedTo = null;
                petNpc.SetDefaultWandering();
                runtimeNpc.BehaviorController.ApplyNextBehavior();
            }
        }
    }
}
