/*
 * Runs an NPC's autonomous wandering and job-seeking as leaf actions of a Behave tree, each
 * returning Success, Failure or Active. Initialize must run first: it stores the NPC and its
 * AutonomousBehaviorDescription, loads the candidate wander points, and subscribes the NPC's
 * "navigation_collider" child to trigger-enter events so contacts with other NPCs reach
 * CollisionManager. Wandering picks a random free point and hands it to the NavMeshAgent. It idles
 * on a timer and resumes navigation through a promise that is polled across ticks. Job finding
 * picks a matching RuntimeJob and walks to its waypoint. If that waypoint is still free on
 * arrival, it swaps the NPC's behavior for a JobBehaviorDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behave.Runtime;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// The tree calls these actions on later ticks, so the state they share lives in fields:
    /// nextDestination, scheduledJob, timeCanWander and resumingIdle.
    /// </summary>
    public class DefaultBehavior : BABrineriaBehaviorCollection_BP, IBehaviorAgent
    {
        [HideInInspector]
        public AutonomousBehaviorDescription description;

        public float idleTime = 5f; // How long the idle pose last.

        /// <summary>
        /// Absolute Time.time deadline for the current idle. For example, an idle started at time
        /// 100 with idleTime 5 stores 105.
        /// </summary>
        [ViewField]
        private float timeCanWander;

        /// <summary>
        /// Null means there is no target. Pathfinding or a job waypoint sets it, and it is cleared
        /// when the agent's path stops being complete.
        /// </summary>
        public Vector3? nextDestination;

        /// <summary>
        /// Holds the last remainingDistance read by TickIsTravelingAction.
        /// </summary>
        public float distanceToNext;

        /// <summary>
        /// Filled once in Initialize and never refreshed in this class, so later changes to the
        /// city are not seen here.
        /// </summary>
        public List<Vector3> PossibleDesinations;

        /// <summary>
        /// Set by TickFindJobWaypointAction and consumed by TickStartJobAction, which clears it
        /// when the waypoint is busy.
        /// </summary>
        public RuntimeJob scheduledJob;

        public RuntimeNpc runtimeNpc;

        /// <summary>
        /// Holds the pending ResumeNavigation promise between ticks. Null means no resume is in
        /// flight.
        /// </summary>
        private IPromise resumingIdle;



        /// <summary>
        /// The settings are cast with "as", so a settings object of another type leaves description
        /// null.
        /// </summary>
        public void Initialize(RuntimeNpc npc, object settings)
        {
            description = settings as AutonomousBehaviorDescription;

            runtimeNpc = npc;

            PossibleDesinations = NpcCityManager.RecalculatePossibleDestinations();


            // navigation_collider
            var navCollider = runtimeNpc.GameObject.transform.FindChild("navigation_collider");

            // Without this child the NPC never reports collisions.
            if (navCollider != null)
            {
                var rCollider = RemoteComponents.RequireRemoteComponent<RemoteComponent>(navCollider.gameObject);
                rCollider.RemoteEvents.RequirePhysics();

                // Register the current collider in the collision system.
                RemoteEventSystem.Subscribe(RemoteEventInfo.TriggerEnter(
                    rCollider, RemoteEventsOnTriggerEnter));
            }

        }

        /// <summary>
        /// Ignores any collider whose root object does not belong to a known runtime NPC. Otherwise
        /// it reports the pair with this NPC first.
        /// </summary>
        private void RemoteEventsOnTriggerEnter(GameObject gameObject, Collider collider)
        {
            var attachedRigidBody = collider.transform.root.gameObject;

            // Does a linear search over every runtime NPC on each trigger contact.
            var otherRunTimeNPC = NpcManager.Mono.GetAllRuntimeNpcs().FirstOrDefault(x => x.GameObject == attachedRigidBody);

            if (otherRunTimeNPC == null)
                return;

            CollisionManager.Mono.RegisterCollision(runtimeNpc,otherRunTimeNPC);
        }

		#region Wandering

			/// <summary>
			/// forcedIdle is a one-shot request: reading it clears it and also cancels any
			/// wandering interruption.
			/// </summary>
			public override BehaveResult TickIdleForcedAction(Behave.Runtime.Tree sender)
			{
				if (description.forcedIdle)
				{
					description.forcedIdle = false;
					description.interruptWandering = false;
					return BehaveResult.Success;
				}
				return BehaveResult.Failure;
			}

            public override BehaveResult TickGlobalBlockAllowsAction(Behave.Runtime.Tree sender)
            {
                // CanStop is static, so a single flag gates idling for every agent at once.
                return AutonomousBehaviorDescription.CanStop ? BehaveResult.Success : BehaveResult.Failure;
            }
			

			public override BehaveResult TickShouldIdleAction(Behave.Runtime.Tree sender)
			{
				// Each evaluation has about a 20% chance to idle.
				var stop = UnityEngine.Random.value < .2f;
				return stop ? BehaveResult.Success : BehaveResult.Failure;
            }


            public override BehaveResult TickStartIdleAction(Behave.Runtime.Tree sender)
            {
                // The pause lasts as long as the idleTime field set in the inspector.
                var idleTime = this.idleTime;

                // TickContinueIdlingAction compares against this deadline.
                timeCanWander = Time.time + idleTime;

                var fEuler = runtimeNpc.npcViewSettings.outfitEntity.idleEuler;

                // The turn to the outfit's idle angle is started but not awaited. Navigation is
                // paused in the same tick.
                runtimeNpc.GameObject.transform.SetHorizontalEuler(fEuler, 0.3f).AsPromise();

                description.PauseNavigation();
                return BehaveResult.Success;
            }

            public override BehaveResult TickContinueIdlingAction(Behave.Runtime.Tree sender)
            {
                // Succeeds while the deadline is still ahead. Once Time.time reaches it, this
                // fails.
                return timeCanWander > Time.time ? BehaveResult.Success : BehaveResult.Failure;
            }

            public override BehaveResult TickIdleNoInterruptAction(Behave.Runtime.Tree sender)
            {
                return BehaveResult.Success;
            }

            /// <summary>
            /// Always returns Active, so this node never completes on its own.
            /// </summary>
            public override BehaveResult TickInIdleAction(Behave.Runtime.Tree sender)
            {
                return BehaveResult.Active;
            }

            /// <summary>
            /// Works in three phases over successive ticks: it starts the resume, waits while the
            /// promise is pending, then clears the field so the next idle starts a fresh resume.
            /// </summary>
            public override BehaveResult TickFinishIdleAction(Behave.Runtime.Tree sender)
            {
                // Off the navmesh it fails without starting a resume.
                if (!runtimeNpc.navMeshAgent.isOnNavMesh)
                    return BehaveResult.Failure;

                // We solve it.
                if (resumingIdle == null)
                {
                    resumingIdle = description.ResumeNavigation();
                    return BehaveResult.Active;
                }

                // We wait for the async operation.
                if (resumingIdle.IsPending())
                    return BehaveResult.Active;

                // It's done.
                resumingIdle = null;

                return BehaveResult.Success;
            }

            public override BehaveResult TickSpeedAllowsMovementAction(Behave.Runtime.Tree sender)
            {
                // Uses the absolute value, so a negative walk speed also allows movement. Only a
                // speed within 0.1 of zero blocks it.
                return Math.Abs(runtimeNpc.npcViewSettings.outfitEntity.walkSpeed) > .1f ? BehaveResult.Success : BehaveResult.Failure;
            }

            /// <summary>
            /// With no path this fails. With a complete path it keeps running. A partial or invalid
            /// path drops the destination so a new one is picked.
            /// </summary>
            public override BehaveResult TickGoingToNextAction(Behave.Runtime.Tree sender)
            {
                if (!runtimeNpc.navMeshAgent.hasPath)
                    return BehaveResult.Failure;


                if (runtimeNpc.navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete)
                    return BehaveResult.Active;


                nextDestination = null;

                return BehaveResult.Failure;
            }


            /// <summary>
            /// Keeps only candidates that pass CanUseDestination, then draws random ones and snaps
            /// them to the navmesh within 0.5 units on area mask 1. The loop makes at most 31 draws
            /// (iter 1 to 31), and an invalid candidate still uses up a draw.
            /// </summary>
            public override BehaveResult TickPathfindingAction(Behave.Runtime.Tree sender)
            {
                bool found = false;

                // The pooled array is returned right after the loop, before any early exit, so it
                // goes back to the pool on both outcomes.
                var possibleDestinations = DynamicArray<Vector3>.Lazy.Get();

                for (var i = 0; i <PossibleDesinations.Count ; i++)
	            {
                    var x = PossibleDesinations[i];

                    if (CanUseDestination(x))
                        possibleDestinations.Add(x);
	            }

                NavMeshHit tNavHit;
                tNavHit = new NavMeshHit();


                // We try 30 iterations, we still could fail if we don't find a sample on the navmesh.
                var iter = 0;
                while (!found && iter <= 30)
                {
                    ++iter;
                    var candidate = possibleDestinations.Random();

                    if (!candidate.IsValid())
                    {
                        found = false;
                        continue;
                    }

                        
                    found = NavMesh.SamplePosition(candidate, out tNavHit, 0.5f, 1);


                }

                DynamicArray<Vector3>.Lazy.Return(ref possibleDestinations);


                // Success is returned even when the agent is off the navmesh and no destination
                // was set. A later hasPath check then fails the travel.
                if (found)
                {
                    nextDestination = tNavHit.position;

                    // Set up the path now.
                    if (!runtimeNpc.navMeshAgent.isOnNavMesh)
                        Debug.Log("Not on navmesh", runtimeNpc.GameObject);
                    else
                        runtimeNpc.navMeshAgent.SetDestination(nextDestination.Value);
                    return BehaveResult.Success;
                }


                return BehaveResult.Failure;
            }


            /// <summary>
            /// A point on an empty cell is usable. A point on a building cell is rejected only if
            /// some NPC with a view is running a job at that same building.
            /// </summary>
            bool CanUseDestination(Vector3 x)
            {
                IPlacingBuilding pb;
                
                // Check the building at this point.
                var buildings = GridCellManager.Mono.confirmedBuildings;

                // Points that map to the same grid cell share one building lookup.
                var fPos = GridCell.FromPosition(x);

                buildings.TryGetValue(fPos, out pb);

                if (pb == null)
                    return true;

               
                var npcs = NpcManager.Mono.runtimeNpcs;

                // Scans every runtime NPC, this one included.
                for (int i = 0, l = npcs.Count; i < l; i++)
                {
                    if (HasInteraction(npcs[i], pb))
                        return false;
                }

                return true;
                              
            }


            /// <summary>
            /// True only for an NPC with a view whose current behavior is a JobBehaviorDescription
            /// whose job's building resolves to this building.
            /// </summary>
            bool HasInteraction(RuntimeNpc npc,IPlacingBuilding building)
            {
                if (!npc.HasView)
                    return false;

                var b = npc.BehaviorController.CurrentBehavior as JobBehaviorDescription;

                if (b == null)
                    return false;

                // Is the same.
                return b.runtimeJob.playerJob.Building.GetPlacingBuilding() == building;
            }


            /// <summary>
            /// Stays Active while the path is pending and also once a path exists. It fails only
            /// when no path results.
            /// </summary>
            public override BehaveResult InitPreparePathAction(Behave.Runtime.Tree sender)
            {
                // This action should wait for the path to be calculated.
                if (runtimeNpc.navMeshAgent.pathPending)
                    return BehaveResult.Active;

                if (!runtimeNpc.navMeshAgent.hasPath)
                    return BehaveResult.Failure;


                return BehaveResult.Active;
            }

            public override BehaveResult TickWanderingNoInterruptionAction(Behave.Runtime.Tree sender)
            {
                // interruptWandering makes this fail. It stays set until a forced idle clears it
                // in TickIdleForcedAction.
                return description.interruptWandering ? BehaveResult.Failure : BehaveResult.Success;
            }

            /// <summary>
            /// Succeeds while more than 0.5 units of path remain. Missing path, missing destination
            /// or arrival all fail.
            /// </summary>
            public override BehaveResult TickIsTravelingAction(Behave.Runtime.Tree sender)
            {
                if (!runtimeNpc.navMeshAgent.hasPath)
                    return BehaveResult.Failure;

                if (!nextDestination.HasValue)
                    return BehaveResult.Failure;

                // We try to reach it.
                distanceToNext = runtimeNpc.navMeshAgent.remainingDistance;

                if (distanceToNext > 0.5f)
                    return BehaveResult.Success;


                return BehaveResult.Failure;
            }


        #endregion

        #region JobFinding

            public override BehaveResult TickShouldDoJobAction(Behave.Runtime.Tree sender)
            {
                // The node's float parameter acts as a probability. For example, 0.3 succeeds on
                // about 30% of ticks, and 0 never succeeds.
                return UnityEngine.Random.value < sender.ActiveFloatParameter ? BehaveResult.Success : BehaveResult.Failure;
            }

            public override BehaveResult TickFindJobWaypointAction(Behave.Runtime.Tree sender)
            {
                // A non-professional takes only jobs with professional ID 0. A professional needs
                // both the job entity and its interaction to match its own ProfId.
                var thisProf= runtimeNpc as RuntimeProfessional;
                if (thisProf == null)
                   scheduledJob = DecorManager.Mono.runtimeJobs.GetRandom(x=>x.playerJob.JobEntity.professionalID==0);
                else
                  scheduledJob = DecorManager.Mono.runtimeJobs.GetRandom(x=>x.playerJob.JobEntity.professionalID==thisProf.model.ProfId && x.playerJob.JobEntity.Interaction.professionalID==thisProf.model.ProfId);
                
                if (scheduledJob == null)
                    return BehaveResult.Failure;

                // Only the target is stored here. TickSetNavigationAction issues the actual
                // SetDestination.
                nextDestination = scheduledJob.waypoint.position;

                return BehaveResult.Success;
            }


            /// <summary>
            /// Waits for path computation. Then it keeps running on a complete path until within
            /// 0.2 units, and drops the destination on a partial or invalid path.
            /// </summary>
            public override BehaveResult TickNavigateAction(Behave.Runtime.Tree sender)
            {
                if (runtimeNpc.navMeshAgent.pathPending)
                    return BehaveResult.Active;
                if (!runtimeNpc.navMeshAgent.hasPath)
                    return BehaveResult.Failure;

                if (runtimeNpc.navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete)
                {
                    if (runtimeNpc.navMeshAgent.remainingDistance > 0.2f)
                        return BehaveResult.Active;
                        
                    
                    return BehaveResult.Success;
                }

                nextDestination = null;
                return BehaveResult.Failure;
            }


            public override BehaveResult TickSetNavigationAction(Behave.Runtime.Tree sender)
            {
                if (!nextDestination.HasValue)
                    return BehaveResult.Failure;

                var worked = runtimeNpc.navMeshAgent.SetDestination(nextDestination.Value);

                if (!worked)
                    return BehaveResult.Failure;

                return BehaveResult.Success;
            }

            /// <summary>
            /// The waypoint may have been taken during the walk. In that case the job is dropped
            /// and this fails.
            /// </summary>
            public override BehaveResult TickStartJobAction(Behave.Runtime.Tree sender)
            {
                if (scheduledJob.waypoint.Busy)
                {
                    scheduledJob = null;
                    return BehaveResult.Failure;
                }

                var jobBehavior = new JobBehaviorDescription(scheduledJob,
                    JobInitiator.Wandering);

                runtimeNpc.BehaviorController.SetNextBehavior(jobBehavior);
              
                // Applied right after being set, so the job behavior takes over in this same tick.
                runtimeNpc.BehaviorController.ApplyNextBehavior();

                return BehaveResult.Success;
            }
        #endregion                       
    }
}
