/*
 * Builds the runtime Behavior for an NPC. Only autonomous descriptions whose settings allow
 * walking get an agent and a behavior tree. Any other input gets an empty Behavior, whose Tick and
 * Initialize do nothing. The tree type depends on whether the NPC's component uses root motion.
 */
using UnityEngine;

namespace Brineria.Game
{
	using Jobs;
	using BRARIMEX;

    using Brineria.Game.AI;
    using AI.Runtime;

    public static class AutonomyBehaviorFactory
	{
		// Returns an empty behavior on failure.
		public static Behavior GetBehavior(BehaviorActionDescription behaviorDescription, RuntimeNpc runtimeNpc)
		{
			var autonomousBehaviorDescription = behaviorDescription as AutonomousBehaviorDescription;
			if (autonomousBehaviorDescription != null)
			{
                // Settings with canWalk false, such as the IdlingBoat and Pet profiles in
                // AutonomyFactory, fall through to the empty behavior.
                if (autonomousBehaviorDescription.behaviorSettings != null &&
                    autonomousBehaviorDescription.behaviorSettings.canWalk)
				{
                    var behavior = new Behavior();

                    // Root-motion NPCs use the Mecanim agent and the interruptible tree; all
                    // others use the default tree. Both cast the agent to
                    // BABrineriaBehaviorCollection_BP.
                    if (runtimeNpc.npcComponent.hasRootMotion)
                    {
                        behavior.agent = new DefaultBehaviorMecanim();
                        behavior.behaviorTree = BLBrineriaBehaviorCollection.InstantiateTree(BLBrineriaBehaviorCollection.TreeType.Agent_Interruptible_BP, behavior.agent as BABrineriaBehaviorCollection_BP);
                    }
                    else
                    {
                        behavior.agent = new DefaultBehavior();
                        behavior.behaviorTree = BLBrineriaBehaviorCollection.InstantiateTree(BLBrineriaBehaviorCollection.TreeType.DefautlNPCBehavior, behavior.agent as BABrineriaBehaviorCollection_BP);
                    }
					return behavior;
				}
			}
			return new Behavior() { empty = true };
		}
	}
}
