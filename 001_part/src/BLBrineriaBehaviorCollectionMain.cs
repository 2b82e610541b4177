/*
 * Creates a behaviour tree for an agent from a TreeType value, choosing the tree class by the
 * agent's base type. A BP agent gets the default NPC tree or the interruptible tree, and a fishing
 * agent gets the fishing tree. Every other pairing returns null. ActionType numbers the actions of
 * both agent bases.
 */
using Behave.Runtime;

public class BLBrineriaBehaviorCollection {
	#region enums
	/// <summary>
	/// This is the alphabetical union of the action names from both agent bases, numbered from 6.
	/// Unknown comes last at 38.
	/// </summary>
	public enum ActionType {
		BlockSpot = 6,
		CalculatePath = 7,
		ContinueIdling = 8,
		FindJobWaypoint = 9,
		FindSpot = 10,
		FinishFishing = 11,
		FinishIdle = 12,
		Fish = 13,
		GlobalBlockAllows = 14,
		GoingToNext = 15,
		HasNoPath = 16,
		IdleForced = 17,
		IdleNoInterrupt = 18,
		InIdle = 19,
		IsTraveling = 20,
		Move = 21,
		MovementSpeedCheck = 22,
		Navigate = 23,
		Pathfind = 24,
		Pathfinding = 25,
		PreparePath = 26,
		SetNavigation = 27,
		SetPath = 28,
		ShouldDoJob = 29,
		ShouldIdle = 30,
		SimulationDeltaNotExceeded = 31,
		SpeedAllowsMovement = 32,
		StartFishing = 33,
		StartIdle = 34,
		StartJob = 35,
		StartMovement = 36,
		WanderingNoInterruption = 37,
		Unknown = 38
	}

	/// <summary>
	/// DefautlNPCBehavior and Agent_Interruptible_BP need a BP agent, and FishingBehavior needs a
	/// fishing agent. Unknown builds nothing with either agent type.
	/// </summary>
	public enum TreeType {
		DefautlNPCBehavior = 1,
		Agent_Interruptible_BP = 2,
		FishingBehavior = 3,
		Unknown = 4
	}
	#endregion

	/// <summary>
	/// This overload builds the tree with a null collection.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, BABrineriaBehaviorCollection_BP agent) {
		return InstantiateTree(treeType, agent, null);
	}
	/// <summary>
	/// It returns null instead of throwing for FishingBehavior or Unknown, so callers must check
	/// the result before ticking it.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, BABrineriaBehaviorCollection_BP agent, ICollection collection) {
		switch (treeType) {
		case TreeType.DefautlNPCBehavior:
			return new BTBrineriaBehaviorCollectionT0(agent, collection);
		case TreeType.Agent_Interruptible_BP:
			return new BTBrineriaBehaviorCollectionT1(agent, collection);
		default:
			return null;
		}
	}
	public static Tree InstantiateTree(TreeType treeType, BABrineriaBehaviorCollection_Fishing agent) {
		return InstantiateTree(treeType, agent, null);
	}
	/// <summary>
	/// Only FishingBehavior builds a tree for this agent type. Passing DefautlNPCBehavior here
	/// yields null even though that tree exists for the BP agent.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, BABrineriaBehaviorCollection_Fishing agent, ICollection collection) {
		switch (treeType) {
		case TreeType.FishingBehavior:
			return new BTBrineriaBehaviorCollectionT2(agent, collection);
		default:
			return null;
		}
	}
}
