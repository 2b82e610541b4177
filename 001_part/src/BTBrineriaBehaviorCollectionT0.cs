/*
 * Runs a fixed NPC behaviour tree for one agent, one pass per call to Tick. Tick wraps Tick0, the
 * root selector, which tries an idle sequence, then a job sequence, then a travel sequence. Each
 * composite keeps its child index and a reset flag in fields between passes, and each leaf calls
 * sender.TickAgent with an action id. TickAgent turns that id into an init step and a tick step.
 * Each step comes from a forward delegate set through SetInitForward or SetTickForward, else from
 * the BABrineriaBehaviorCollection_BP agent's typed methods, else from the agent's generic Tick;
 * ResetAgent and the ResetN methods undo state the same way, and Reset waits while a pass is
 * running.
 */
using System;
using Behave.Runtime;

/// <summary>
/// All progress between passes lives in instance fields: the forward delegates, the initN flags and
/// the idxN and rstN fields of the composites. Two agents ticking one instance would therefore
/// advance the same indexes and flags.
/// </summary>
public class BTBrineriaBehaviorCollectionT0 : Tree 
{
	/// <summary>
	/// Each action has three delegates: the AIF field is its init forward, the ATF field its tick
	/// forward and the ARF field its reset forward. Each stays null until SetInitForward,
	/// SetTickForward or SetResetForward stores one under the action's id. While it is null,
	/// TickAgent and ResetAgent fall back to the same action's method on a
	/// BABrineriaBehaviorCollection_BP agent, and for tick and reset only, then to the agent's
	/// generic Tick or Reset.
	/// </summary>
	TickForward AIFContinueIdling;
	TickForward ATFContinueIdling;
	ResetForward ARFContinueIdling;
	TickForward AIFFindJobWaypoint;
	TickForward ATFFindJobWaypoint;
	ResetForward ARFFindJobWaypoint;
	TickForward AIFFinishIdle;
	TickForward ATFFinishIdle;
	ResetForward ARFFinishIdle;
	TickForward AIFGlobalBlockAllows;
	TickForward ATFGlobalBlockAllows;
	ResetForward ARFGlobalBlockAllows;
	TickForward AIFGoingToNext;
	TickForward ATFGoingToNext;
	ResetForward ARFGoingToNext;
	TickForward AIFIdleForced;
	TickForward ATFIdleForced;
	ResetForward ARFIdleForced;
	TickForward AIFIdleNoInterrupt;
	TickForward ATFIdleNoInterrupt;
	ResetForward ARFIdleNoInterrupt;
	TickForward AIFInIdle;
	TickForward ATFInIdle;
	ResetForward ARFInIdle;
	TickForward AIFIsTraveling;
	TickForward ATFIsTraveling;
	ResetForward ARFIsTraveling;
	TickForward AIFNavigate;
	TickForward ATFNavigate;
	ResetForward ARFNavigate;
	TickForward AIFPathfinding;
	TickForward ATFPathfinding;
	ResetForward ARFPathfinding;
	TickForward AIFPreparePath;
	TickForward ATFPreparePath;
	ResetForward ARFPreparePath;
	TickForward AIFSetNavigation;
	TickForward ATFSetNavigation;
	ResetForward ARFSetNavigation;
	TickForward AIFShouldDoJob;
	TickForward ATFShouldDoJob;
	ResetForward ARFShouldDoJob;
	TickForward AIFShouldIdle;
	TickForward ATFShouldIdle;
	ResetForward ARFShouldIdle;
	TickForward AIFSpeedAllowsMovement;
	TickForward ATFSpeedAllowsMovement;
	ResetForward ARFSpeedAllowsMovement;
	TickForward AIFStartIdle;
	TickForward ATFStartIdle;
	ResetForward ARFStartIdle;
	TickForward AIFStartJob;
	TickForward ATFStartJob;
	ResetForward ARFStartJob;
	TickForward AIFWanderingNoInterruption;
	TickForward ATFWanderingNoInterruption;
	ResetForward ARFWanderingNoInterruption;
	/// <summary>
	/// The other two agent-taking constructors chain into this one. It marks every leaf as needing
	/// its init step and sets the starting active ids and context. It then passes the agent to Init
	/// and, when reflectAgent is true, to ReflectForwards.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT0( IAgent agent, ICollection collection, bool reflectAgent )
	{
		// Each initN flag belongs to leaf node N. True makes that leaf's next TickAgent call run
		// the action's init step before its tick step.
		this.init3 = true;
		this.init5 = true;
		this.init6 = true;
		this.init7 = true;
		this.init10 = true;
		this.init11 = true;
		this.init12 = true;
		this.init13 = true;
		this.init15 = true;
		this.init16 = true;
		this.init17 = true;
		this.init18 = true;
		this.init19 = true;
		this.init21 = true;
		this.init22 = true;
		this.init23 = true;
		this.init25 = true;
		this.init26 = true;
		this.init27 = true;
		// Called first in both constructor paths, before any base state is set.
		Core.Init();
		ActiveCollection = collection; 
		ActiveContext = 5; 
		// 38 is the value ActiveID returns to after every TickAgent and ResetAgent call and after
		// Reset. LastTickedDecorator gets 39 only here; Reset later copies 38 into it from
		// ActiveID.
		LastTickedAction = LastTicked = ActiveID = 38; 
		LastTickedDecorator = 39; 
		// Stays -1 until the first composite runs; after that, SetActiveComponent records node
		// numbers 0 to 27.
		ActiveComponent = -1; 
		TickInit = TickActive = false; 
		Init( agent );
		// False only for the BABrineriaBehaviorCollection_BP constructor. For that agent type,
		// TickAgent and ResetAgent already reach the typed methods directly when no forward is
		// set.
		if( reflectAgent )
			ReflectForwards( agent );
	}
	/// <summary>
	/// Agents of any IAgent type get their forwards reflected by default.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT0( IAgent agent, ICollection collection ) : this( agent, collection, true ) { }
	/// <summary>
	/// Reflection is turned off for this agent type, so its actions run through the typed-method
	/// branch of TickAgent and ResetAgent unless a forward is stored later.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT0( BABrineriaBehaviorCollection_BP agent, ICollection collection ) : this( (IAgent)agent, collection, false ) { }
	/// <summary>
	/// Only leaf nodes have an init flag, so composite node numbers such as 4, 9 and 24 are
	/// skipped. A leaf sets its flag false while its action returns Running. It sets it back to
	/// true when the action finishes or the leaf is reset.
	/// </summary>
	bool init3 = true;
	bool init5 = true;
	bool init6 = true;
	bool init7 = true;
	bool init10 = true;
	bool init11 = true;
	bool init12 = true;
	bool init13 = true;
	bool init15 = true;
	bool init16 = true;
	bool init17 = true;
	bool init18 = true;
	bool init19 = true;
	bool init21 = true;
	bool init22 = true;
	bool init23 = true;
	bool init25 = true;
	bool init26 = true;
	bool init27 = true;
	/// <summary>
	/// Builds a tree without an agent. Unlike the other constructors, it leaves the collection,
	/// active ids and context at their defaults and never calls Init.
	/// </summary>
	internal BTBrineriaBehaviorCollectionT0() : base()
	{
		Core.Init();
	}
	/// <summary>
	/// Holds the 19 action ids, in ascending order, that TickAgent, ResetAgent and the three
	/// Set...Forward switches accept.
	/// </summary>
	static int[] sa = new int[] { 8, 9, 12, 14, 15, 17, 18, 19, 20, 23, 25, 26, 27, 29, 30, 32, 34, 35, 37 };
	/// <summary>
	/// Reports the action enum type of the library that matches this tree.
	/// </summary>
	public override Type LibraryActions { get { return typeof( BLBrineriaBehaviorCollection.ActionType ); } }
	public override string Name { get { return "DefautlNPCBehavior"; } } 
	public override string ToString() { return Name; }
	/// <summary>
	/// Records the node now running. The switch has only a default arm, so every call clears
	/// ActiveReferenceTree; no node in this tree refers to another tree.
	/// </summary>
	void SetActiveComponent( int id ) { ActiveComponent = id; switch( id ) {
			default: ActiveReferenceTree = null;
			break; } }
	/// <summary>
	/// Does one pass over the tree. Agent, data and time are published in base fields for the pass,
	/// and agent and data are cleared again afterwards, so they are only valid while Tick0 runs.
	/// The result is Running both while a branch is in progress and when a branch has just failed
	/// and the root will try the next branch on the following pass.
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
		// A Reset that arrived during Tick0 only set ResetRequest. It is carried out here, after
		// the pass, so no composite is rewound while its own Tick method is still on the stack.
		if( ResetRequest )
			Reset( agent, sender, data );
		return __result__;
	}
	/// <summary>
	/// Returns the whole tree to its starting state. Reset0 cascades through every composite and
	/// leaf ticked since its last reset, and each such leaf calls ResetAgent for its action.
	/// </summary>
	public override void Reset( IAgent agent, Tree sender, object data )
	{
		// A call made during a pass, for example from an action, is only recorded. Tick performs
		// the reset after Tick0 returns.
		if( TickActive ) { ResetRequest = true; return; }
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		// Restores the same values the main constructor sets, except LastTickedDecorator, which
		// now takes 38 from ActiveID instead of 39.
		LastTickedAction = LastTicked = ActiveID = 38; 
		LastTickedDecorator = ActiveID; 
		ActiveContext = 5;
	}
	/// <summary>
	/// Runs one action by id. When init is true, the action's init step runs first, and a Failure
	/// from it ends the call without the tick step. Each step uses the first that applies: the
	/// forward delegate, the typed method on a BABrineriaBehaviorCollection_BP agent, and, for the
	/// tick step only, the agent's generic Tick. The id and parameters are set for the call and
	/// cleared afterwards.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		// Starts as Success, so an init step with neither a forward nor a typed agent counts as
		// passed. The tick step then decides the result.
		BehaveResult __result__ = BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch( id ) {
		// Every case follows this pattern with its own delegates and methods. Example: action 8
		// with init true, no forwards and a BABrineriaBehaviorCollection_BP agent calls
		// InitContinueIdlingAction. If that does not fail, it calls TickContinueIdlingAction and
		// returns that result.
		case 8: 	// ContinueIdlingAction
			if( init )
			{
				if( AIFContinueIdling != null )
					__result__ = AIFContinueIdling( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitContinueIdlingAction( sender );
				// A failed init returns Failure at once. The calling leaf then resets itself, so
				// its init flag is true again for the next attempt.
				if( __result__ == BehaveResult.Failure )
					break;
			}
			// On the last fallback, the agent's generic Tick receives only sender and not the
			// action id.
			if( ATFContinueIdling != null )
				__result__ = ATFContinueIdling( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickContinueIdlingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 9: 	// FindJobWaypointAction
			if( init )
			{
				if( AIFFindJobWaypoint != null )
					__result__ = AIFFindJobWaypoint( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitFindJobWaypointAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFindJobWaypoint != null )
				__result__ = ATFFindJobWaypoint( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickFindJobWaypointAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 12: 	// FinishIdleAction
			if( init )
			{
				if( AIFFinishIdle != null )
					__result__ = AIFFinishIdle( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitFinishIdleAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFinishIdle != null )
				__result__ = ATFFinishIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickFinishIdleAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 14: 	// GlobalBlockAllowsAction
			if( init )
			{
				if( AIFGlobalBlockAllows != null )
					__result__ = AIFGlobalBlockAllows( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitGlobalBlockAllowsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFGlobalBlockAllows != null )
				__result__ = ATFGlobalBlockAllows( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickGlobalBlockAllowsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 15: 	// GoingToNextAction
			if( init )
			{
				if( AIFGoingToNext != null )
					__result__ = AIFGoingToNext( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitGoingToNextAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFGoingToNext != null )
				__result__ = ATFGoingToNext( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickGoingToNextAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 17: 	// IdleForcedAction
			if( init )
			{
				if( AIFIdleForced != null )
					__result__ = AIFIdleForced( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitIdleForcedAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFIdleForced != null )
				__result__ = ATFIdleForced( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickIdleForcedAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 18: 	// IdleNoInterruptAction
			if( init )
			{
				if( AIFIdleNoInterrupt != null )
					__result__ = AIFIdleNoInterrupt( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitIdleNoInterruptAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFIdleNoInterrupt != null )
				__result__ = ATFIdleNoInterrupt( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickIdleNoInterruptAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 19: 	// InIdleAction
			if( init )
			{
				if( AIFInIdle != null )
					__result__ = AIFInIdle( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitInIdleAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFInIdle != null )
				__result__ = ATFInIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickInIdleAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 20: 	// IsTravelingAction
			if( init )
			{
				if( AIFIsTraveling != null )
					__result__ = AIFIsTraveling( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitIsTravelingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFIsTraveling != null )
				__result__ = ATFIsTraveling( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickIsTravelingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 23: 	// NavigateAction
			if( init )
			{
				if( AIFNavigate != null )
					__result__ = AIFNavigate( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitNavigateAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFNavigate != null )
				__result__ = ATFNavigate( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickNavigateAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 25: 	// PathfindingAction
			if( init )
			{
				if( AIFPathfinding != null )
					__result__ = AIFPathfinding( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitPathfindingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFPathfinding != null )
				__result__ = ATFPathfinding( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickPathfindingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 26: 	// PreparePathAction
			if( init )
			{
				if( AIFPreparePath != null )
					__result__ = AIFPreparePath( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitPreparePathAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFPreparePath != null )
				__result__ = ATFPreparePath( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickPreparePathAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 27: 	// SetNavigationAction
			if( init )
			{
				if( AIFSetNavigation != null )
					__result__ = AIFSetNavigation( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitSetNavigationAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSetNavigation != null )
				__result__ = ATFSetNavigation( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickSetNavigationAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 29: 	// ShouldDoJobAction
			if( init )
			{
				if( AIFShouldDoJob != null )
					__result__ = AIFShouldDoJob( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitShouldDoJobAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFShouldDoJob != null )
				__result__ = ATFShouldDoJob( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickShouldDoJobAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 30: 	// ShouldIdleAction
			if( init )
			{
				if( AIFShouldIdle != null )
					__result__ = AIFShouldIdle( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitShouldIdleAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFShouldIdle != null )
				__result__ = ATFShouldIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickShouldIdleAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 32: 	// SpeedAllowsMovementAction
			if( init )
			{
				if( AIFSpeedAllowsMovement != null )
					__result__ = AIFSpeedAllowsMovement( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitSpeedAllowsMovementAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSpeedAllowsMovement != null )
				__result__ = ATFSpeedAllowsMovement( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickSpeedAllowsMovementAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 34: 	// StartIdleAction
			if( init )
			{
				if( AIFStartIdle != null )
					__result__ = AIFStartIdle( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitStartIdleAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFStartIdle != null )
				__result__ = ATFStartIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickStartIdleAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 35: 	// StartJobAction
			if( init )
			{
				if( AIFStartJob != null )
					__result__ = AIFStartJob( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitStartJobAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFStartJob != null )
				__result__ = ATFStartJob( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickStartJobAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 37: 	// WanderingNoInterruptionAction
			if( init )
			{
				if( AIFWanderingNoInterruption != null )
					__result__ = AIFWanderingNoInterruption( sender );
				else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
					__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).InitWanderingNoInterruptionAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFWanderingNoInterruption != null )
				__result__ = ATFWanderingNoInterruption( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				__result__ = ((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).TickWanderingNoInterruptionAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Any id outside the 19 action ids is logged and makes the calling leaf fail.
		default:
			Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
			__result__ = BehaveResult.Failure;
			break;
		}
		// Restored after every call, the error path included, so ActiveID and the two parameters
		// describe an action only while it runs.
		ActiveID = 38;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
		return __result__;
	}
	/// <summary>
	/// Reset counterpart of TickAgent. It uses the reset forward, else the typed reset method, else
	/// the agent's generic Reset.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		// There is no default arm, so an unknown id only sets and then clears ActiveID and the
		// parameters, with no log.
		switch( id ) {
		case 8: 	// ContinueIdlingAction
			if( ARFContinueIdling != null )
				ARFContinueIdling( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetContinueIdlingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 9: 	// FindJobWaypointAction
			if( ARFFindJobWaypoint != null )
				ARFFindJobWaypoint( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetFindJobWaypointAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 12: 	// FinishIdleAction
			if( ARFFinishIdle != null )
				ARFFinishIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetFinishIdleAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 14: 	// GlobalBlockAllowsAction
			if( ARFGlobalBlockAllows != null )
				ARFGlobalBlockAllows( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetGlobalBlockAllowsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 15: 	// GoingToNextAction
			if( ARFGoingToNext != null )
				ARFGoingToNext( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetGoingToNextAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 17: 	// IdleForcedAction
			if( ARFIdleForced != null )
				ARFIdleForced( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetIdleForcedAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 18: 	// IdleNoInterruptAction
			if( ARFIdleNoInterrupt != null )
				ARFIdleNoInterrupt( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetIdleNoInterruptAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 19: 	// InIdleAction
			if( ARFInIdle != null )
				ARFInIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetInIdleAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 20: 	// IsTravelingAction
			if( ARFIsTraveling != null )
				ARFIsTraveling( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetIsTravelingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 23: 	// NavigateAction
			if( ARFNavigate != null )
				ARFNavigate( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetNavigateAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 25: 	// PathfindingAction
			if( ARFPathfinding != null )
				ARFPathfinding( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetPathfindingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 26: 	// PreparePathAction
			if( ARFPreparePath != null )
				ARFPreparePath( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetPreparePathAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 27: 	// SetNavigationAction
			if( ARFSetNavigation != null )
				ARFSetNavigation( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetSetNavigationAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 29: 	// ShouldDoJobAction
			if( ARFShouldDoJob != null )
				ARFShouldDoJob( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetShouldDoJobAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 30: 	// ShouldIdleAction
			if( ARFShouldIdle != null )
				ARFShouldIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetShouldIdleAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 32: 	// SpeedAllowsMovementAction
			if( ARFSpeedAllowsMovement != null )
				ARFSpeedAllowsMovement( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetSpeedAllowsMovementAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 34: 	// StartIdleAction
			if( ARFStartIdle != null )
				ARFStartIdle( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetStartIdleAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 35: 	// StartJobAction
			if( ARFStartJob != null )
				ARFStartJob( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetStartJobAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 37: 	// WanderingNoInterruptionAction
			if( ARFWanderingNoInterruption != null )
				ARFWanderingNoInterruption( sender );
			else if( sender.ActiveAgent is BABrineriaBehaviorCollection_BP )
				((BABrineriaBehaviorCollection_BP)sender.ActiveAgent).ResetWanderingNoInterruptionAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		}
		ActiveID = 38;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}
	/// <summary>
	/// Stores the init forward for one action, or removes it when forward is null. Returns false
	/// and changes nothing for an id that is not an action id.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id ) {
		case 8: AIFContinueIdling = forward;break;
		case 9: AIFFindJobWaypoint = forward;break;
		case 12: AIFFinishIdle = forward;break;
		case 14: AIFGlobalBlockAllows = forward;break;
		case 15: AIFGoingToNext = forward;break;
		case 17: AIFIdleForced = forward;break;
		case 18: AIFIdleNoInterrupt = forward;break;
		case 19: AIFInIdle = forward;break;
		case 20: AIFIsTraveling = forward;break;
		case 23: AIFNavigate = forward;break;
		case 25: AIFPathfinding = forward;break;
		case 26: AIFPreparePath = forward;break;
		case 27: AIFSetNavigation = forward;break;
		case 29: AIFShouldDoJob = forward;break;
		case 30: AIFShouldIdle = forward;break;
		case 32: AIFSpeedAllowsMovement = forward;break;
		case 34: AIFStartIdle = forward;break;
		case 35: AIFStartJob = forward;break;
		case 37: AIFWanderingNoInterruption = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Same rules as SetInitForward, for the tick forwards used by TickAgent.
	/// </summary>
	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id ) {
		case 8: ATFContinueIdling = forward;break;
		case 9: ATFFindJobWaypoint = forward;break;
		case 12: ATFFinishIdle = forward;break;
		case 14: ATFGlobalBlockAllows = forward;break;
		case 15: ATFGoingToNext = forward;break;
		case 17: ATFIdleForced = forward;break;
		case 18: ATFIdleNoInterrupt = forward;break;
		case 19: ATFInIdle = forward;break;
		case 20: ATFIsTraveling = forward;break;
		case 23: ATFNavigate = forward;break;
		case 25: ATFPathfinding = forward;break;
		case 26: ATFPreparePath = forward;break;
		case 27: ATFSetNavigation = forward;break;
		case 29: ATFShouldDoJob = forward;break;
		case 30: ATFShouldIdle = forward;break;
		case 32: ATFSpeedAllowsMovement = forward;break;
		case 34: ATFStartIdle = forward;break;
		case 35: ATFStartJob = forward;break;
		case 37: ATFWanderingNoInterruption = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Same rules again, for the reset forwards used by ResetAgent.
	/// </summary>
	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id ) {
		case 8: ARFContinueIdling = forward;break;
		case 9: ARFFindJobWaypoint = forward;break;
		case 12: ARFFinishIdle = forward;break;
		case 14: ARFGlobalBlockAllows = forward;break;
		case 15: ARFGoingToNext = forward;break;
		case 17: ARFIdleForced = forward;break;
		case 18: ARFIdleNoInterrupt = forward;break;
		case 19: ARFInIdle = forward;break;
		case 20: ARFIsTraveling = forward;break;
		case 23: ARFNavigate = forward;break;
		case 25: ARFPathfinding = forward;break;
		case 26: ARFPreparePath = forward;break;
		case 27: ARFSetNavigation = forward;break;
		case 29: ARFShouldDoJob = forward;break;
		case 30: ARFShouldIdle = forward;break;
		case 32: ARFSpeedAllowsMovement = forward;break;
		case 34: ARFStartIdle = forward;break;
		case 35: ARFStartJob = forward;break;
		case 37: ARFWanderingNoInterruption = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// A null target does nothing. Otherwise each action's id and name go to the base
	/// ReflectForwards. The names match the case comments of TickAgent, so a new action needs a
	/// line here as well as cases in both dispatch switches, the three Set...Forward switches and
	/// sa.
	/// </summary>
	public override void ReflectForwards( object target )
	{
		if( target == null )
			return;
		base.ReflectForwards( target, 8, "ContinueIdlingAction" );
		base.ReflectForwards( target, 9, "FindJobWaypointAction" );
		base.ReflectForwards( target, 12, "FinishIdleAction" );
		base.ReflectForwards( target, 14, "GlobalBlockAllowsAction" );
		base.ReflectForwards( target, 15, "GoingToNextAction" );
		base.ReflectForwards( target, 17, "IdleForcedAction" );
		base.ReflectForwards( target, 18, "IdleNoInterruptAction" );
		base.ReflectForwards( target, 19, "InIdleAction" );
		base.ReflectForwards( target, 20, "IsTravelingAction" );
		base.ReflectForwards( target, 23, "NavigateAction" );
		base.ReflectForwards( target, 25, "PathfindingAction" );
		base.ReflectForwards( target, 26, "PreparePathAction" );
		base.ReflectForwards( target, 27, "SetNavigationAction" );
		base.ReflectForwards( target, 29, "ShouldDoJobAction" );
		base.ReflectForwards( target, 30, "ShouldIdleAction" );
		base.ReflectForwards( target, 32, "SpeedAllowsMovementAction" );
		base.ReflectForwards( target, 34, "StartIdleAction" );
		base.ReflectForwards( target, 35, "StartJobAction" );
		base.ReflectForwards( target, 37, "WanderingNoInterruptionAction" );
	}
	//--- selector
	BehaveResult Tick0( Tree sender )
	{
		// Root selector over three branches: idle (Tick1), job (Tick14) and travel (Tick20). idx0
		// keeps the current branch across passes, and a Running branch is resumed on the next
		// pass. A failed branch moves idx0 on, but the Failure arm breaks to the Running return,
		// so the next branch is tried only on the next pass. Example: idle fails on pass 1, Tick0
		// returns Running with idx0 = 1, and pass 2 ticks the job sequence.
		rst0 = true;
		// Set before any child runs, so ActiveComponent shows 0 until a child overwrites it.
		SetActiveComponent(0);
		BehaveResult __result__;
		switch( idx0 ) { 
		case 0:	// sequence
			__result__ = Tick1(sender);
			break;
		case 1:	// sequence
			__result__ = Tick14(sender);
			break;
		case 2:	// sequence
			__result__ = Tick20(sender);
			break;
		default:
			Reset0(sender);
			return BehaveResult.Failure;
		}

		switch( __result__ )
		{
		// When the third branch fails, the root fails and rewinds to the idle branch. Success of
		// any branch also rewinds it, so each new round starts again at idle.
		case BehaveResult.Failure: if( ++idx0 >= 3 ) { Reset0(sender); return BehaveResult.Failure; } break;
		case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset0( Tree sender )
	{
		if( !rst0 )
			return;
		// Rewinds the index and resets all three branches. Only branches ticked since their own
		// last reset do any work.
		idx0 = 0;
		Reset1(sender);
		Reset14(sender);
		Reset20(sender);
		rst0 = false;
	}
	int idx0;
	/// <summary>
	/// rst0 is true from the first tick until Reset0 runs. Reset0 returns at once while it is
	/// false, which stops repeated resets from reaching actions that never started.
	/// </summary>
	bool rst0;
	//--- sequence
	BehaveResult Tick1( Tree sender )
	{
		// Idle sequence: step 0 is the Tick2 selector, step 1 is StartIdleAction, step 2 is the
		// Tick8 selector. Each Success except the last advances idx1 and returns Running, so the
		// three steps take at least three passes. Any Failure resets and fails the sequence, and
		// the root then tries the job branch.
		rst1 = true;
		SetActiveComponent(1);
		BehaveResult __result__;
		switch( idx1 ) { 
		case 0:	// selector
			__result__ = Tick2(sender);
			break;
		case 1:	// StartIdleAction
			__result__ = Tick7(sender);
			break;
		case 2:	// selector
			__result__ = Tick8(sender);
			break;
		default:
			Reset1(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// Example: with idx1 = 2, a successful Tick8 makes idx1 3, which ends the sequence with
		// Success on the same pass. Success on step 0 or 1 only advances the index.
		case BehaveResult.Success: if( ++idx1 >= 3 ) { Reset1(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	/// <summary>
	/// Resets the gate, the start action and the idle selector, then allows the next Reset1 to skip
	/// all of them until Tick1 runs again.
	/// </summary>
	void Reset1( Tree sender )
	{
		if( !rst1 )
			return;
		idx1 = 0;
		Reset2(sender);
		Reset7(sender);
		Reset8(sender);
		rst1 = false;
	}
	int idx1;
	bool rst1;
	//--- selector
	BehaveResult Tick2( Tree sender )
	{
		// Gate selector: IdleForcedAction first. If it fails, the next pass runs the Tick4
		// sequence of GlobalBlockAllowsAction then ShouldIdleAction. If both children fail, the
		// gate fails and so does the idle branch.
		rst2 = true;
		SetActiveComponent(2);
		BehaveResult __result__;
		switch( idx2 ) { 
		case 0:	// IdleForcedAction
			__result__ = Tick3(sender);
			break;
		case 1:	// sequence
			__result__ = Tick4(sender);
			break;
		default:
			Reset2(sender);
			return BehaveResult.Failure;
		}

		switch( __result__ )
		{
		// The Failure arm does not run the second child on this pass; it returns Running until the
		// last child has failed.
		case BehaveResult.Failure: if( ++idx2 >= 2 ) { Reset2(sender); return BehaveResult.Failure; } break;
		case BehaveResult.Success: Reset2(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset2( Tree sender )
	{
		if( !rst2 )
			return;
		idx2 = 0;
		Reset3(sender);
		Reset4(sender);
		rst2 = false;
	}
	int idx2;
	bool rst2;
	//--- agent IdleForcedAction
	BehaveResult Tick3( Tree sender )
	{
		// Shared by every leaf method: mark the node as touched, run its action through
		// sender.TickAgent with the leaf's init flag, and record the action id as last ticked.
		// Init stays false only while the action is Running, so a continuing action is not started
		// again. A finished action, whether Success or Failure, is reset at once.
		rst3 = true;
		SetActiveComponent(3);
		BehaveResult __result__ = sender.TickAgent( 17, init3, sender, string.Empty, 0.0f );
		// Written on sender, the tree that dispatched the action, so both last-ticked fields name
		// action 17 after this call.
		sender.LastTickedAction = sender.LastTicked = 17;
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
		// Restores the init flag and asks sender.ResetAgent to reset action 17. Because Tick3
		// already reset a finished action, the rst3 guard keeps the later Reset2 cascade from
		// resetting it a second time.
		init3 = true;
		sender.ResetAgent( 17, sender, string.Empty, 0.0f );
		rst3 = false;
	}
	bool rst3;
	//--- sequence
	BehaveResult Tick4( Tree sender )
	{
		// Sequence of GlobalBlockAllowsAction then ShouldIdleAction. Both must succeed, one per
		// pass, for the gate to pass; either failing fails the gate.
		rst4 = true;
		SetActiveComponent(4);
		BehaveResult __result__;
		switch( idx4 ) { 
		case 0:	// GlobalBlockAllowsAction
			__result__ = Tick5(sender);
			break;
		case 1:	// ShouldIdleAction
			__result__ = Tick6(sender);
			break;
		default:
			Reset4(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		case BehaveResult.Success: if( ++idx4 >= 2 ) { Reset4(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset4(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset4( Tree sender )
	{
		if( !rst4 )
			return;
		idx4 = 0;
		Reset5(sender);
		Reset6(sender);
		rst4 = false;
	}
	int idx4;
	bool rst4;
	//--- agent GlobalBlockAllowsAction
	BehaveResult Tick5( Tree sender )
	{
		// Leaf for GlobalBlockAllowsAction, action id 14, step 0 of the Tick4 sequence.
		rst5 = true;
		SetActiveComponent(5);
		BehaveResult __result__ = sender.TickAgent( 14, init5, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 14;
		init5 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset5(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset5(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset5( Tree sender )
	{
		if( !rst5 )
			return;
		init5 = true;
		sender.ResetAgent( 14, sender, string.Empty, 0.0f );
		rst5 = false;
	}
	bool rst5;
	//--- agent ShouldIdleAction
	BehaveResult Tick6( Tree sender )
	{
		// Leaf for ShouldIdleAction, action id 30. Its Success completes Tick4 and so the gate.
		rst6 = true;
		SetActiveComponent(6);
		BehaveResult __result__ = sender.TickAgent( 30, init6, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 30;
		init6 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset6(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset6(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset6( Tree sender )
	{
		if( !rst6 )
			return;
		init6 = true;
		sender.ResetAgent( 30, sender, string.Empty, 0.0f );
		rst6 = false;
	}
	bool rst6;
	//--- agent StartIdleAction
	BehaveResult Tick7( Tree sender )
	{
		// Leaf for StartIdleAction, action id 34, step 1 of the idle sequence. It is reached only
		// after the gate succeeded on an earlier pass.
		rst7 = true;
		SetActiveComponent(7);
		BehaveResult __result__ = sender.TickAgent( 34, init7, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 34;
		init7 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset7(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset7(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset7( Tree sender )
	{
		if( !rst7 )
			return;
		init7 = true;
		sender.ResetAgent( 34, sender, string.Empty, 0.0f );
		rst7 = false;
	}
	bool rst7;
	//--- selector
	BehaveResult Tick8( Tree sender )
	{
		// Selector that holds the idle: the Tick9 parallel comes first. If the parallel fails, the
		// next pass tries FinishIdleAction, whose Success ends the idle sequence with Success. If
		// the parallel itself succeeds, FinishIdleAction is not run; if both fail, the idle branch
		// fails.
		rst8 = true;
		SetActiveComponent(8);
		BehaveResult __result__;
		switch( idx8 ) { 
		case 0:	// parallel
			__result__ = Tick9(sender);
			break;
		case 1:	// FinishIdleAction
			__result__ = Tick13(sender);
			break;
		default:
			Reset8(sender);
			return BehaveResult.Failure;
		}

		switch( __result__ )
		{
		case BehaveResult.Failure: if( ++idx8 >= 2 ) { Reset8(sender); return BehaveResult.Failure; } break;
		case BehaveResult.Success: Reset8(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset8( Tree sender )
	{
		if( !rst8 )
			return;
		// Rewinds to the parallel and resets both children.
		idx8 = 0;
		Reset9(sender);
		Reset13(sender);
		rst8 = false;
	}
	int idx8;
	bool rst8;
	//--- parallel
	BehaveResult Tick9( Tree sender )
	{
		// Parallel of ContinueIdlingAction, IdleNoInterruptAction and InIdleAction. Every child is
		// ticked on every pass, in that order, and the first Failure resets all three and fails at
		// once, leaving later children unticked that pass. Success needs all three to succeed on
		// the same pass. Example: Success, Running, Success gives Running; a later Success,
		// Success, Success gives Success.
		rst9 = true;
		SetActiveComponent(9);
		bool running = false;
		// A child that succeeded on an earlier pass has already reset itself, so ticking it again
		// starts it over with its init step.
		switch( Tick10(sender) )
		{
		case BehaveResult.Failure: Reset9(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		switch( Tick11(sender) )
		{
		case BehaveResult.Failure: Reset9(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		switch( Tick12(sender) )
		{
		case BehaveResult.Failure: Reset9(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		if( running )
			return BehaveResult.Running;
		// All three finished on this pass and each already reset itself, so this only clears rst9.
		Reset9(sender);
		return BehaveResult.Success;
	}
	void Reset9( Tree sender )
	{
		// There is no index to rewind; the reset only goes on to the three children.
		if( !rst9 )
			return;
		Reset10(sender);
		Reset11(sender);
		Reset12(sender);
		rst9 = false;
	}
	bool rst9;
	//--- agent ContinueIdlingAction
	BehaveResult Tick10( Tree sender )
	{
		// Leaf for ContinueIdlingAction, action id 8, first child of the idle parallel.
		rst10 = true;
		SetActiveComponent(10);
		BehaveResult __result__ = sender.TickAgent( 8, init10, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 8;
		init10 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset10(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset10(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset10( Tree sender )
	{
		if( !rst10 )
			return;
		init10 = true;
		sender.ResetAgent( 8, sender, string.Empty, 0.0f );
		rst10 = false;
	}
	bool rst10;
	//--- agent IdleNoInterruptAction
	BehaveResult Tick11( Tree sender )
	{
		// Leaf for IdleNoInterruptAction, action id 18. It is ticked only if ContinueIdlingAction
		// did not fail on this pass.
		rst11 = true;
		SetActiveComponent(11);
		BehaveResult __result__ = sender.TickAgent( 18, init11, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 18;
		init11 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset11(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset11(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset11( Tree sender )
	{
		if( !rst11 )
			return;
		init11 = true;
		sender.ResetAgent( 18, sender, string.Empty, 0.0f );
		rst11 = false;
	}
	bool rst11;
	//--- agent InIdleAction
	BehaveResult Tick12( Tree sender )
	{
		// Leaf for InIdleAction, action id 19. It is ticked only if neither earlier child failed
		// on this pass.
		rst12 = true;
		SetActiveComponent(12);
		BehaveResult __result__ = sender.TickAgent( 19, init12, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 19;
		init12 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset12(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset12(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset12( Tree sender )
	{
		if( !rst12 )
			return;
		init12 = true;
		sender.ResetAgent( 19, sender, string.Empty, 0.0f );
		rst12 = false;
	}
	bool rst12;
	//--- agent FinishIdleAction
	BehaveResult Tick13( Tree sender )
	{
		// Leaf for FinishIdleAction, action id 12, the second child of Tick8. It runs only after
		// the parallel has failed.
		rst13 = true;
		SetActiveComponent(13);
		BehaveResult __result__ = sender.TickAgent( 12, init13, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 12;
		init13 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset13(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset13(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset13( Tree sender )
	{
		if( !rst13 )
			return;
		init13 = true;
		sender.ResetAgent( 12, sender, string.Empty, 0.0f );
		rst13 = false;
	}
	bool rst13;
	//--- sequence
	BehaveResult Tick14( Tree sender )
	{
		// Job sequence, tried after the idle branch failed. Its steps are ShouldDoJobAction,
		// FindJobWaypointAction, SetNavigationAction, NavigateAction and StartJobAction, with each
		// successful step moving to the next on the following pass. Completing all five takes at
		// least five passes and makes the root succeed. Any Failure fails the branch, so the root
		// goes on to travel.
		rst14 = true;
		SetActiveComponent(14);
		BehaveResult __result__;
		switch( idx14 ) { 
		case 0:	// ShouldDoJobAction
			__result__ = Tick15(sender);
			break;
		case 1:	// FindJobWaypointAction
			__result__ = Tick16(sender);
			break;
		case 2:	// SetNavigationAction
			__result__ = Tick17(sender);
			break;
		case 3:	// NavigateAction
			__result__ = Tick18(sender);
			break;
		case 4:	// StartJobAction
			__result__ = Tick19(sender);
			break;
		default:
			Reset14(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// Example: with idx14 = 4, StartJobAction's Success makes idx14 5, which is at least 5.
		// The sequence then resets to step 0 and succeeds on the same pass.
		case BehaveResult.Success: if( ++idx14 >= 5 ) { Reset14(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset14(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset14( Tree sender )
	{
		if( !rst14 )
			return;
		// Rewinds to ShouldDoJobAction and resets each of the five leaves that ran since its own
		// last reset.
		idx14 = 0;
		Reset15(sender);
		Reset16(sender);
		Reset17(sender);
		Reset18(sender);
		Reset19(sender);
		rst14 = false;
	}
	int idx14;
	bool rst14;
	//--- agent ShouldDoJobAction
	BehaveResult Tick15( Tree sender )
	{
		rst15 = true;
		SetActiveComponent(15);
		// This is the only leaf that passes a non-zero float. During TickAgent, 0.3 reaches the
		// action as the sender's ActiveFloatParameter and is cleared back to 0 afterwards.
		BehaveResult __result__ = sender.TickAgent( 29, init15, sender, string.Empty, 0.3f );
		sender.LastTickedAction = sender.LastTicked = 29;
		init15 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset15(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset15(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset15( Tree sender )
	{
		if( !rst15 )
			return;
		init15 = true;
		// The reset passes the same 0.3, so the action sees its parameter on reset as well.
		sender.ResetAgent( 29, sender, string.Empty, 0.3f );
		rst15 = false;
	}
	bool rst15;
	//--- agent FindJobWaypointAction
	BehaveResult Tick16( Tree sender )
	{
		// Leaf for FindJobWaypointAction, action id 9, step 1 of the job sequence.
		rst16 = true;
		SetActiveComponent(16);
		BehaveResult __result__ = sender.TickAgent( 9, init16, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 9;
		init16 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset16(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset16(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset16( Tree sender )
	{
		if( !rst16 )
			return;
		init16 = true;
		sender.ResetAgent( 9, sender, string.Empty, 0.0f );
		rst16 = false;
	}
	bool rst16;
	//--- agent SetNavigationAction
	BehaveResult Tick17( Tree sender )
	{
		// Leaf for SetNavigationAction, action id 27, step 2 of the job sequence.
		rst17 = true;
		SetActiveComponent(17);
		BehaveResult __result__ = sender.TickAgent( 27, init17, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 27;
		init17 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset17(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset17(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset17( Tree sender )
	{
		if( !rst17 )
			return;
		init17 = true;
		sender.ResetAgent( 27, sender, string.Empty, 0.0f );
		rst17 = false;
	}
	bool rst17;
	//--- agent NavigateAction
	BehaveResult Tick18( Tree sender )
	{
		// Leaf for NavigateAction, action id 23, step 3. While it returns Running, idx14 stays at
		// 3 and init18 stays false, so later passes only tick it.
		rst18 = true;
		SetActiveComponent(18);
		BehaveResult __result__ = sender.TickAgent( 23, init18, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 23;
		init18 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset18(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset18(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset18( Tree sender )
	{
		if( !rst18 )
			return;
		init18 = true;
		sender.ResetAgent( 23, sender, string.Empty, 0.0f );
		rst18 = false;
	}
	bool rst18;
	//--- agent StartJobAction
	BehaveResult Tick19( Tree sender )
	{
		// Leaf for StartJobAction, action id 35, the last step of the job sequence.
		rst19 = true;
		SetActiveComponent(19);
		BehaveResult __result__ = sender.TickAgent( 35, init19, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 35;
		init19 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset19(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset19(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset19( Tree sender )
	{
		if( !rst19 )
			return;
		init19 = true;
		sender.ResetAgent( 35, sender, string.Empty, 0.0f );
		rst19 = false;
	}
	bool rst19;
	//--- sequence
	BehaveResult Tick20( Tree sender )
	{
		// Travel sequence, the root's last branch: SpeedAllowsMovementAction, PathfindingAction,
		// PreparePathAction, then the Tick24 parallel. Its Failure makes the root fail and rewind
		// to the idle branch, and its Success makes the root succeed.
		rst20 = true;
		SetActiveComponent(20);
		BehaveResult __result__;
		switch( idx20 ) { 
		case 0:	// SpeedAllowsMovementAction
			__result__ = Tick21(sender);
			break;
		case 1:	// PathfindingAction
			__result__ = Tick22(sender);
			break;
		case 2:	// PreparePathAction
			__result__ = Tick23(sender);
			break;
		case 3:	// parallel
			__result__ = Tick24(sender);
			break;
		default:
			Reset20(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// Success at idx20 = 3, the parallel, makes it 4 and ends the sequence with Success on the
		// same pass.
		case BehaveResult.Success: if( ++idx20 >= 4 ) { Reset20(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset20(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset20( Tree sender )
	{
		if( !rst20 )
			return;
		// Rewinds to SpeedAllowsMovementAction and resets the three leaves and the parallel.
		idx20 = 0;
		Reset21(sender);
		Reset22(sender);
		Reset23(sender);
		Reset24(sender);
		rst20 = false;
	}
	int idx20;
	bool rst20;
	//--- agent SpeedAllowsMovementAction
	BehaveResult Tick21( Tree sender )
	{
		// Leaf for SpeedAllowsMovementAction, action id 32, step 0 of the travel sequence.
		rst21 = true;
		SetActiveComponent(21);
		BehaveResult __result__ = sender.TickAgent( 32, init21, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 32;
		init21 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset21(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset21(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset21( Tree sender )
	{
		if( !rst21 )
			return;
		init21 = true;
		sender.ResetAgent( 32, sender, string.Empty, 0.0f );
		rst21 = false;
	}
	bool rst21;
	//--- agent PathfindingAction
	BehaveResult Tick22( Tree sender )
	{
		// Leaf for PathfindingAction, action id 25, step 1.
		rst22 = true;
		SetActiveComponent(22);
		BehaveResult __result__ = sender.TickAgent( 25, init22, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 25;
		init22 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset22(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset22(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset22( Tree sender )
	{
		if( !rst22 )
			return;
		init22 = true;
		sender.ResetAgent( 25, sender, string.Empty, 0.0f );
		rst22 = false;
	}
	bool rst22;
	//--- agent PreparePathAction
	BehaveResult Tick23( Tree sender )
	{
		// Leaf for PreparePathAction, action id 26, step 2. The parallel starts on the pass after
		// it succeeds.
		rst23 = true;
		SetActiveComponent(23);
		BehaveResult __result__ = sender.TickAgent( 26, init23, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 26;
		init23 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset23(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset23(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset23( Tree sender )
	{
		if( !rst23 )
			return;
		init23 = true;
		sender.ResetAgent( 26, sender, string.Empty, 0.0f );
		rst23 = false;
	}
	bool rst23;
	//--- parallel
	BehaveResult Tick24( Tree sender )
	{
		// Same rules as Tick9, over WanderingNoInterruptionAction, IsTravelingAction and
		// GoingToNextAction. All three are ticked on each pass in that order, the first Failure
		// fails the parallel, and Success needs all three to succeed on one pass.
		rst24 = true;
		SetActiveComponent(24);
		bool running = false;
		switch( Tick25(sender) )
		{
		case BehaveResult.Failure: Reset24(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		switch( Tick26(sender) )
		{
		case BehaveResult.Failure: Reset24(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		switch( Tick27(sender) )
		{
		case BehaveResult.Failure: Reset24(sender); return BehaveResult.Failure;
		case BehaveResult.Success: break;
		default: running = true; break;
		}
		if( running )
			return BehaveResult.Running;
		Reset24(sender);
		return BehaveResult.Success;
	}
	void Reset24( Tree sender )
	{
		if( !rst24 )
			return;
		// Like Reset9, it only forwards the reset to its three children, each guarded by its own
		// flag.
		Reset25(sender);
		Reset26(sender);
		Reset27(sender);
		rst24 = false;
	}
	bool rst24;
	//--- agent WanderingNoInterruptionAction
	BehaveResult Tick25( Tree sender )
	{
		// Leaf for WanderingNoInterruptionAction, action id 37, first child of the travel
		// parallel.
		rst25 = true;
		SetActiveComponent(25);
		BehaveResult __result__ = sender.TickAgent( 37, init25, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 37;
		init25 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset25(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset25(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset25( Tree sender )
	{
		if( !rst25 )
			return;
		init25 = true;
		sender.ResetAgent( 37, sender, string.Empty, 0.0f );
		rst25 = false;
	}
	bool rst25;
	//--- agent IsTravelingAction
	BehaveResult Tick26( Tree sender )
	{
		// Leaf for IsTravelingAction, action id 20. It is ticked only if the wandering action did
		// not fail on this pass.
		rst26 = true;
		SetActiveComponent(26);
		BehaveResult __result__ = sender.TickAgent( 20, init26, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 20;
		init26 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset26(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset26(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset26( Tree sender )
	{
		if( !rst26 )
			return;
		init26 = true;
		sender.ResetAgent( 20, sender, string.Empty, 0.0f );
		rst26 = false;
	}
	bool rst26;
	//--- agent GoingToNextAction
	BehaveResult Tick27( Tree sender )
	{
		// Leaf for GoingToNextAction, action id 15, the last child of the travel parallel.
		rst27 = true;
		SetActiveComponent(27);
		BehaveResult __result__ = sender.TickAgent( 15, init27, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 15;
		init27 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		case BehaveResult.Success: Reset27(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset27(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset27( Tree sender )
	{
		if( !rst27 )
			return;
		init27 = true;
		sender.ResetAgent( 15, sender, string.Empty, 0.0f );
		rst27 = false;
	}
	/// <summary>
	/// Flag of node 27, the highest node number. Nodes run from 0 to 27, matching the
	/// SetActiveComponent calls.
	/// </summary>
	bool rst27;
}
