/*
 * Fake-flow state for fishing. Tick forwards to an optional Behavior, and Initialize puts the NPC
 * on its NavMeshAgent at the outfit's walk speed. Deinitialize releases the fish effect when the
 * behavior's agent is a FishingBehavior holding one. The base constructor used here leaves the
 * target null.
 */
using UnityEngine;

namespace Brineria.Game
{
    using AI.Runtime;

    public class FishingBehaviorDescription : FakeFlowBehaviorDescription
    {
        public Behavior behavior;

        [HideInInspector]
        public RuntimeNpc runtimeNpc;

        public FishingBehaviorDescription(RuntimeNpc runtimeNpc)
        {
            this.runtimeNpc = runtimeNpc;
        }

        public override void Tick()
        {
            base.Tick();

            if (behavior != null)
            {
                behavior.Tick();
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            runtimeNpc.navMeshAgent.enabled = true;
            runtimeNpc.navMeshAgent.speed = runtimeNpc.npcViewSettings.outfitEntity.walkSpeed;
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            if (behavior != null)
            {
                var beh = behavior.agent as FishingBehavior;
                if (beh != null && beh.fishFx != null)
                {
                    beh.fishFx.Release();
                }
            }
        }
    }
}
