/*
 * Starts scripted flows read from GameData.Flows by ID. Each flow is routed by its action string
 * to a handler that places a building, introduces or moves a professional, changes a
 * professional's model, plays a cutscene or runs an event behavior. Most handlers look up the
 * professional named by the PROFESSIONAL_ID key and make sure it has a view. They then give it a
 * behavior built by GetByFlowEntity and tie the caller's onComplete to that behavior's finish.
 * Cutscenes are not started directly: they are queued on the window system and tracked in
 * currentFlows until they finish. A shared instance is reached through Mono, which
 * NPCBehaviorManager also uses to turn flows into behaviors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Project.Game.Entity;
using CityBuilder.Buildings.Data;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;
using Brineria.Collections;
using Brineria.Game.AI.Runtime;
using Brineria.Game.AI.Managers;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;

using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using PackUtils = BRARIMEX.Serialization.PackUtils;
using TextUtils = BRARIMEX.TextUtils;
using UnityTools = BRARIMEX.Utility.UnityTools;

namespace Brineria.Game
{
    public class FlowManager
    {
        /// <summary>
        /// Keys looked up in a flow's keyValuePairs: the building to place or wait for, and the
        /// name of the scene object whose transform gives the placement spot.
        /// </summary>
        public const string KEY_BUILDING_ID = "KEY_BUILDING_ID";
        public const string KEY_PLACEMENT_TRANSFORM_NAME = "KEY_PLACEMENT_TRANSFORM_NAME";

        /// <summary>
        /// Key holding the name of a scene object that GetSpawPoint looks up with GameObject.Find.
        /// </summary>
        public const string SPAWN_POINT_NAME = "SPAWN_POINT_NAME";

        /// <summary>
        /// Key holding the professional's integer ID; a missing or non-positive value makes
        /// RuntimeProfessional log an error and return null.
        /// </summary>
        public const string PROFESSIONAL_ID = "PROFESSIONAL_ID";
        

        /// <summary>
        /// Key naming the animation that IntroduceCharacterFlow plays once the professional's view
        /// has spawned.
        /// </summary>
        public const string ANIMATION_NAME = "ANIMATION_NAME";
        public const string DIALOG_ID = "DIALOG_ID";

        /// <summary>
        /// Action strings compared against flowEntity.action in StartBuildingFlow; EVENT_START and
        /// EVENT_END also choose the appear and disappear behaviors in GetByFlowEntity.
        /// </summary>
        public const string EVENT_END = "EVENT_END";
        public const string EVENT_START = "EVENT_START";

        public const string OCEAN_TRADE_EVENT_START = "OCEAN_TRADE_EVENT_START";
        public const string KAKAMORA_EVENT_START = "KAKAMORA_EVENT_START";

        public const string OVERRIDEN_SPAWN = "OVERRIDEN_SPAWN";

        /// <summary>
        /// The action string this constant matches is "FLOW_CUTSCENE", not the constant's own name.
        /// </summary>
        public const string DIRECTOR_CUTSCENE = "FLOW_CUTSCENE";

        /// <summary>
        /// Cutscenes currently running; each is added when its queued step runs and removed by its
        /// own OnFinish handler.
        /// </summary>
        public BRARIMEX.Collections.DynamicArray<IHaveFlowEntity> currentFlows;

        public FlowManager()
        {
            currentFlows = new BRARIMEX.Collections.DynamicArray<IHaveFlowEntity>();
        }

        protected static FlowManager mono;

        public static FlowManager Mono
        {
            // Created on first access and reused afterwards.
            get { return mono ?? (mono = new FlowManager()); }
        }

        /// <summary>
        /// Looks the flow up by ID and dispatches it. Building and Behavior flow types both go
        /// through the same action switch, while None or any other type throws
        /// ArgumentOutOfRangeException. The return value is -1 whenever no exception is thrown.
        /// </summary>
        public int StartFlow(int id, Action onComplete = null)
        {
            FlowEntity flow = GameData.Flows.GetByID(id);
            switch (flow.flowType)
            {
                    case FlowType.Building:
                        StartBuildingFlow(flow, onComplete);
                        break;
                    case FlowType.Behavior:
                        StartBuildingFlow(flow, onComplete);
                        break;
                    case FlowType.None:
                    default:
                        throw new ArgumentOutOfRangeException();
            }
            return -1;
        }

        /// <summary>
        /// Dispatches on the flow's action string. An action not listed here matches no case, so
        /// nothing runs and onComplete is not called.
        /// </summary>
        private void StartBuildingFlow(FlowEntity flowEntity, Action onComplete)
        {
            switch (flowEntity.action)
            {
                case "HUNGRY_GUY_CHASE_HEIHEI":
                    StartHeiheiChaseBehavior(flowEntity, onComplete);
                    break;
                case "SPAWN_TASK_BUILDING":
                    StartFlowHelpNpc(flowEntity, onComplete);
                    break;
                case "INTRODUCE_CHARACTER":
                    StartIntroduceProfessionalFlow(flowEntity, onComplete);
                    break;
                case OCEAN_TRADE_EVENT_START:
                    EventBehavior(flowEntity, onComplete);
                    break;
                case "OCEAN_TRADE_EVENT_END":
                    EventBehavior(flowEntity, onComplete);
                    break;

                case EVENT_START:
                    EventBehavior(flowEntity, onComplete);
                    break;

                case EVENT_END:
                    EventBehavior(flowEntity, onComplete);
                    break;

                case OVERRIDEN_SPAWN:
                    OverridenSpawnBehavior(flowEntity, onComplete);
                    break;
                case DIRECTOR_CUTSCENE:
                    StartDirectorCutscene(flowEntity, onComplete);
                    break;
                case "PROF_MODEL_CHANGE":
                    ProfModelChange(flowEntity);
                    // The model change finishes synchronously, so completion is signalled right
                    // after it.
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates an existing professional and never creates one. SET_BLOCK_SPAWN is applied only
        /// when the key is present and readable as a bool; otherwise the model is left as it is.
        /// </summary>
        private void ProfModelChange(FlowEntity flowEntity)
        {
            var profEntity = RuntimeProfessional(flowEntity, false);
            if (profEntity == null)
            {
                return;
            }
            PackValue packValue;
            if (flowEntity.keyValuePairs.TryGetValue("SET_BLOCK_SPAWN", out packValue))
            {
                bool blockspawn = false;
                if (packValue.AsBool(out blockspawn))
                {
                    profEntity.BlockSpawn = blockspawn;
                }
            }
        }

        /// <summary>
        /// Nothing happens until the window system's queue runs Func for this priority-1 object.
        /// Handlers are attached before Initialize, in the order onComplete, removal from
        /// currentFlows, then o.Complete. A finish raised during Initialize therefore still reaches
        /// all three, and the queue object is marked done only after the caller and the tracking
        /// list have been updated.
        /// </summary>
        private void StartDirectorCutscene(FlowEntity flowEntity, Action onComplete)
        {
            var flowCutscene = new FlowCutscene();
            var queueObject = new GameQueueObject
            {
                Priority = 1,
                Func = (o) =>
                {
                    flowCutscene.FlowEntity = flowEntity;
                    currentFlows.Add(flowCutscene);
                    flowCutscene.OnFinish += onComplete;
                    flowCutscene.OnFinish += () => { currentFlows.Remove(flowCutscene); };
                    flowCutscene.OnFinish += o.Complete; 
                    flowCutscene.Initialize();
                }
            };
            WindowSystem.Mono.Queue.Enqueue(queueObject);
        }

        /// <summary>
        /// Replaces the current behavior of a professional matching IsHungryGuy with the chase
        /// behavior, and completes when that behavior finishes; with no such professional the flow
        /// completes at once.
        /// </summary>
        private void StartHeiheiChaseBehavior(FlowEntity flowEntity, Action onComplete)
        {
            var runtimeProfessional = NpcManager.Mono.GetProfessional(x => x.IsHungryGuy());
            if (runtimeProfessional != null)
            {
                var hungryChaseBehavior = new HungryGuyChaseHeiheiBehavior(runtimeProfessional);
                runtimeProfessional.BehaviorController.SetNextBehavior(hungryChaseBehavior);
                runtimeProfessional.BehaviorController.ApplyNextBehavior();
                hungryChaseBehavior.OnFinish += onComplete;
            }
            else
            {
                // onComplete may be null, so it is invoked only when set.
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Never creates a professional, but spawns the view of one that has none. If none exists,
        /// or its view can't be spawned, the flow completes at once.
        /// </summary>
        private void OverridenSpawnBehavior(FlowEntity flowEntity, Action onComplete)
        {
            const bool createIfNone = false;
            const bool spawnIfNone = false;
            var runtimeProfessional = GetRuntimeProfessional(flowEntity, createIfNone, spawnIfNone);
            if (runtimeProfessional == null)
            {
                onComplete?.Invoke();
                return;
            }

            var nextBehavior = GetByFlowEntity(flowEntity, runtimeProfessional);
            runtimeProfessional.BehaviorController.SetNextBehavior(nextBehavior);
            runtimeProfessional.BehaviorController.ApplyNextBehavior();

            var thenable = nextBehavior as IThenable;

            // WAIT_FOR_ME defaults to false. Only when it is set and the behavior implements
            // IThenable does completion wait, through Always, on the behavior's promise; otherwise
            // onComplete runs right after the behavior is applied.
            var waitForMe = flowEntity.keyValuePairs.Bool("WAIT_FOR_ME", false);
            if (waitForMe && thenable != null)
            {
                thenable.Then().Always(onComplete);
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Runs the appear or disappear behavior for the flow's professional, creating the
        /// professional and spawning its view if needed. Outside the default level scene it returns
        /// straight away, and onComplete is not called.
        /// </summary>
        private void EventBehavior(FlowEntity flowEntity, Action onComplete)
        {
            var currentCity = GameService.ActivePlayer.City;
            if (currentCity.Entity.SceneName != GameLevels.Default.name)
            {
                return;
            }
            var runtimeProfessional = GetRuntimeProfessional(flowEntity);
            if (runtimeProfessional == null)
            {
                onComplete?.Invoke();
                return;
            }
            runtimeProfessional.navMeshAgent.TryEnable(false);
            var nextBehavior = GetByFlowEntity(flowEntity, runtimeProfessional);
            runtimeProfessional.BehaviorController.SetNextBehavior(nextBehavior);
            runtimeProfessional.BehaviorController.ApplyNextBehavior();
           
            // Behaviors exposing OnFinish complete the flow when they finish. The ocean-trade
            // actions, which GetByFlowEntity maps to null, take the else branch and complete at
            // once.
            var willFinish = nextBehavior as IWillFinish;
            if (willFinish != null)
            {
                willFinish.OnFinish += onComplete;
            }
            else
            {
                onComplete?.Invoke();
            }
        }
        
        /// <summary>
        /// Resolves the flow's professional to a runtime NPC that has a view. Returns null when the
        /// ID is missing, when the professional doesn't exist and createIfNone is false, or when
        /// TrySpawnView returns a negative result, which is logged.
        /// </summary>
        private static RuntimeProfessional GetRuntimeProfessional(FlowEntity flowEntity, bool createIfNone = true, bool spawnIfNone = true)
        {
            var profEntity = RuntimeProfessional(flowEntity, createIfNone);
            if (profEntity == null)
            {
                return null;
            }
            // Syncs NpcManager from the player model before the lookup, so that a professional
            // created just above is among those searched.
            NpcManager.Mono.UpdateRuntimeFromModel();
            var runtimeProfessional = NpcManager.Mono.GetProfessional(profEntity);
            var hasView = runtimeProfessional.HasView;

            if (!hasView)
            {
                var trySpawnView = runtimeProfessional.TrySpawnView();

                if (trySpawnView < 0)
                {
                    Debug.LogError($"Unable to spawn professional with ID {profEntity.ID} for flow {flowEntity}");
                    return null;
                }
            }
            return runtimeProfessional;
        }

        /// <summary>
        /// Reads PROFESSIONAL_ID, defaulting to 0, and fetches that professional from the active
        /// player's staff, creating it only when createIfNone is set. For example, an ID of 0 or -3
        /// logs an error and returns null without touching the staff.
        /// </summary>
        private static PlayerProf RuntimeProfessional(FlowEntity flowEntity, bool createIfNone)
        {
            var profFlowPair = flowEntity.keyValuePairs;
            int professionalID = profFlowPair.Int32(PROFESSIONAL_ID, 0);

            if (professionalID <= 0)
            {
                Debug.LogError($"Flow {flowEntity} has no professional ID");
                return null;
            }

            var profEntity = GameService.ActivePlayer.Staff.GetProf(professionalID);
            if (profEntity == null && createIfNone)
            {
                profEntity = GameService.ActivePlayer.Staff.CreateProf(professionalID);
            }
            return profEntity;
        }

        /// <summary>
        /// Maps the flow action to a new behavior for runtimeNpc: EVENT_START to appear, EVENT_END
        /// to disappear, OVERRIDEN_SPAWN to the override-spawn behavior, and any other action to
        /// null. Behaviors implementing IHaveFlowEntity are given the flow entity.
        /// </summary>
        public AutonomousBehaviorDescription GetByFlowEntity(FlowEntity flowEntity, RuntimeNpc runtimeNpc)
        {
            
            AutonomousBehaviorDescription nextBehavior = null;
            switch (flowEntity.action)
            {
                case EVENT_START:
                    nextBehavior = new OceanTradeAppearBehavior(runtimeNpc);
                    break;
                case EVENT_END:
                    nextBehavior = new OceanTradeDisappearBehavior(runtimeNpc);
                    break;
                case FlowManager.OVERRIDEN_SPAWN:
                    nextBehavior = new OverrideSpawnBehavior(runtimeNpc);
                    break;
                default:
                    nextBehavior = null;
                    break;
            }

            if (nextBehavior != null)
            {
                var iHaveFlow = nextBehavior as IHaveFlowEntity;
                if (iHaveFlow != null)
                {
                    iHaveFlow.FlowEntity = flowEntity;
                }
            }
            return nextBehavior;
        }

        /// <summary>
        /// Runs IntroduceCharacterFlow as a coroutine wrapped in a promise and calls onComplete
        /// through Done when that promise is done.
        /// </summary>
        private void StartIntroduceProfessionalFlow(FlowEntity flowEntity, Action onComplete)
        {
            IntroduceCharacterFlow(flowEntity).AsPromise().Done(onComplete);
        }

        /// <summary>
        /// Waits for the building named by KEY_BUILDING_ID when it is nonzero, then marks the
        /// professional introduced and spawns its view. If ANIMATION_NAME is set and the spawn
        /// result is non-negative, it starts that animation. A missing or zero PROFESSIONAL_ID ends
        /// the coroutine before any of this.
        /// </summary>
        private IEnumerator IntroduceCharacterFlow(FlowEntity flowEntity)
        {
            PackValue buildingIDstr;
            bool hasBuilding = flowEntity.keyValuePairs.TryGetValue(KEY_BUILDING_ID, out buildingIDstr);

            PackValue profID;
            if (!flowEntity.keyValuePairs.TryGetValue(PROFESSIONAL_ID, out profID))
            {
                yield break;
            }
            int itemID = profID.AsInt32();
            if (itemID == 0)
            {
                yield break;
            }

            PackValue spawnPointName;
            bool hasSpawnName = flowEntity.keyValuePairs.TryGetValue(SPAWN_POINT_NAME, out spawnPointName);

            PackValue animationName;
            bool hasAnimation = flowEntity.keyValuePairs.TryGetValue(ANIMATION_NAME, out animationName);

            if (hasBuilding)
            {
                int buildingID = buildingIDstr.AsInt32();
                if (buildingID != 0)
                {
                    var buildingEntity = GameData.Buildings.GetByID(buildingID);
                    var placing = (IPlacingBuilding)null;
                    var _buildingManager = Services.Get<IBuildingManager>();
                    // The building manager is asked again every frame, with no time limit, until
                    // it returns a placing for this building entity.
                    while (placing == null)
                    {
                        placing = _buildingManager.GetByBuildingEntity(buildingEntity);
                        yield return null;
                    }

                    // After the placing exists, the coroutine keeps waiting frame by frame until
                    // its wrapper reports loaded.
                    while (!placing.PlacingWrapper.IsLoaded)
                    {
                        yield return null;
                    }
                }
            }

            var runtimeProfessional = NpcManager.Mono.GetProfessional(itemID);
            runtimeProfessional.model.Introduced = true;
            var trySpawnView = runtimeProfessional.TrySpawnView();
            if (hasAnimation && trySpawnView >=0)
            {
                // The animation's promise is not yielded, so the coroutine ends, and the flow
                // completes, right after Play is called.
                runtimeProfessional.animationPlayer.Play(new MecanimPlaybackParams() {actionType = animationName.AsText()}).AsPromise();   
            }
        }

        /// <summary>
        /// Places the building named by KEY_BUILDING_ID at the position and rotation of the scene
        /// object named by KEY_PLACEMENT_TRANSFORM_NAME. It then registers the building with the
        /// waypoints and the city and opens its base construction. If either key is missing, the
        /// method returns before anything is placed, and onComplete is not called.
        /// </summary>
        private void StartFlowHelpNpc(FlowEntity flowEntity, Action onComplete)
        {
            PackValue buildingIDStr,
                placingName;
            if (!flowEntity.keyValuePairs.TryGetValue(KEY_BUILDING_ID, out buildingIDStr))
            {
                return;
            }

            if (!flowEntity.keyValuePairs.TryGetValue(KEY_PLACEMENT_TRANSFORM_NAME, out placingName))
            {
                return;
            }

            // The building ID is read as text and parsed here, unlike the AsInt32 reads elsewhere;
            // int.Parse throws on text that is not an integer.
            int buildingID = int.Parse(buildingIDStr.AsText());
            var locationToBuild = GameObject.Find(placingName.AsText());
            var buildingSpot = new BuildingSpot();
            buildingSpot.position = locationToBuild.transform.position;
            // The euler angles are converted with FromWorld, and the result is both stored on the
            // spot and applied to the placed building.
            var rotation = locationToBuild.transform.eulerAngles.FromWorld();
            buildingSpot.rotation = rotation;
            var placingBuilding = BuildingPlacementTool.Mono.PlaceBuilding(buildingID, buildingSpot);
            placingBuilding.ChangeRotation(rotation);
            placingBuilding.ChangePosition(buildingSpot.position);
            placingBuilding.SaveData();
            placingBuilding.PlacingWrapper.SpawnDefault(true);

            WaypointManager.Mono.Add(placingBuilding.PlacingWrapper);

            placingBuilding.GetUnitOfWork().Dispose();
            var playerBuilding = placingBuilding.PlayerBuildingEntity;

            // City.Build reports success with a non-negative result, and only then is base
            // construction opened. A failure is only logged, so the flow still completes.
            var cityBuild = GameService.ActivePlayer.City.Build(playerBuilding);
            if (cityBuild >= 0)
            {
                GameService.ActivePlayer.City.OpenBaseConstruction(playerBuilding);
            }
            else
            {
                Debug.LogError("FAILED TO SAVE BUILDING");
            }

            onComplete();
        }

        /// <summary>
        /// Returns the active scene object named by SPAWN_POINT_NAME. It returns null when the
        /// entity is null, when the name is empty, or when GameObject.Find finds no active object
        /// with that name.
        /// </summary>
        public GameObject GetSpawPoint(FlowEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            string name = entity.keyValuePairs.String(SPAWN_POINT_NAME);

            if (name.IsNullOrEmpty())
            {
                return null;
            }

            return GameObject.Find(name);
        }
    }
}
