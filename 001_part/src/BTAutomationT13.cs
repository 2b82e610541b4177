/*
 * Runs a behaviour tree for unlocking territory. A root selector first tries a sequence that finds
 * a territory and then unlocks it; if that sequence fails, the selector falls back to calculating
 * a territory lacking resources. Tick and Reset drive the node methods Tick0 to Tick4 and Reset0
 * to Reset4, which keep their progress in idx and rst fields between calls. Leaf nodes go through
 * sender.TickAgent and sender.ResetAgent, which choose, by action id, a forward delegate, a
 * BAAutomation_BLAutomation method or the agent's generic Tick or Reset. A Reset requested during
 * a tick is held until that tick ends.
 */
using System;
using System.Collections.Generic;
using Behave.Runtime;

public class BTAutomationT13 : Tree 
{
	/// <summary>
	/// Forward delegates for each action: the AIF one runs on an action's init tick, ATF on every
	/// tick and ARF on reset. Each is null until set through SetInitForward, SetTickForward,
	/// SetResetForward or ReflectForwards, and a null one falls back to the agent.
	/// </summary>
	TickForward AIFCalculateTerritoryLackingResources;
	TickForward ATFCalculateTerritoryLackingResources;
	ResetForward ARFCalculateTerritoryLackingResources;
	TickForward AIFFindTerritoryToUnlock;
	TickForward ATFFindTerritoryToUnlock;
	ResetForward ARFFindTerritoryToUnlock;
	TickForward AIFUnlockTerritory;
	TickForward ATFUnlockTerritory;
	ResetForward ARFUnlockTerritory;
	/// <summary>
	/// Puts the tree in its idle state before Init binds the agent: ActiveID and the last-ticked
	/// ids become 81 and ActiveContext becomes 22, the same values Reset restores. When
	/// reflectAgent is true, forwards are also looked up on the agent.
	/// </summary>
	internal BTAutomationT13( IAgent agent, ICollection collection, bool reflectAgent )
	{
		this.init2 = true;
		this.init3 = true;
		this.init4 = true;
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
	internal BTAutomationT13( IAgent agent, ICollection collection ) : this( agent, collection, true ) { }
	/// <summary>
	/// A BAAutomation_BLAutomation agent is not reflected; TickAgent and ResetAgent still reach its
	/// Init, Tick and Reset methods through their type checks.
	/// </summary>
	internal BTAutomationT13( BAAutomation_BLAutomation agent, ICollection collection ) : this( (IAgent)agent, collection, false ) { }
	/// <summary>
	/// True means the matching leaf (Tick2, Tick3 or Tick4) runs its action's Init step on its next
	/// tick; the flag is false only while that action is Running and is set again on reset.
	/// </summary>
	bool init2 = true;
	bool init3 = true;
	bool init4 = true;
	/// <summary>
	/// Only calls Core.Init, so collection, context and ids stay as the base constructor and the
	/// field initializers leave them.
	/// </summary>
	internal BTAutomationT13() : base()
	{
		Core.Init();
	}
	/// <summary>
	/// The three action ids that have cases in TickAgent and ResetAgent.
	/// </summary>
	static int[] sa = new int[] { 28, 42, 80 };
	public override Type LibraryActions { get { return typeof( BLAutomation.ActionType ); } }
	public override string Name { get { return "TerritoryUnlock"; } } 
	public override string ToString() { return Name; }
	/// <summary>
	/// This tree has no reference nodes, so every component id clears ActiveReferenceTree.
	/// </summary>
	void SetActiveComponent( int id ) { ActiveComponent = id; switch( id ) {
			default: ActiveReferenceTree = null;
			break; } }
	/// <summary>
	/// Marks the tick as active so that a Reset arriving mid-tick only sets ResetRequest. That
	/// deferred reset runs here after the agent and data fields are cleared, and the tick's result
	/// is still returned.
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
	/// Resets the whole tree from the root selector down, with the agent and data visible to the
	/// reset calls, then restores the idle ids and context that the constructor sets.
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
		LastTickedAction = LastTicked = ActiveID = 81; 
		LastTickedDecorator = ActiveID; 
		ActiveContext = 22;
	}
	/// <summary>
	/// Runs one action by id. On an init tick the Init step runs first, and a Failure there ends
	/// the call without the Tick step. If there is no init forward and the agent is not a
	/// BAAutomation_BLAutomation, Init is skipped and the result stays Success. The Tick step uses
	/// the forward, then the typed method, then the agent's generic Tick, in that order. An unknown
	/// id is logged and fails.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		BehaveResult __result__ = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 28: 	// CalculateTerritoryLackingResourcesAction (6_6_7_3_7)
			if( init )
			{
				if( AIFCalculateTerritoryLackingResources != null )
					__result__ = AIFCalculateTerritoryLackingResources( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCalculateTerritoryLackingResourcesAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCalculateTerritoryLackingResources != null )
				__result__ = ATFCalculateTerritoryLackingResources( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCalculateTerritoryLackingResourcesAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 42: 	// FindTerritoryToUnlockAction (6_6_7_1)
			if( init )
			{
				if( AIFFindTerritoryToUnlock != null )
					__result__ = AIFFindTerritoryToUnlock( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitFindTerritoryToUnlockAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFindTerritoryToUnlock != null )
				__result__ = ATFFindTerritoryToUnlock( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickFindTerritoryToUnlockAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 80: 	// UnlockTerritoryAction (6_6_7_2)
			if( init )
			{
				if( AIFUnlockTerritory != null )
					__result__ = AIFUnlockTerritory( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitUnlockTerritoryAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFUnlockTerritory != null )
				__result__ = ATFUnlockTerritory( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickUnlockTerritoryAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		default:
			Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
			__result__ = BehaveResult.Failure;
			break;
		}
		// Restores the idle id and clears the parameters, so they hold values only while an action
		// is running.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
		return __result__;
	}
	/// <summary>
	/// Mirrors TickAgent for reset, with the same forward, typed-method and generic fallback order.
	/// An id without a case does nothing apart from restoring the idle state.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		case 28: 	// CalculateTerritoryLackingResourcesAction (6_6_7_3_7)
			if( ARFCalculateTerritoryLackingResources != null )
				ARFCalculateTerritoryLackingResources( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCalculateTerritoryLackingResourcesAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 42: 	// FindTerritoryToUnlockAction (6_6_7_1)
			if( ARFFindTerritoryToUnlock != null )
				ARFFindTerritoryToUnlock( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetFindTerritoryToUnlockAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 80: 	// UnlockTerritoryAction (6_6_7_2)
			if( ARFUnlockTerritory != null )
				ARFUnlockTerritory( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetUnlockTerritoryAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		}
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}
	/// <summary>
	/// An id without an action returns false and stores nothing; SetTickForward and SetResetForward
	/// follow the same rule.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id ) {
		case 28: AIFCalculateTerritoryLackingResources = forward;break;
		case 42: AIFFindTerritoryToUnlock = forward;break;
		case 80: AIFUnlockTerritory = forward;break;
		default: return false;
		}
		return true;
	}
	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id ) {
		case 28: ATFCalculateTerritoryLackingResources = forward;break;
		case 42: ATFFindTerritoryToUnlock = forward;break;
		case 80: ATFUnlockTerritory = forward;break;
		default: return false;
		}
		return true;
	}
	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id ) {
		case 28: ARFCalculateTerritoryLackingResources = forward;break;
		case 42: ARFFindTerritoryToUnlock = forward;break;
		case 80: ARFUnlockTerritory = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Looks up forwards on target for each of the three actions by its action name. A null target
	/// sets nothing.
	/// </summary>
	public override void ReflectForwards( object target )
	{
		if( target == null )
			return;
		base.ReflectForwards( target, 28, "CalculateTerritoryLackingResourcesAction" );
		base.ReflectForwards( target, 42, "FindTerritoryToUnlockAction" );
		base.ReflectForwards( target, 80, "UnlockTerritoryAction" );
	}
	//--- selector
	BehaveResult Tick0( Tree sender )
	{
		// Root selector: idx0 picks the child to tick, and rst0 tells Reset0 there is state to
		// clear. When a child fails, idx0 moves to the next child but the selector returns
		// Running, so the fallback runs on the following tick. After both children fail, or on any
		// Success, the selector resets and returns that result. Example: the find action fails on
		// tick 1, so idx0 becomes 1 and Running is returned; on tick 2 the calculate action runs.
		rst0 = true;
		SetActiveComponent(0);
		BehaveResult __result__;
		switch( idx0 ) { 
		case 0:	// sequence
			__result__ = Tick1(sender);
			break;
		case 1: // CalculateTerritoryLackingResourcesAction 6_6_7_3_7
			__result__ = Tick4(sender);
			break;
		default:
			Reset0(sender);
			return BehaveResult.Failure;
		}

		switch( __result__ )
		{
		case BehaveResult.Failure: if( ++idx0 >= 2 ) { Reset0(sender); return BehaveResult.Failure; } break;
		case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset0( Tree sender )
	{
		// Does nothing unless a tick ran since the last reset; because each leaf checks its own
		// flag too, ResetAgent is called only for actions that were actually ticked.
		if( !rst0 )
			return;
		idx0 = 0;
		Reset1(sender);
		Reset4(sender);
		rst0 = false;
	}
	int idx0;
	bool rst0;
	//--- sequence
	BehaveResult Tick1( Tree sender )
	{
		// Sequence: idx1 steps from FindTerritoryToUnlock to UnlockTerritory. A Success on the
		// first child advances idx1 and returns Running, so the unlock action starts on the
		// following tick. A Failure resets the sequence and fails, which lets the selector fall
		// back. Example: find succeeds on tick 1 (idx1 becomes 1, Running is returned), then
		// unlock succeeds on tick 2 (idx1 reaches 2, the sequence resets and returns Success).
		rst1 = true;
		SetActiveComponent(1);
		BehaveResult __result__;
		switch( idx1 ) { 
		case 0:	// FindTerritoryToUnlockAction 6_6_7_1
			__result__ = Tick2(sender);
			break;
		case 1: // UnlockTerritoryAction 6_6_7_2
			__result__ = Tick3(sender);
			break;
		default:
			Reset1(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		case BehaveResult.Success: if( ++idx1 >= 2 ) { Reset1(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset1( Tree sender )
	{
		if( !rst1 )
			return;
		idx1 = 0;
		Reset2(sender);
		Reset3(sender);
		rst1 = false;
	}
	int idx1;
	bool rst1;
	//--- agent 6_6_7_1
	BehaveResult Tick2( Tree sender )
	{
		// Leaf for action 42. init2 is passed as the init flag and is false only while the action
		// returns Running, so a running action continues without repeating its Init step. Success
		// or Failure resets the leaf, which calls ResetAgent and sets init2 back to true.
		rst2 = true;
		SetActiveComponent(2);
		BehaveResult __result__ = sender.TickAgent( 42, init2, sender, string.Empty, 0.0f );
		// Records this action on the sender as the last one ticked.
		sender.LastTickedAction = sender.LastTicked = 42;
		init2 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset2(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset2(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset2( Tree sender )
	{
		// Runs only if this leaf was ticked since its last reset.
		if( !rst2 )
			return;
		init2 = true;
		sender.ResetAgent( 42, sender, string.Empty, 0.0f );
		rst2 = false;
	}
	bool rst2;
	//--- agent 6_6_7_2
	BehaveResult Tick3( Tree sender )
	{
		// Same pattern as Tick2, for action 80, which is reached only after action 42 succeeds.
		rst3 = true;
		SetActiveComponent(3);
		BehaveResult __result__ = sender.TickAgent( 80, init3, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 80;
		init3 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset3(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset3(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset3( Tree sender )
	{
		if( !rst3 )
			return;
		init3 = true;
		sender.ResetAgent( 80, sender, string.Empty, 0.0f );
		rst3 = false;
	}
	bool rst3;
	//--- agent 6_6_7_3_7
	BehaveResult Tick4( Tree sender )
	{
		// Same pattern as Tick2, for action 28, the selector's fallback child.
		rst4 = true;
		SetActiveComponent(4);
		BehaveResult __result__ = sender.TickAgent( 28, init4, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 28;
		init4 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset4(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset4(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset4( Tree sender )
	{
		if( !rst4 )
			return;
		init4 = true;
		sender.ResetAgent( 28, sender, string.Empty, 0.0f );
		rst4 = false;
	}
	bool rst4;
}
