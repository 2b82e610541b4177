/*
 * Pet state that keeps the pet in place with its NavMeshAgent and colliders off. It ticks the
 * behavior set through SetBehavior, and plays a fire-and-forget look_around animation whenever
 * LookAroundTimer allows. Initialize replaces the base setup entirely.
 */
using Promises;
using UnityEngine;

namespace Brineria.Game {
    using AI;
    using AI.Runtime;
    using BRARIMEX.Data;

    public class PetBehaviorDescription : AutonomousBehaviorDescription {

        public ISpawnPoint assignedSpawnPoint;

        LookAroundTimer lookAroundTimer;

        public PetBehaviorDescription(RuntimeNpc runtimeNpc) : base(runtimeNpc)
        {
        }

        public override void Initialize()
        {
            runtimeNpc.navMeshAgent.enabled = false;
            var colliders = runtimeNpc.GameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
                colliders[i].enabled = false;
            lookAroundTimer = new LookAroundTimer();
        }

        public override void Tick()
        {
            base.Tick();
            // The first tick already triggers a look-around, because the timer starts at -1.
            if (lookAroundTimer.CanLookAround())
            {
                runtimeNpc.animationPlayer.Play(new MecanimPlaybackParams()
                {
                    actionType = "look_around",
                    fireAndForget = true
                }).AsPromise();
            }
        }
    }
}
