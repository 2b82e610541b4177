/*
 * Drives an NPC's autonomous wandering as Behave tree leaf actions, moving with a precomputed
 * NavMeshPath and playing Mecanim animations. Initialize must run first: it stores the NPC and
 * description, loads candidate points, seeds the speed buffer and subscribes the
 * "navigation_collider" child to trigger-enter collision reporting. Pathfinding keeps candidates
 * 10 to 30 units away on cells with no building and computes a path into nextPath.
 * TickSetPathAction applies that path. TickIsTravelingAction clears it on arrival so a new one is
 * computed. Idling is rate-limited by a 15-second cooldown and ends when a look-around animation
 * hands back to the idle state. A five-sample displacement buffer and a check of the gap between
 * the transform and the agent give the tree conditions for whether the NPC is really moving.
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
    public class DefaultBehaviorMecanim : BABrineriaBehaviorCollection_BP, IBehaviorAgent
    {
        /// <summary>
        /// Serves as the outer distance bound in CanUseDestination and also as the draw cap of the
        /// pathfinding loop.
        /// </summary>
        const int MAX_DISTANCE_PER_ITERATION = 30;
        /// <summary>
        /// Candidates at or within this distance of the NPC are rejected.
        /// </summary>
        const int MIN_DISTANCE_PER_ITERATION = 10;

        /// <summary>
        /// Largest allowed gap, in world units, between the transform and the agent's simulated
        /// position.
        /// </summary>
        const float MAX_SIMULATION_DELTA = 1.5f;
        /// <summary>
        /// Cooldown in seconds between the start of one idle and the next allowed idle.
        /// </summary>
        const float IDLE_TIME_DELAY = 15;

        [HideInInspector]
        public AutonomousBehaviorDescription description;

        public float idleTime = 5f; // How long the idle pose last.

        public Vector3? nextDestination;

        public float distanceToNext;

        public List<Vector3> PossibleDesinations;

        public RuntimeJob scheduledJob;

        public RuntimeNpc runtimeNpc;

        private IPromise resumingIdle;

        /// <summary>
        /// Reused across searches. Null means no path is ready, and arrival resets it to null.
        /// </summary>
        private NavMeshPath nextPath;

        /// <summary>
        /// Resolves when the current idle should end.
        /// </summary>
        private IPromise idleFinishing;

        /// <summary>
        /// Per-tick displacement magnitudes, oldest first. ResetSpeedCheck sets it to five entries.
        /// </summary>
        public float[] velocityBuffer;

        /// <summary>
        /// Time.time before which no new idle may start.
        /// </summary>
        private float timeCanIdle;

        /// <summary>
        /// Position at the previous speed check. ResetSpeedCheck leaves it unchanged.
        /// </summary>
        private Vector3 lastPosition;


        /// <summary>
        /// The speed buffer and collider hookup run only when the NPC has a GameObject.
        /// </summary>
        public void Initialize(RuntimeNpc npc, object settings)
        {
            description = settings as AutonomousBehaviorDescription;

            runtimeNpc = npc;

            PossibleDesinations = NpcCityManager.RecalculatePossibleDestinations();

            var obj = runtimeNpc.GameObject;

            if (obj != null)
            {


                var navCollider = obj.transform.FindChild("navigation_collider");

                // Seeding with large values makes the early speed checks pass before real samples
                // fill the buffer.
                ResetSpeedCheck();

               

                if (navCollider != null)
                {
                    var rCollider = RemoteComponents.RequireRemoteComponent<RemoteComponent>(navCollider.gameObject);
                    rCollider.RemoteEvents.RequirePhysics();

                    // Register the current collider in the collision system.
                    RemoteEventSystem.Subscribe(RemoteEventInfo.TriggerEnter(
                        rCollider, RemoteEventsOnTriggerEnter));
                }


            }

          
           
        }

        private void RemoteEventsOnTriggerEnter(GameObject gameObject, Collider collider)
        {

            var attachedRigidBody = collider.transform.root.gameObject;

            var otherRunTimeNPC = NpcManager.Mono.GetAllRuntimeNpcs().FirstOrDefault(x => x.GameObject == attachedRigidBody);

            if (otherRunTimeNPC == null)
                return;

            CollisionManager.Mono.RegisterCollision(runtimeNpc, otherRunTimeNPC);
        }

        #region Wandering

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
            return AutonomousBehaviorDescription.CanStop ? BehaveResult.Success : BehaveResult.Failure;
        }


        public override BehaveResult TickShouldIdleAction(Behave.Runtime.Tree sender)
        {
            var stop = UnityEngine.Random.value < .2f;

            // Idling needs both the 20% roll and an expired cooldown.
            stop &= timeCanIdle < Time.time;

            return stop ? BehaveResult.Success : BehaveResult.Failure;
        }


        public override BehaveResult TickStartIdleAction(Behave.Runtime.Tree sender)
        {
            
            // For example, an idle started at time 40 blocks the next one until 55.
            timeCanIdle = Time.time + IDLE_TIME_DELAY;

            var fEuler = runtimeNpc.npcViewSettings.outfitEntity.idleEuler;

            // The agent's own rotation is turned off so it does not fight the turn to the idle
            // angle. TickSetPathAction turns it back on.
            runtimeNpc.navMeshAgent.updateRotation = false;

            runtimeNpc.GameObject.transform.SetHorizontalEuler(fEuler, 0.3f).AsPromise();

            // If the player returns no parameters for "look_around", the idle just lasts 5
            // seconds. Otherwise the animation plays and the idle ends when the animator begins a
            // transition into "idle".
            var playParams = runtimeNpc.animationPlayer.ForceNext("look_around");
            if(playParams == null)
            {
                idleFinishing = PromiseHelpers.Delay(5f);
            }
            else
            {
                runtimeNpc.animationPlayer.Play(
                new MecanimPlaybackParams()
                {
                    actionType = "look_around",
                }).AsPromise();

                idleFinishing = AnimatorStateTracker.Get(runtimeNpc.GameObject)
                                                    .WaitForTransitionStart("idle");
            }


            return BehaveResult.Success;
        }

        public override BehaveResult TickInIdleAction(Behave.Runtime.Tree sender)
        {
            // Stays Active until idleFinishing resolves. It then clears it and returns Failure.
            if (!idleFinishing.IsResolved())
                return BehaveResult.Active;

            idleFinishing = null;

            return BehaveResult.Failure;
        }

        public override BehaveResult TickFinishIdleAction(Behave.Runtime.Tree sender)
        {
           
            return BehaveResult.Failure;
        }

        public override BehaveResult TickSpeedAllowsMovementAction(Behave.Runtime.Tree sender)
        {
            return Math.Abs(runtimeNpc.npcViewSettings.outfitEntity.walkSpeed) > .1f ? BehaveResult.Success : BehaveResult.Failure;
        }

        public override BehaveResult TickHasNoPathAction(Behave.Runtime.Tree sender)
        {
            // Succeeds when a path is already stored, and fails when nextPath is null.
            return nextPath == null ? BehaveResult.Failure : BehaveResult.Success;
        }
        /// <summary>
        /// Draws up to 31 random filtered candidates. Each one is snapped to the navmesh within 0.5
        /// units on area mask 1, and a path is then computed from the agent's nextPosition over its
        /// own areaMask. Failure is never returned: with nothing found it returns Active, and the
        /// search repeats on the next tick.
        /// </summary>
        public override BehaveResult TickPathfindAction(Behave.Runtime.Tree sender)
        {


            bool found = false;

            var navMeshTraversal = runtimeNpc.navMeshAgent.areaMask;

            NavMeshHit tNavHit;
            tNavHit = new NavMeshHit();

            // We try 30 iterations, we still could fail if we don't find a sample on the navmesh.
            var iter = 0;

            var possibleDestinations = DynamicArray<Vector3>.Lazy.Get();


            
            // Filter out the unavailable possible destinations.
            for (var i = 0; i < PossibleDesinations.Count; i++)
            {
                var x = PossibleDesinations[i];

                if (CanUseDestination(x))
                    possibleDestinations.Add(x);
            }

            while (!found && iter <= MAX_DISTANCE_PER_ITERATION)
            {
                ++iter;
                var candidate = possibleDestinations.Random();

                found = NavMesh.SamplePosition(candidate, out tNavHit, 0.5f, 1);

                if (found)
                {
                    nextDestination = tNavHit.position;
                
                    // Set up the path now.
                    if (nextPath == null)
                        nextPath = new NavMeshPath();


                   // found takes the CalculatePath result, so a point that sampled well but gave
                   // no path keeps the loop drawing.
                   found = NavMesh.CalculatePath(runtimeNpc.navMeshAgent.nextPosition, nextDestination.Value, navMeshTraversal, nextPath);
                        

                                     
                }
               
            }
            DynamicArray<Vector3>.Lazy.Return(ref possibleDestinations);
            // The pooled array is returned before either result.
            return found ? BehaveResult.Success : BehaveResult.Active;
        }

        /// <summary>
        /// Keeps only points in a ring around the NPC with no confirmed building on their cell. For
        /// example, points 25 units away pass, while points 8 or 35 units away are rejected.
        /// </summary>
        bool CanUseDestination(Vector3 x)
        {
            var thisPos = runtimeNpc.GameObject.transform.position;
            var destinationCheckDistance = (x-thisPos).magnitude;

            if (destinationCheckDistance > MAX_DISTANCE_PER_ITERATION)
            {
                return false;
            }

            if (destinationCheckDistance <= MIN_DISTANCE_PER_ITERATION)
            {
                return false;
            }

            var allTakenCells = GridCellManager.Mono.confirmedBuildings;

            // With no building map at all, every point in the ring counts as usable.
            if (allTakenCells == null)
            {
                return true;
            }

            IPlacingBuilding pb;
            var cellKey = GridCell.FromPosition(x);
            if (!allTakenCells.TryGetValue(cellKey, out pb))
            {
                return true;
            }
            // A cell key that is present but holds null still counts as free.
            if (pb != null)
            {
                return false;
            }

            return true;
        }

        public override BehaveResult TickSetPathAction(Behave.Runtime.Tree sender)
        {
            runtimeNpc.navMeshAgent.SetPath(nextPath);
            runtimeNpc.navMeshAgent.updateRotation = true;
            // The final value left on the animator is AlwaysAnimate.
            runtimeNpc.animationPlayer.AnimatorComponent.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            runtimeNpc.animationPlayer.AnimatorComponent.cullingMode = AnimatorCullingMode.AlwaysAnimate;


            return BehaveResult.Success;
        }

        public override BehaveResult TickGoingToNextAction(Behave.Runtime.Tree sender)
        {
            // Unlike the non-Mecanim version, this does not check hasPath first.
            if (runtimeNpc.navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete)
                return BehaveResult.Active;


            nextDestination = null;

            return BehaveResult.Failure;
        }


        public override BehaveResult TickWanderingNoInterruptionAction(Behave.Runtime.Tree sender)
        {
            return description.interruptWandering ? BehaveResult.Failure : BehaveResult.Success;
        }

        public override BehaveResult TickIsTravelingAction(Behave.Runtime.Tree sender)
        {
            // Arrival is when remaining distance drops below the agent's stopping distance.
            // Clearing nextPath makes TickHasNoPathAction fail, which leads the tree back to
            // pathfinding.
            if ((runtimeNpc.navMeshAgent.remainingDistance < runtimeNpc.navMeshAgent.stoppingDistance))
            {
                // We fail so that in init state we get the new path.
                nextDestination = null;
                nextPath = null;
                return BehaveResult.Failure;
            }
         
            return BehaveResult.Success;
        }


 

        /// <summary>
        /// Shifts the buffer one slot toward the front and appends this tick's displacement. The
        /// sample is not divided by frame time, so it measures distance per tick.
        /// </summary>
        public override BehaveResult TickMovementSpeedCheckAction(Behave.Runtime.Tree sender)
        {
            for (int i = 1; i < velocityBuffer.Length; i++)
            {
                velocityBuffer[i - 1] = velocityBuffer[i];
            }

            velocityBuffer[velocityBuffer.Length - 1] = (runtimeNpc.GameObject.transform.position - lastPosition).magnitude;

            lastPosition = runtimeNpc.GameObject.transform.position;

            // A failed check refills the buffer with 1000s. The next four checks then average at
            // least 800 and pass, so Failure can recur at most every fifth tick.
            var shouldAnimate = TestSpeedCheck();
            if (!shouldAnimate)
            {
                ResetSpeedCheck();
            }

            return shouldAnimate ? BehaveResult.Success : BehaveResult.Failure;
        }

        public override BehaveResult TickSimulationDeltaNotExceededAction(Behave.Runtime.Tree sender)
        {
            // Measures how far the transform has drifted from the agent's simulated position. For
            // example, a 2-unit gap exceeds 1.5 and fails.
            var vectorDelta = runtimeNpc.GameObject.transform.position - runtimeNpc.navMeshAgent.nextPosition;

            var resultDelta = Vector3.Magnitude(vectorDelta);

            var exceedsMaxDelta = resultDelta > MAX_SIMULATION_DELTA;

            return exceedsMaxDelta ? BehaveResult.Failure : BehaveResult.Success;
        }

        protected void ResetSpeedCheck()
        {
            velocityBuffer = new float[5];
            for (int i = 0; i < 5; i++)
            {
                velocityBuffer[i] = 1000;
            }
        }

        /// <summary>
        /// Returns true when the mean displacement of the five samples is at least 0.01 per tick.
        /// </summary>
        protected bool TestSpeedCheck()
        {
            float avgVelocity = 0;
            foreach (var velo in velocityBuffer)
            {
                avgVelocity += velo;
            }

            avgVelocity /= velocityBuffer.Length;

            var shouldUseMecanim = avgVelocity >= .01f;

            return shouldUseMecanim;

        }

        

        #endregion

       
    }
}
