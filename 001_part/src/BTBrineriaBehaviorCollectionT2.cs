/*
 * Runs a fishing routine as a behavior tree: eight actions in a fixed sequence, in the order find
 * spot, calculate path, block spot, start movement, move, start fishing, fish, finish fishing.
 * Tick stores the agent and data, then calls Tick0. Tick0 uses idx0 to pick the current step,
 * Tick1 to Tick8. Each step calls TickAgent on the sender tree with an action id. TickAgent runs a
 * registered forward delegate if one is set, otherwise the fishing agent's own Init/Tick method
 * for that action, otherwise the agent's generic Tick. A step returning Running keeps idx0 in
 * place so the next Tick resumes it; Failure, or finishing the last step, resets the whole
 * sequence.
 */
using System;
using Behave.Runtime;

public class BTBrineriaBehaviorCollectionT2 : Tree 
{
	/// <summary>
	/// The AIF, ATF and ARF fields hold optional init, tick and reset delegates, one of each per
	/// action, set through SetInitForward, SetTickForward and SetResetForward. When a field is
	/// null, TickAgent and ResetAgent fall back to the fishing agent's typed methods.
	/// </summary>
	TickForward AIFBlockSpot;
	TickForward ATFBlockSpot;
	ResetForward ARFBlockSpot;
	TickForward AIFCalculatePath;
	TickForward ATFCalculatePath;
	ResetForward ARFCalculatePath;
	TickForward AIFFindSpot;
	TickForward ATFFindSpot;
	ResetForward ARFFindSpot;
	TickForward AIFFinishFishing;
	TickForward ATFFinishFishing;
	ResetForward ARFFinishFishing;
	TickForward AIFFish;
	TickForward ATFFish;
	ResetForward ARFFish;
	TickForward AIFMove;
	TickForward ATFMove;
	ResetForward ARFMove;
	TickForward AIFStartFishing;
	TickForward ATFStartFishing;
	ResetForward ARFStartFishing;
	TickForward AIFStartMovement;
	TickForward ATFStartMovement;
	ResetForward ARFStartMovement;
	/// <summary>
	/// Sets every init flag so each action runs its init step on its first tick. Puts ActiveID and
	/// the last-ticked ids at 38, the same value that TickAgent, ResetAgent and Reset restore
	/// afterwards. When reflectAgent is true, it also looks up forwards on the agent through
	/// ReflectForwards.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT2( IAgent agent, ICollection collection, bool reflectAgent )
	{
		this.init1 = true;
		this.init2 = true;
		this.init3 = true;
		this.init4 = true;
		this.init5 = true;
		this.init6 = true;
		this.init7 = true;
		this.init8 = true;
		Core.Init();
		ActiveCollection = collection; 
		ActiveContext = 5; 
		LastTickedAction = LastTicked = ActiveID = 38; 
		LastTickedDecorator = 39; 
		ActiveComponent = -1; 
		TickInit = TickActive = false; 
		Init( agent );
		if( reflectAgent )
			ReflectForwards( agent );
	}
	internal BTBrineriaBehaviorCollectionT2( IAgent agent, ICollection collection ) : this( agent, collection, true ) { }
	/// <summary>
	/// Passes reflectAgent as false, so no forwards are looked up. TickAgent and ResetAgent then
	/// reach this agent's typed methods through their is-checks.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT2( BABrineriaBehaviorCollection_Fishing agent, ICollection collection ) : this( (IAgent)agent, collection, false ) { }
	/// <summary>
	/// A true flag makes the matching step pass init=true to TickAgent, so that action's init step
	/// runs before its tick. The flag is cleared while the action returns Running and set again
	/// when the action finishes or is reset.
	/// </summary>
	bool init1 = true;
	bool init2 = true;
	bool init3 = true;
	bool init4 = true;
	bool init5 = true;
	bool init6 = true;
	bool init7 = true;
	bool init8 = true;
	/// <summary>
	/// Only calls Core.Init. Unlike the other constructor, it does not call Init, set
	/// ActiveCollection or set the active and last-ticked ids.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT2() : base()
	{
		Core.Init();
	}
	/// <summary>
	/// Holds the same eight action ids that the switch cases in TickAgent, ResetAgent and the
	/// Set*Forward methods accept.
	/// </summary>
	static int[] sa = new int[] { 6, 7, 10, 11, 13, 21, 33, 36 };
	public override Type LibraryActions { get { return typeof( BLBrineriaBehaviorCollection.ActionType ); } }
	public override string Name { get { return "FishingBehavior"; } } 
	public override string ToString() { return Name; }
	/// <summary>
	/// Every id falls into the default case, so ActiveReferenceTree is always cleared.
	/// </summary>
	void SetActiveComponent( int id ) { ActiveComponent = id; switch( id ) {
			default: ActiveReferenceTree = null;
			break; } }
	/// <summary>
	/// TickActive stays true for the whole of Tick0, so a Reset called during the tick is only
	/// recorded in ResetRequest. The deferred reset runs here once the tick has cleared its state.
	/// TickActive must be false before that call, or Reset would defer itself again and never run.
	/// </summary>
	public override BehaveResult Tick( IAgent agent, Tree sender, object data )
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Resources.Time;
		BehaveResult __result__ = Tick0(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		if( ResetRequest )
			Reset( agent, sender, data );
		return __result__;
	}
	/// <summary>
	/// While a tick is in progress, this only sets ResetRequest, and Tick performs the reset when
	/// it finishes. Otherwise it clears the sequence through Reset0 and restores the ids set by the
	/// constructor.
	/// </summary>
	public override void Reset( IAgent agent, Tree sender, object data )
	{
		if( TickActive ) { ResetRequest = true; return; }
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		LastTickedAction = LastTicked = ActiveID = 38; 
		LastTickedDecorator = ActiveID; 
		ActiveContext = 5;
	}
	/// <summary>
	/// Each known id follows the same pattern. When init is true, it runs the init forward or the
	/// agent's Init method first. An init Failure is returned right away and the tick step is
	/// skipped. For example, for id 10 with AIFFindSpot null and a fishing agent,
	/// InitFindSpotAction runs, and if it fails, TickFindSpotAction is never called. If no init
	/// forward is set and the agent is not the fishing type, the result stays Success and only the
	/// tick step runs.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		BehaveResult __result__ = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 6: 	// BlockSpotAction
			if( init )
			{
				if( AIFBlockSpot != null )
					__result__ = AIFBlockSpot( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitBlockSpotAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			// The tick step's result becomes the method's result. The generic Tick on the agent is
			// the last fallback, so it only runs when no forward is set and the agent is not the
			// fishing type.
			if( ATFBlockSpot != null )
				__result__ = ATFBlockSpot( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickBlockSpotAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 7: 	// CalculatePathAction
			if( init )
			{
				if( AIFCalculatePath != null )
					__result__ = AIFCalculatePath( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitCalculatePathAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCalculatePath != null )
				__result__ = ATFCalculatePath( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickCalculatePathAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 10: 	// FindSpotAction
			if( init )
			{
				if( AIFFindSpot != null )
					__result__ = AIFFindSpot( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitFindSpotAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFindSpot != null )
				__result__ = ATFFindSpot( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickFindSpotAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 11: 	// FinishFishingAction
			if( init )
			{
				if( AIFFinishFishing != null )
					__result__ = AIFFinishFishing( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitFinishFishingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFinishFishing != null )
				__result__ = ATFFinishFishing( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickFinishFishingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 13: 	// FishAction
			if( init )
			{
				if( AIFFish != null )
					__result__ = AIFFish( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitFishAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFish != null )
				__result__ = ATFFish( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickFishAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 21: 	// MoveAction
			if( init )
			{
				if( AIFMove != null )
					__result__ = AIFMove( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitMoveAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFMove != null )
				__result__ = ATFMove( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickMoveAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 33: 	// StartFishingAction
			if( init )
			{
				if( AIFStartFishing != null )
					__result__ = AIFStartFishing( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitStartFishingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFStartFishing != null )
				__result__ = ATFStartFishing( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickStartFishingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 36: 	// StartMovementAction
			if( init )
			{
				if( AIFStartMovement != null )
					__result__ = AIFStartMovement( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
					__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).InitStartMovementAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFStartMovement != null )
				__result__ = ATFStartMovement( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				__result__ = ((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).TickStartMovementAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// An id outside the eight cases is logged and fails the calling step, which makes Tick0
		// reset the sequence.
		default:
			Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
			__result__ = BehaveResult.Failure;
			break;
		}
		// Restores the idle id and clears the parameters, so they hold the action's values only
		// while its code is running.
		ActiveID = 38;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
		return __result__;
	}
	/// <summary>
	/// Picks the reset handler in the same order as TickAgent: forward delegate, then the fishing
	/// agent's typed Reset method, then the agent's generic Reset. An unknown id has no case, so
	/// nothing is reset, but the active id and parameters are still restored.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 6: 	// BlockSpotAction
			if( ARFBlockSpot != null )
				ARFBlockSpot( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetBlockSpotAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 7: 	// CalculatePathAction
			if( ARFCalculatePath != null )
				ARFCalculatePath( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetCalculatePathAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 10: 	// FindSpotAction
			if( ARFFindSpot != null )
				ARFFindSpot( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetFindSpotAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 11: 	// FinishFishingAction
			if( ARFFinishFishing != null )
				ARFFinishFishing( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetFinishFishingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 13: 	// FishAction
			if( ARFFish != null )
				ARFFish( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetFishAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 21: 	// MoveAction
			if( ARFMove != null )
				ARFMove( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetMoveAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 33: 	// StartFishingAction
			if( ARFStartFishing != null )
				ARFStartFishing( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetStartFishingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 36: 	// StartMovementAction
			if( ARFStartMovement != null )
				ARFStartMovement( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_Fishing )
				((BABrineriaBehaviorCollection_Fishing)sender.ActiveAgent).ResetStartMovementAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		}
		ActiveID = 38;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}
	/// <summary>
	/// Returns false and changes nothing for an id outside the eight actions. Passing a null
	/// forward clears the field, so TickAgent falls back to the agent's methods again.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id ) {
		case 6: AIFBlockSpot = forward;break;
		case 7: AIFCalculatePath = forward;break;
		case 10: AIFFindSpot = forward;break;
		case 11: AIFFinishFishing = forward;break;
		case 13: AIFFish = forward;break;
		case 21: AIFMove = forward;break;
		case 33: AIFStartFishing = forward;break;
		case 36: AIFStartMovement = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Same id mapping and result as SetInitForward, for the tick delegates.
	/// </summary>
	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id ) {
		case 6: ATFBlockSpot = forward;break;
		case 7: ATFCalculatePath = forward;break;
		case 10: ATFFindSpot = forward;break;
		case 11: ATFFinishFishing = forward;break;
		case 13: ATFFish = forward;break;
		case 21: ATFMove = forward;break;
		case 33: ATFStartFishing = forward;break;
		case 36: ATFStartMovement = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Same id mapping and result as SetInitForward, for the reset delegates.
	/// </summary>
	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id ) {
		case 6: ARFBlockSpot = forward;break;
		case 7: ARFCalculatePath = forward;break;
		case 10: ARFFindSpot = forward;break;
		case 11: ARFFinishFishing = forward;break;
		case 13: ARFFish = forward;break;
		case 21: ARFMove = forward;break;
		case 33: ARFStartFishing = forward;break;
		case 36: ARFStartMovement = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// A null target is ignored. Otherwise each action id is passed to the base overload with its
	/// action name.
	/// </summary>
	public override void ReflectForwards( object target )
	{
		if( target == null )
			return;
		base.ReflectForwards( target, 6, "BlockSpotAction" );
		base.ReflectForwards( target, 7, "CalculatePathAction" );
		base.ReflectForwards( target, 10, "FindSpotAction" );
		base.ReflectForwards( target, 11, "FinishFishingAction" );
		base.ReflectForwards( target, 13, "FishAction" );
		base.ReflectForwards( target, 21, "MoveAction" );
		base.ReflectForwards( target, 33, "StartFishingAction" );
		base.ReflectForwards( target, 36, "StartMovementAction" );
	}
	//--- sequence
	BehaveResult Tick0( Tree sender )
	{
		rst0 = true;
		SetActiveComponent(0);
		BehaveResult __result__;
		switch( idx0 ) { 
		case 0:	// FindSpotAction
			__result__ = Tick1(sender);
			break;
		case 1:	// CalculatePathAction
			__result__ = Tick2(sender);
			break;
		case 2:	// BlockSpotAction
			__result__ = Tick3(sender);
			break;
		case 3:	// StartMovementAction
			__result__ = Tick4(sender);
			break;
		case 4:	// MoveAction
			__result__ = Tick5(sender);
			break;
		case 5:	// StartFishingAction
			__result__ = Tick6(sender);
			break;
		case 6:	// FishAction
			__result__ = Tick7(sender);
			break;
		case 7:	// FinishFishingAction
			__result__ = Tick8(sender);
			break;
		// An idx0 outside 0 to 7 resets the sequence and reports Success without ticking any
		// action.
		default:
			Reset0(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// Only when the eighth step, FinishFishingAction, succeeds does idx0 reach 8. The sequence
		// then resets and returns Success.
		case BehaveResult.Success: if( ++idx0 >= 8 ) { Reset0(sender); return BehaveResult.Success; } break;
		// Any failing step aborts the whole sequence, and the next Tick starts again from
		// FindSpotAction.
		case BehaveResult.Failure: Reset0(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	/// <summary>
	/// The rst0 guard makes repeated resets no-ops until the sequence is ticked again. Each step's
	/// Reset is called, including steps not reached, but their own rst guards skip any that were
	/// never ticked.
	/// </summary>
	void Reset0( Tree sender )
	{
		if( !rst0 )
			return;
		idx0 = 0;
		Reset1(sender);
		Reset2(sender);
		Reset3(sender);
		Reset4(sender);
		Reset5(sender);
		Reset6(sender);
		Reset7(sender);
		Reset8(sender);
		rst0 = false;
	}
	/// <summary>
	/// idx0 is the index of the step to tick next. It is kept across Tick calls while a step is
	/// Running.
	/// </summary>
	int idx0;
	bool rst0;
	//--- agent FindSpotAction
	BehaveResult Tick1( Tree sender )
	{
		rst1 = true;
		SetActiveComponent(1);
		BehaveResult __result__ = sender.TickAgent( 10, init1, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 10;
		init1 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset1(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// The rst1 guard means ResetAgent for id 10 runs at most once per tick of this step. Without
	/// it, Reset0 would reset actions that never started.
	/// </summary>
	void Reset1( Tree sender )
	{
		if( !rst1 )
			return;
		init1 = true;
		sender.ResetAgent( 10, sender, string.Empty, 0.0f );
		rst1 = false;
	}
	bool rst1;
	//--- agent CalculatePathAction
	BehaveResult Tick2( Tree sender )
	{
		rst2 = true;
		SetActiveComponent(2);
		BehaveResult __result__ = sender.TickAgent( 7, init2, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 7;
		init2 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset2(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset2(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Runs ResetAgent for id 7 only if this step has been ticked since its last reset.
	/// </summary>
	void Reset2( Tree sender )
	{
		if( !rst2 )
			return;
		init2 = true;
		sender.ResetAgent( 7, sender, string.Empty, 0.0f );
		rst2 = false;
	}
	bool rst2;
	//--- agent BlockSpotAction
	BehaveResult Tick3( Tree sender )
	{
		rst3 = true;
		SetActiveComponent(3);
		BehaveResult __result__ = sender.TickAgent( 6, init3, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 6;
		init3 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset3(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset3(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init3 and resets id 6, guarded by rst3 like the other steps.
	/// </summary>
	void Reset3( Tree sender )
	{
		if( !rst3 )
			return;
		init3 = true;
		sender.ResetAgent( 6, sender, string.Empty, 0.0f );
		rst3 = false;
	}
	bool rst3;
	//--- agent StartMovementAction
	BehaveResult Tick4( Tree sender )
	{
		rst4 = true;
		SetActiveComponent(4);
		BehaveResult __result__ = sender.TickAgent( 36, init4, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 36;
		init4 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset4(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset4(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init4 and resets id 36 when rst4 shows it was ticked.
	/// </summary>
	void Reset4( Tree sender )
	{
		if( !rst4 )
			return;
		init4 = true;
		sender.ResetAgent( 36, sender, string.Empty, 0.0f );
		rst4 = false;
	}
	bool rst4;
	//--- agent MoveAction
	BehaveResult Tick5( Tree sender )
	{
		rst5 = true;
		SetActiveComponent(5);
		BehaveResult __result__ = sender.TickAgent( 21, init5, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 21;
		init5 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset5(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset5(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init5 and resets id 21 when rst5 is set.
	/// </summary>
	void Reset5( Tree sender )
	{
		if( !rst5 )
			return;
		init5 = true;
		sender.ResetAgent( 21, sender, string.Empty, 0.0f );
		rst5 = false;
	}
	bool rst5;
	//--- agent StartFishingAction
	BehaveResult Tick6( Tree sender )
	{
		rst6 = true;
		SetActiveComponent(6);
		BehaveResult __result__ = sender.TickAgent( 33, init6, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 33;
		init6 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset6(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset6(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init6 and resets id 33 when rst6 is set.
	/// </summary>
	void Reset6( Tree sender )
	{
		if( !rst6 )
			return;
		init6 = true;
		sender.ResetAgent( 33, sender, string.Empty, 0.0f );
		rst6 = false;
	}
	bool rst6;
	//--- agent FishAction
	BehaveResult Tick7( Tree sender )
	{
		rst7 = true;
		SetActiveComponent(7);
		BehaveResult __result__ = sender.TickAgent( 13, init7, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 13;
		init7 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset7(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset7(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init7 and resets id 13 when rst7 is set.
	/// </summary>
	void Reset7( Tree sender )
	{
		if( !rst7 )
			return;
		init7 = true;
		sender.ResetAgent( 13, sender, string.Empty, 0.0f );
		rst7 = false;
	}
	bool rst7;
	//--- agent FinishFishingAction
	BehaveResult Tick8( Tree sender )
	{
		rst8 = true;
		SetActiveComponent(8);
		BehaveResult __result__ = sender.TickAgent( 11, init8, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 11;
		init8 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset8(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset8(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	/// <summary>
	/// Re-arms init8 and resets id 11 when rst8 is set. It runs after each completion and from
	/// Reset0.
	/// </summary>
	void Reset8( Tree sender )
	{
		if( !rst8 )
			return;
		init8 = true;
		sender.ResetAgent( 11, sender, string.Empty, 0.0f );
		rst8 = false;
	}
	bool rst8;
}
