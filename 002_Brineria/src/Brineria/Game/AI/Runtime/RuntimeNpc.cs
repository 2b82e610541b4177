/*
 * Wraps an NPC's data model together with its runtime view components and its behavior controller.
 * Every instance registers itself with AutomationSystem in the constructor and answers automation
 * requests through its current behavior. The view exists only while npcViewSettings holds a Model,
 * and HasView guards the view-dependent calls. Subclasses attach a specific model type and narrow
 * where the NPC may spawn.
 */
using System;
using Brineria.Automation;
using Brineria.Game.AI.Managers;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;
using IFuture = BRARIMEX.IFuture;

namespace Brineria.Game.AI.Runtime
{
    /// <summary>
    /// Runtime NPC is a facet to get all needed stuff from NPC model, and have a view for logic.
    /// This is a wrapper around NPC model, with runtime view info.
    /// </summary>
    [Serializable]
    public class RuntimeNpc : IAutomationUnit, IAutomationBehavior
    {
        /// <summary>
        /// To move the NPC
        /// </summary>
        [NonSerialized] public NPCHumanoid         humanoid;

        /// <summary>
        /// To animate the NPC
        /// </summary>
        [NonSerialized] public NPCEngine           engine;

        /// <summary>
        /// To check for Focus and selection
        /// </summary>
        [NonSerialized] public PeopleView          peopleView;

        /// <summary>
        /// To manage NPC outfit.
        /// </summary>
        [NonSerialized] public CompositeNPC.NpcOutfitter        outfitter;

        [NonSerialized] public MecanimAnimationPlayer animationPlayer;



        /// <summary>
        /// Created lazily by Focuser, so an NPC that is never focused never allocates one.
        /// </summary>
        protected PeopleViewFocus  focuser;

        /// <summary>
        /// NPC model.
        /// </summary>
        public CreatureEntity       creatureEntity;

        /// <summary>
        /// Created in the constructor and pointed back at this NPC.
        /// </summary>
        public readonly NpcBehaviorController BehaviorController;

        public NpcViewSettings      npcViewSettings;

        public NpcComponent         npcComponent;

        public NavMeshAgent         navMeshAgent;

        /// <summary> Returns true if view was found, and GameObject is valid. Shortcut to check if we can control NPC </summary>
        public bool HasView { get { return GameObject != null; } }

        /// <summary> See .npcViewSettings, use .HasView for check to avoid errors </summary>
        public GameObject GameObject
        {
            get { return npcViewSettings != null ? npcViewSettings.Model : null; }
        }

        /// <summary>
        /// So we can: runtimeNpc.Focuser.Focus()
        /// </summary>
        public PeopleViewFocus Focuser
        {
            // The focuser is created on first access and reused after that.
            get { return focuser ?? (focuser = new PeopleViewFocus(this)); }
        }

        public Mood Mood { get; set; }
        public NpcGender Gender { get; set; }

        public bool AllowPickUp { get; set; }

        public IQuestEntity QuestEntity { get; protected set; }


        public RuntimeNpc()
        {
            // New NPCs allow pick-up unless this is changed later.
            AllowPickUp = true;

            BehaviorController = new NpcBehaviorController();
            BehaviorController.RuntimeNpc = this;

            // Each NPC, including every subclass, is submitted as an automation unit at
            // construction.
            AutomationSystem.SubmitUnit(this);
        }

        public void SetAlpha(float value)
        {
            if (!HasView)
                return;

            var go = humanoid.gameObject;
            AlphaComponent.Begin(go, value);
        }

        /// <summary>
        /// Rejects with "RUNTIME_NPC_NO_VIEW" when there is no view. Otherwise it starts the fade
        /// and resolves with this NPC after the same delay as the fade. With the default time, that
        /// is 0.3 seconds.
        /// </summary>
        public IPromise<RuntimeNpc> StartAlpha(float value, float time = 0.3f)
        {
            if (!HasView)
                return Defer.Reject<RuntimeNpc>("RUNTIME_NPC_NO_VIEW");

            var go = humanoid.gameObject;
            AlphaComponent.Begin(go, value, time);

            return PromiseHelpers.Transform<RuntimeNpc>(PromiseHelpers.Delay(time), this);
        }

        /// <summary>
        /// For debug msg in logs.
        /// </summary>
        public override string ToString()
        {
            return HasView ? GameObject.name : base.ToString();
        }
        
        /// <summary>
        /// Null interactions are refused. Interactions without a profession requirement are open to
        /// any NPC. The others are open only to a RuntimeProfessional whose model entity equals
        /// interaction.Prof.
        /// </summary>
        public bool CanDoInteraction(InteractionEntity interaction)
        {
            if (interaction == null) return false;
            if (!interaction.HasProf) return true;

            var isProf = this as RuntimeProfessional;
            if (isProf == null) return false;
            
            return interaction.Prof == isProf.model.Entity;
        }

        /// <summary>
        /// Uses the nav mesh agent's actual velocity while the agent is enabled. Otherwise it falls
        /// back to the engine speed, or 0 when there is no engine.
        /// </summary>
        public float GetSpeed()
        {
            if (navMeshAgent != null && navMeshAgent.enabled)
                return navMeshAgent.velocity.magnitude;
            return engine != null ? engine.speed : 0;
        }

        /// <summary>
        /// The base type may spawn in any city. Subclasses narrow this.
        /// </summary>
        public virtual bool SpawnInCity(int cityID)
        {
            return true;
        }

