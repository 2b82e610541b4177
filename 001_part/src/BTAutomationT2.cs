/*
 * Runs a behaviour tree that starts a contract. A root sequence first runs the plant action and
 * then ticks a separate BTAutomationT4 instance as a sub-tree, and it succeeds only when both
 * succeed. Tick and Reset enter at Tick1 and Reset1. The rst flags record which nodes were ticked
 * since their last reset, and rst2 also tells the sequence that the sub-tree is in progress. The
 * plant leaf goes through sender.TickAgent and sender.ResetAgent, while the sub-tree is ticked and
 * reset with the sender's agent and data.
 */
using System;
using System.Collections.Generic;
using Behave.Runtime;

public class BTAutomationT2 : Tree 
{
	/// <summary>
	/// Init, tick and reset forwards for each action id. A null forward makes TickAgent and
	/// ResetAgent fall back to the agent.
	/// </summary>
	TickForward AIFPlant;
	TickForward ATFPlant;
	ResetForward ARFPlant;
	TickForward AIFSelectVTStartContract;
	TickForward ATFSelectVTStartContract;
	ResetForward ARFSelectVTStartContract;
	TickForward AIFTestStartContract;
	TickForward ATFTestStartContract;
	ResetForward ARFTestStartContract;
	/// <summary>
	/// Sets the idle state (ActiveID 81, context 22, decorator 82) and gives this instance a new
	/// sub-tree, then binds the agent and, when reflectAgent is true, reflects forwards from it.
	/// </summary>
	internal BTAutomationT2( IAgent agent, ICollection collection, bool reflectAgent )
	{
		this.init0 = true;
		this.ref2 = new BTAutomationT4();
		Core.Init();
		ActiveCollection = collection; 
		ActiveContext = 22; 
		LastTickedAction = LastTicked = ActiveID = 81; 
		LastTickedDecorator = 82; 
		ActiveComponent = -1; 
		TickInit = TickActive = false; 
		Init( agent );
		if( reflectAgent )
			ReflectForwards( agent );
	}
	internal BTAutomationT2( IAgent agent, ICollection collection ) : this( agent, collection, true ) { }
	/// <summary>
	/// A BAAutomation_BLAutomation agent skips reflection; its typed methods are still reached
	/// through the type checks in TickAgent and ResetAgent.
	/// </summary>
	internal BTAutomationT2( BAAutomation_BLAutomation agent, ICollection collection ) : this( (IAgent)agent, collection, false ) { }
	bool init0 = true;
	/// <summary>
	/// Sub-tree ticked by Tick2 and reset by Reset2. Each instance holds its own, so sub-tree
	/// progress is not shared between trees.
	/// </summary>
	BTAutomationT4 ref2 = new BTAutomationT4();
	internal BTAutomationT2() : base()
	{
		Core.Init();
	}
	/// <summary>
	/// Action ids that have cases in TickAgent and ResetAgent.
	/// </summary>
	static int[] sa = new int[] { 51, 73, 79 };
	public override Type LibraryActions { get { return typeof( BLAutomation.ActionType ); } }
	public override string Name { get { return "StartContract"; } } 
	public override string ToString() { return Name; }
	/// <summary>
	/// While the reference node (component 2) is active, ActiveReferenceTree points at the
	/// sub-tree; every other component clears it.
	/// </summary>
	void SetActiveComponent( int id ) { ActiveComponent = id; switch( id ) {
			case 2: ActiveReferenceTree = ref2; break;
			default: ActiveReferenceTree = null;
			break; } }
	/// <summary>
	/// Enters at the sequence Tick1, and Tick0 is reached only through it. A Reset called while
	/// TickActive is set is held and run here after the tick.
	/// </summary>
	public override BehaveResult Tick( IAgent agent, Tree sender, object data )
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Resources.Time;
		BehaveResult __result__ = Tick1(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		if( ResetRequest )
			Reset( agent, sender, data );
		return __result__;
	}
	/// <summary>
	/// When called mid-tick, only sets ResetRequest. Otherwise it resets from the sequence down
	/// with agent and data set during the reset calls, then restores the idle ids and context.
	/// </summary>
	public override void Reset( IAgent agent, Tree sender, object data )
	{
		if( TickActive ) { ResetRequest = true; return; }
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset1(sender);
		ActiveData = null;
		ActiveAgent = null;
		LastTickedAction = LastTicked = ActiveID = 81; 
		LastTickedDecorator = ActiveID; 
		ActiveContext = 22;
	}
	/// <summary>
	/// Of the three ids, this class's own nodes tick only 51, from Tick0; 73 and 79 are handled for
	/// any caller that passes them in. On an init tick, a Failure from the Init step skips the Tick
	/// step and returns Failure.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		BehaveResult __result__ = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 51: 	// PlantAction (OQuad_5_4_2)
			if( init )
			{
				if( AIFPlant != null )
					__result__ = AIFPlant( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitPlantAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFPlant != null )
				__result__ = ATFPlant( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickPlantAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 73: 	// SelectVTStartContractAction (6_4_1_2)
			if( init )
			{
				if( AIFSelectVTStartContract != null )
					__result__ = AIFSelectVTStartContract( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectVTStartContractAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSelectVTStartContract != null )
				__result__ = ATFSelectVTStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectVTStartContractAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 79: 	// TestStartContractAction (6_4_1_2_3)
			if( init )
			{
				if( AIFTestStartContract != null )
					__result__ = AIFTestStartContract( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitTestStartContractAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFTestStartContract != null )
				__result__ = ATFTestStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickTestStartContractAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		default:
			Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
			__result__ = BehaveResult.Failure;
			break;
		}
		// Back to the idle id, with the parameters cleared.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
		return __result__;
	}
	/// <summary>
	/// An id without a case is ignored apart from restoring the idle state.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 51: 	// PlantAction (OQuad_5_4_2)
			if( ARFPlant != null )
				ARFPlant( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetPlantAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 73: 	// SelectVTStartContractAction (6_4_1_2)
			if( ARFSelectVTStartContract != null )
				ARFSelectVTStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTStartContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 79: 	// TestStartContractAction (6_4_1_2_3)
			if( ARFTestStartContract != null )
				ARFTestStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetTestStartContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		}
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}
	/// <summary>
	/// Unknown ids return false and store nothing; the tick and reset setters follow the same rule.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id ) {
		case 51: AIFPlant = forward;break;
		case 73: AIFSelectVTStartContract = forward;break;
		case 79: AIFTestStartContract = forward;break;
		default: return false;
		}
		return true;
	}
	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id ) {
		case 51: ATFPlant = forward;break;
		case 73: ATFSelectVTStartContract = forward;break;
		case 79: ATFTestStartContract = forward;break;
		default: return false;
		}
		return true;
	}
	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id ) {
		case 51: ARFPlant = forward;break;
		case 73: ARFSelectVTStartContract = forward;break;
		case 79: ARFTestStartContract = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// With a null target nothing is reflected; otherwise each action is looked up by its name.
	/// </summary>
	public override void ReflectForwards( object target )
	{
		if( target == null )
			return;
		base.ReflectForwards( target, 51, "PlantAction" );
		base.ReflectForwards( target, 73, "SelectVTStartContractAction" );
		base.ReflectForwards( target, 79, "TestStartContractAction" );
	}
	//--- agent 6_4_0_2
	BehaveResult Tick0( Tree sender )
	{
		// Plant leaf: init0 is false only while the action is Running, so its Init step runs once
		// per attempt. Success or Failure resets the leaf and restores init0.
		rst0 = true;
		SetActiveComponent(0);
		BehaveResult __result__ = sender.TickAgent( 51, init0, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 51;
		init0 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset0(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset0( Tree sender )
	{
		if( !rst0 )
			return;
		init0 = true;
		sender.ResetAgent( 51, sender, string.Empty, 0.0f );
		rst0 = false;
	}
	bool rst0;
	//--- sequence 6_4_1
	BehaveResult Tick1( Tree sender )
	{
		// Both children can finish within one tick: when Plant succeeds, the sub-tree is ticked
		// straight away. If Plant returns Running, rst2 is still false on the next tick, so Plant
		// is ticked again with init0 false. A Failure from either child resets the whole sequence.
		rst1 = true;
		SetActiveComponent(1);
		// rst2 stays set while the sub-tree is in progress, so a tick on which it was Running
		// resumes the sub-tree without running PlantAction again.
		if( !rst2 )
		switch( Tick0(sender) )
		{ 
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: return BehaveResult.Running;
		}

		switch( Tick2(sender) )
		{
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: return BehaveResult.Running;
		}

		// Clears the flags of both children so that the next tick starts again from Plant.
		Reset1(sender); 
		return BehaveResult.Success;
	}
	void Reset1( Tree sender )
	{
		if( !rst1 )
			return;
		// Reset0 does nothing if Plant already reset itself after finishing.
		Reset0(sender);
		Reset2(sender);
		rst1 = false;
	}
	bool rst1;
	//--- reference 6_4_1_2
	BehaveResult Tick2( Tree sender )
	{
		// The sub-tree receives the sender's agent and data, with sender passed on as its own
		// sender; Running leaves rst2 set for the next tick.
		rst2 = true;
		SetActiveComponent(2);
		switch( ref2.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset2(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset2(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset2( Tree sender )
	{
		// Resets the sub-tree only if it was ticked since the last reset, passing it the sender's
		// agent and data.
		if( !rst2 )
			return;
		ref2.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst2 = false;
	}
	bool rst2;
}
