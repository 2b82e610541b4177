/*
 * Wraps an NPC's autonomous state. It owns a Behavior, copies movement settings onto the NPC's
 * engine, component and NavMeshAgent when the state starts, and shuts navigation down when it
 * ends. SetBehavior must run before the first Tick, since Tick forwards straight to the behavior.
 * PauseNavigation and ResumeNavigation switch the NavMeshAgent and the child NavMeshObstacle in
 * opposite directions. Subclasses reuse runtimeNpc and the settings fields, and may replace
 * Initialize, Tick and Deinitialize entirely.
 */
using Brineria.Game.AI.Runtime;

namespace Brineria.Game
{
    using System;
    using Jobs;
    using Config;
    using BRARIMEX;
    using Brineria.Game.AI;
    using AI.Managers;
    using UnityEngine;
    using Promises;
    using BRARIMEX.Utility;

    [Serializable]
    public class AutonomousBehaviorDescription : BehaviorActionDescription
    {
        public AutomationBehaviorSettings behaviorSettings;
        public AutomationTravelSettings travelSettings;

        [HideInInspector]
        public RuntimeNpc runtimeNpc;

        [ViewField]
        public override NpcBehaviorState State { get { return NpcBehaviorState.Autonomous; } }

        [ViewField, HideInInspector]
        public override object ActionTarget { get { return this; } }

        /// <summary>
        /// Static, so one value is shared by every instance and every subclass.
        /// </summary>
        public static bool CanStop = true;

        public bool IsFocused
        {
            // False when no NPC is attached, without touching the focuser.
            get { return runtimeNpc != null && runtimeNpc.Focuser.IsFocused; }
        }

        public Behavior behavior;
        public bool interruptWandering;
        public bool forcedIdle;
        public AutonomousBehaviorDescription(RuntimeNpc runtimeNpc)
        {
            this.runtimeNpc = runtimeNpc;
        }

        public void SetBehavior(Behavior beh)
        {
            behavior = beh;
            // The behavior receives this description as its settings object; an empty behavior
            // skips its agent's initialisation.
            beh.Initialize(runtimeNpc, this);
        }

        public override void Tick()
        {
            // Throws if SetBehavior has not been called, because behavior is still null.
            behavior.Tick();
        }


        public override void Initialize()
        {
            base.Initialize();

            runtimeNpc.npcViewSettings.ShowMoodIcon(runtimeNpc.Mood);

            var creatureEntity = GameData.OutfitEntities.GetByID(runtimeNpc.creatureEntity.outfitEntityID);

            // Override settings attached to behavior with settings defined in OutfitEntity
            if (behaviorSettings == null)
                Debug.LogError("behaviorSettings is null! Entity: " + creatureEntity);
            else
            {
                behaviorSettings.walkSpeed = creatureEntity.walkSpeed;
                behaviorSettings.runSpeed = creatureEntity.runSpeed;

                runtimeNpc.engine.turnSpeed = behaviorSettings.turnSpeed;
                runtimeNpc.engine.acceleration = behaviorSettings.acceleration;

                runtimeNpc.npcComponent.runSpeed = behaviorSettings.runSpeed;
                runtimeNpc.npcComponent.walkSpeed = behaviorSettings.walkSpeed;

                // The agent starts at walking speed; runSpeed only goes to npcComponent.
                runtimeNpc.navMeshAgent.speed = behaviorSettings.walkSpeed;
                // turnSpeed feeds both the engine and the agent's angular speed in degrees per
                // second, e.g. 720 for the Wanderer profile from AutonomyFactory.
                runtimeNpc.navMeshAgent.angularSpeed = behaviorSettings.turnSpeed;
            }

            // The agent is enabled even when behaviorSettings is null and the speeds kept their
            // previous values.
            runtimeNpc.navMeshAgent.enabled = true;
            // ResetPath and Resume run only for an agent placed on a NavMesh, since Unity reports
            // an error for these calls otherwise.
            if (runtimeNpc.navMeshAgent.isOnNavMesh)
            {
                runtimeNpc.navMeshAgent.ResetPath();
                runtimeNpc.navMeshAgent.Resume();
            }
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            var npcWandererBehaviour = runtimeNpc.humanoid.TryComponent<NPCWandererBehaviour>();
            if (npcWandererBehaviour != null)
            {
                npcWandererBehaviour.Reset();
                npcWandererBehaviour.IsBusy = true;
            }

            // For an agent that is disabled or off the NavMesh, the stop is skipped, so speed,
            // enabled flag and engine keep their values.
            if (runtimeNpc.navMeshAgent.isActiveAndEnabled && runtimeNpc.navMeshAgent.isOnNavMesh)
            {
                runtimeNpc.navMeshAgent.Stop();
                runtimeNpc.navMeshAgent.ResetPath();
                runtimeNpc.navMeshAgent.speed = 0f;
                runtimeNpc.navMeshAgent.enabled = false;
                runtimeNpc.engine.Stop();
            }

            var obstacle = runtimeNpc.GameObject.GetComponentInChildren<NavMeshObstacle>();
            if (obstacle != null)
            {
                obstacle.enabled = false;
            }
        }

        public void PauseNavigation()
        {
            // The collider is found by the child name "navigation_collider"; a missing child or
            // collider is simply skipped.
            var navigationColliderTr = runtimeNpc.GameObject.transform.FindChild("navigation_collider");
            if (navigationColliderTr != null)
            {
                var navigationCollider = navigationColliderTr.GetComponent<Collider>();
                if (navigationCollider != null)
                {
                    navigationCollider.enabled = false;
                }
            }

            if (runtimeNpc.navMeshAgent.isOnNavMesh)
            {
                runtimeNpc.navMeshAgent.Stop();
            }

            // Disabled even when off the NavMesh; the obstacle then takes the agent's place, so
            // other agents steer around the stopped NPC.
            runtimeNpc.navMeshAgent.enabled = false;

            var obstacle = runtimeNpc.GameObject.GetComponentInChildren<NavMeshObstacle>();
            if (obstacle != null)
            {
                obstacle.enabled = true;
            }
        }

        public IPromise ResumeNavigation()
        {
            if (runtimeNpc.GameObject == null)
            {
                // With no GameObject the returned promise is rejected and nothing changes.
                return Defer.Reject();
            }

            var obstacle = runtimeNpc.GameObject.GetComponentInChildren<NavMeshObstacle>();
            if (obstacle != null)
            {
                // The obstacle switches off at once, while the agent and navigation collider come
                // back only after the 1-second delay.
                obstacle.enabled = false;
            }

            return PromiseHelpers.Delay(1.0f).Tap(() =>
            {
                // The agent may be gone by the end of the delay; then nothing is re-enabled.
                if (runtimeNpc.navMeshAgent == null)
                {
                    return;
                }

                runtimeNpc.navMeshAgent.enabled = true;
                runtimeNpc.navMeshAgent.Resume();

                if (!runtimeNpc.navMeshAgent.isOnNavMesh)
                {
                    // An off-mesh agent is only logged, and the collider is still re-enabled.
                    Debug.Log("Not on navmesh", runtimeNpc.GameObject);
                }

                var navigationColliderTr = runtimeNpc.GameObject.transform.FindChild("navigation_collider");
                if (navigationColliderTr != null)
                {
                    var navigationCollider = navigationColliderTr.GetComponent<Collider>();
                    if (navigationCollider != null)
                    {
                        navigationCollider.enabled = true;
                    }
                }
            });
        }
    }
}