        public void SetQuest(IQuestEntity questEntity)
        {
            // Setting the same quest again returns early, without touching the icon and without
            // emitting the event.
            if (questEntity == QuestEntity)
                return;

            QuestEntity = questEntity;

            if (npcViewSettings != null)
            {
                if (questEntity == null)
                    npcViewSettings.RemoveIcon();
                else 
                    npcViewSettings.SetQuestIcon(QuestEntity);
            }

            // The event is emitted after any icon change, and it is emitted even when there are no
            // view settings.
            RuntimeNpcEvent.QUEST.Emit(this);
        }

        public bool HasQuest()
        {
            return QuestEntity != null;
        }

        public bool IsAvailable
        {
            get
            {
                if (!HasView)
                    return false;
                // An NPC with a view but no current behavior is reported as unavailable.
                BehaviorActionDescription currentBehavior = BehaviorController.CurrentBehavior;
                if (currentBehavior == null)
                    return false;
                return currentBehavior.AutomationAvailable();
            }
        }

        /// <summary>
        /// Returns Failure when no behavior is running. Otherwise it lets the current behavior
        /// handle focus and returns Success.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
        {
            BehaviorActionDescription currentBehavior = this.BehaviorController.CurrentBehavior;
            if (currentBehavior == null)
            {
                return new UnitAction.Constant(UnitActionState.Failure);
            }
            currentBehavior.ProcessFocus();
            return new UnitAction.Constant(UnitActionState.Success);
        }

        public IAutomationBehavior Behavior
        {
            get { return this; }
        }
    }


    public class RuntimeCitizen : RuntimeNpc
    {
        [ViewField] public PlayerCitizen model = new PlayerCitizen();

        public override string ToString()
        {
            if (npcViewSettings == null)
                return "citizen";
            return "citizen " + Gender;
        }
    }

    public class RuntimeProfessional : RuntimeNpc
    {
        [ViewField] public PlayerProf model;

        public bool IsBuildingProfessional { get { return model.IsLocked ; } }

        public override string ToString()
        {
            // Prints "n/a" when no model is assigned.
            return string.Format("RuntimeProf ID:{0}", model != null ? model.Entity.ID.ToString() : "n/a");
        }
     

        public bool IsSeller { get; set; }

        public override bool SpawnInCity(int cityID)
        {
            if (!model.SpawnInCity(cityID))
                return false;

            // A null or empty cityIDs list means any city. For example, with cityIDs {2, 5} a
            // request for city 3 returns false even if the model allows it.
            return model.Entity.cityIDs.IsNullOrEmpty() || model.Entity.cityIDs.Contains(cityID);
        }
    }

    public class RuntimeWorker : RuntimeNpc
    {
        /// <summary> Returns worker associated with RuntimeNpc </summary>
        [ViewField] public PlayerWorker model;

        /// <summary> If this worker is in the process of disappearing, stores the despawning process. </summary>
        public ICancelablePromise DespawningProcess { get; protected set; }

        /// <summary>
        /// Wraps the cancelable despawn process in a promise that resolves with the humanoid. On
        /// cancel it rejects only if the promise is still pending, so a promise that has already
        /// resolved is not rejected.
        /// </summary>
        public IPromise<NPCHumanoid> StartDelayedDespawning(float seconds)
        {
            Deferred<NPCHumanoid> promise = new Deferred<NPCHumanoid>();

            var process = DelayedDespawning(seconds);
            DespawningProcess = process;

            process.Done(() =>
            {
                promise.Resolve(humanoid);
            });
            process.Canceled(() =>
            {
                if (!promise.IsPending())
                    return;
                promise.Reject("Despawn canceled");
            });
            return promise;
        }

        public ICancelablePromise DelayedDespawning(float seconds)
        {
            var process = new CancelableDeferred();
            PromiseHelpers.Delay(seconds).Done(() => {
                // Stops if the humanoid has been destroyed or the process was canceled during the
                // delay.
                if (!humanoid)
                    return;
                if (process.IsCanceled)
                    return;

                // The process resolves before the bubble closes and the disappear animation plays.
                // Waiters therefore continue before the view is actually despawned.
                process.Resolve();

                if (humanoid.Bubble != null)
                    humanoid.Bubble.Close(true, x => x.Dispose());

                AITools.HumanDisappears(humanoid).Done(() => { this.TryDespawnView(); });
            });

            return process;
        }

        public override bool SpawnInCity(int cityID)
        {
            return true;
        }

        public override string ToString()
        {
            return string.Format("RuntimeWorker ID:{0}", model != null ? model.Entity.ID.ToString() : "n/a");
        }
    }

    public class RuntimeSpecialCitizen : RuntimeNpc
    {
        public SpecialCitizen model;

        public override bool SpawnInCity(int cityID)
        {
            // Spawning is refused when no model is assigned.
            return model != null && model.SpawnInCity(cityID);
        }

        public override string ToString()
        {
            return string.Format("RuntimeSpecialCitizen ID:{0}", model != null ? model.ID.ToString() : "n/a");
        }
    }

    public class RuntimeTransport : RuntimeNpc
    {
        public BuildingTransport model;

        public override bool SpawnInCity(int cityID)
        {
            // Spawning is refused when no model is assigned.
            return model != null && model.SpawnInCity(cityID);
        }

        public override string ToString()
        {
            return model.Name;
        }
    }

    public class RuntimePet : RuntimeNpc
    {
        public PlayerPet model;
        public RuntimePet pairedTo;
        public ISpawnPoint AssignedPoint;
    }
}
