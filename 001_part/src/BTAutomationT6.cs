/*
 * Runs a small behaviour tree named "Build" for one agent: each tick first runs the NeedsToBuild
 * action, and only once that succeeds enters a branch that runs CanBuild then Build in order, and
 * afterwards SelectBuilding. Tick enters at the root, Tick3, and each TickN/ResetN pair handles
 * one node; TickN sets its rstN flag so ResetN only undoes nodes that were entered. The four leaf
 * actions are reached by numeric id through TickAgent and ResetAgent. Those call a delegate
 * registered through the Set*Forward methods if one is present, otherwise methods of
 * BAAutomation_BLAutomation, and for the tick and reset steps finally the agent's own Tick or
 * Reset. The initN flags, rstN flags and idx6 persist between ticks, so a Running action resumes
 * without being initialised again.
 */
using System;
using Behave.Runtime;

public class BTAutomationT6 : Behave.Runtime.Tree
{
	/// <summary>
	/// Optional per-action delegates: the AIF ones replace the init step, the ATF ones the tick
	/// step and the ARF ones the reset step. When one is null, the matching agent method is used
	/// instead.
	/// </summary>
	TickForward AIFBuild;
	TickForward ATFBuild;
	ResetForward ARFBuild;
	TickForward AIFCanBuild;
	TickForward ATFCanBuild;
	ResetForward ARFCanBuild;
	TickForward AIFNeedsToBuild;
	TickForward ATFNeedsToBuild;
	ResetForward ARFNeedsToBuild;
	TickForward AIFSelectBuilding;
	TickForward ATFSelectBuilding;
	ResetForward ARFSelectBuilding;

	/// <summary>
	/// True when the next TickAgent call for that leaf should run its init step first. The flag is
	/// cleared while the leaf returns Running and set again by its ResetN.
	/// </summary>
	bool init0 = true;
	bool init1 = true;
	bool init4 = true;
	bool init5 = true;

	/// <summary>
	/// Set when a node is ticked and cleared by its ResetN, so a repeated reset, or a reset of a
	/// node never entered, does nothing.
	/// </summary>
	bool rst0 = false;
	bool rst1 = false;
	bool rst2 = false;
	bool rst3 = false;
	bool rst4 = false;
	bool rst5 = false;
	bool rst6 = false;

	/// <summary>
	/// Position in the CanBuild-then-Build sequence of Tick6: 0 runs CanBuild, 1 runs Build, and 2
	/// or more means done.
	/// </summary>
	int idx6 = 0;

	/// <summary>
	/// The trailing assignments restore the same idle values that Reset writes back after every
	/// reset.
	/// </summary>
	internal BTAutomationT6( Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection, bool reflectAgent ) : base()
	{
		Behave.Runtime.Core.Init();
		ID = 22;
		ActiveCollection = collection;

		ActiveContext = 22;

		LastTickedAction = 81;
		LastTicked = LastTickedAction;
		ActiveID = LastTicked;
		LastTickedDecorator = 82;

		ActiveComponent = -1;
		TickInit = false;
		TickActive = false;

		Init( agent );

		// Binds forwards found on the agent by name; see ReflectForwards below.
		if( reflectAgent )
			ReflectForwards( agent );
	}

	internal BTAutomationT6( Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection ) : this( agent, collection, true ) { }

	/// <summary>
	/// Passes false for reflection, because TickAgent and ResetAgent already call this agent type's
	/// methods through a direct cast.
	/// </summary>
	internal BTAutomationT6( BAAutomation_BLAutomation agent, Behave.Runtime.ICollection collection ) : this( agent, collection, false ) { }

	/// <summary>
	/// Sets only the tree ID: no collection, agent or Init call, unlike the other constructors.
	/// </summary>
	internal BTAutomationT6() : base()
	{
		Behave.Runtime.Core.Init();
		ID = 22;
	}

	#region Actions in library

	/// <summary>
	/// The four action ids that TickAgent, ResetAgent and the Set*Forward methods switch on.
	/// </summary>
	private static readonly int[] sa = new int[]
	{	26, //--Action in library
		30, //--Action in library
		48, //--Action in library
		69 }; //--Action in library

	public override Type LibraryActions { get { return typeof( BLAutomation.ActionType ); } }

	#endregion

	#region Tree properties

	public override string Name { get { return "Build"; } }
	public override string ToString()
	{
		return Name;
	}

	#endregion

	#region Access methods

	/// <summary>
	/// Records which node is executing and clears ActiveReferenceTree, which every TickN does on
	/// entry.
	/// </summary>
	void SetActiveComponent( int id )
	{
		ActiveComponent = id;
		ActiveReferenceTree = null;
	}

	/// <summary>
	/// Entry point for one evaluation pass. The agent and data are held only for the duration of
	/// the pass, while the root node Tick3 runs.
	/// </summary>
	public override BehaveResult Tick( IAgent agent, Tree sender, object data )
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Resources.Time;

		BehaveResult result = Tick3( sender );

		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		// A Reset called during the pass only set ResetRequest; it is carried out here once
		// TickActive is false, using the agent's own data rather than the data passed in.
		if( ResetRequest )
			Reset(agent, sender, AdapterAgentExtension.GetData(agent));
		return result;
	}

	public override void Reset( IAgent agent, Tree sender, object data )
	{
		// Reset during a tick would clear state that the running nodes still use, so it is
		// postponed to the end of Tick.
		if( TickActive ) { ResetRequest = true; return; }
		else ResetRequest = false;

		ActiveAgent = agent;
		ActiveData = data;
		Reset3( sender );
		ActiveData = null;
		ActiveAgent = null;

		LastTickedAction = 81;
		LastTicked = LastTickedAction;
		LastTickedDecorator = 82;

		ActiveContext = 22;
	}

	/// <summary>
	/// Runs one leaf action by id. With init true the init step runs first, and a Failure there
	/// skips the tick step and returns Failure. An unknown id logs an error and fails.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		BehaveResult result = BehaveResult.Success;

		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;

		switch( id )
		{
			case 26: //--Action in library
				if( init )
				{
					// If neither a forward nor a BAAutomation_BLAutomation agent is present, no
					// init runs and result stays Success, so the tick step still runs.
					if( AIFBuild != null ) result = AIFBuild( sender );
					else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitBuildAction( sender );
					if( result == BehaveResult.Failure ) break;
				}

				if( ATFBuild != null ) result = ATFBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickBuildAction( sender );
				else result = sender.ActiveAgent.Tick( sender );

				break;

			case 30: //--Action in library
				if( init )
				{
					if( AIFCanBuild != null ) result = AIFCanBuild( sender );
					else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanBuildAction( sender );
					if( result == BehaveResult.Failure ) break;
				}

				if( ATFCanBuild != null ) result = ATFCanBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanBuildAction( sender );
				else result = sender.ActiveAgent.Tick( sender );

				break;

			case 48: //--Action in library
				if( init )
				{
					if( AIFNeedsToBuild != null ) result = AIFNeedsToBuild( sender );
					else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitNeedsToBuildAction( sender );
					if( result == BehaveResult.Failure ) break;
				}

				if( ATFNeedsToBuild != null ) result = ATFNeedsToBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickNeedsToBuildAction( sender );
				else result = sender.ActiveAgent.Tick( sender );

				break;

			case 69: //--Action in library
				if( init )
				{
					if( AIFSelectBuilding != null ) result = AIFSelectBuilding( sender );
					else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectBuildingAction( sender );
					if( result == BehaveResult.Failure ) break;
				}

				if( ATFSelectBuilding != null ) result = ATFSelectBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectBuildingAction( sender );
				else result = sender.ActiveAgent.Tick( sender );

				break;

			default:
				Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
				result = BehaveResult.Failure;
				break;
		}

		// Restores the idle ActiveID and clears the parameters, so later code does not see values
		// from this call.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;

		return result;
	}

	/// <summary>
	/// Same lookup order as TickAgent, but for the reset step only. An id outside the four actions
	/// falls through the switch and changes nothing.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;

		switch( id )
		{
			case 26: //--Action in library
				if( ARFBuild != null ) ARFBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetBuildAction( sender );
				else sender.ActiveAgent.Reset( sender );

				break;

			case 30: //--Action in library
				if( ARFCanBuild != null ) ARFCanBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanBuildAction( sender );
				else sender.ActiveAgent.Reset( sender );

				break;

			case 48: //--Action in library
				if( ARFNeedsToBuild != null ) ARFNeedsToBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetNeedsToBuildAction( sender );
				else sender.ActiveAgent.Reset( sender );

				break;

			case 69: //--Action in library
				if( ARFSelectBuilding != null ) ARFSelectBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation ) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectBuildingAction( sender );
				else sender.ActiveAgent.Reset( sender );

				break;
		}

		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}

	/// <summary>
	/// Returns false for an id outside the four actions. Passing a null forward clears it, so the
	/// agent method is used again.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id )
		{
			case 26: //--Action in library
				AIFBuild = forward;
				break;

			case 30: //--Action in library
				AIFCanBuild = forward;
				break;

			case 48: //--Action in library
				AIFNeedsToBuild = forward;
				break;

			case 69: //--Action in library
				AIFSelectBuilding = forward;
				break;

			default:
				return false;
		}

		return true;
	}

	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id )
		{
			case 26: //--Action in library
				ATFBuild = forward;
				break;

			case 30: //--Action in library
				ATFCanBuild = forward;
				break;

			case 48: //--Action in library
				ATFNeedsToBuild = forward;
				break;

			case 69: //--Action in library
				ATFSelectBuilding = forward;
				break;

			default:
				return false;
		}

		return true;
	}

	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id )
		{
			case 26: //--Action in library
				ARFBuild = forward;
				break;

			case 30: //--Action in library
				ARFCanBuild = forward;
				break;

			case 48: //--Action in library
				ARFNeedsToBuild = forward;
				break;

			case 69: //--Action in library
				ARFSelectBuilding = forward;
				break;

			default:
				return false;
		}

		return true;
	}

	/// <summary>
	/// Passes each action id with the name that the base overload uses to look up its forwards on
	/// the target.
	/// </summary>
	public override void ReflectForwards( object target)
	{
		if( target == null )
			return;
		ReflectForwards( target, 26, "BuildAction" );
		ReflectForwards( target, 30, "CanBuildAction" );
		ReflectForwards( target, 48, "NeedsToBuildAction" );
		ReflectForwards( target, 69, "SelectBuildingAction" );
	}

	#endregion

	#region Ticking tree

	/// <summary>
	/// Leaf node for NeedsToBuild. Because a success is reset at once, the action is initialised
	/// and checked again on every tick that reaches it.
	/// </summary>
	BehaveResult Tick0( Tree sender )
	{
		rst0 = true;
		SetActiveComponent( 0 );

		BehaveResult result = ( sender as Tree ).TickAgent( 48, init0, sender, string.Empty, 0f );
		LastTicked = sender.LastTickedAction = 48;
		// A Running result keeps init0 false, so the next tick continues the action instead of
		// starting it over.
		init0 = result != BehaveResult.Running;

		switch( result )
		{
			case BehaveResult.Failure: //--If 'NeedsToBuild' failed, parent returns false too.
				Reset0( sender );
				return BehaveResult.Failure;

			case BehaveResult.Running: //-- 'NeedsToBuild' running, parent returns running too.
				return BehaveResult.Running;

			default: //--If result is SUCCESS, we are issuing a reset because it applies to run only once.
				Reset0( sender );
				return BehaveResult.Success;
		}
	}

	/// <summary>
	/// The rst guard makes this a no-op unless Tick0 ran since the last reset, so the action's
	/// reset step is not called twice.
	/// </summary>
	void Reset0( Tree sender )
	{
		if( !rst0 ) return; else rst0 = false;
		init0 = true;

		sender.ResetAgent( 48, sender, string.Empty, 0f );
	}

	BehaveResult Tick1( Tree sender )
	{
		rst1 = true;
		SetActiveComponent( 1 );

		BehaveResult result = ( sender as Tree ).TickAgent( 26, init1, sender, string.Empty, 0f );
		LastTicked = sender.LastTickedAction = 26;
		init1 = result != BehaveResult.Running;

		switch( result )
		{
			case BehaveResult.Failure: //--If 'Build' failed, parent returns false too.
				Reset1( sender );
				return BehaveResult.Failure;

			case BehaveResult.Running: //-- 'Build' running, parent returns running too.
				return BehaveResult.Running;

			default: //--If result is SUCCESS, we are issuing a reset because it applies to run only once.
				Reset1( sender );
				return BehaveResult.Success;
		}
	}

	void Reset1( Tree sender )
	{
		if( !rst1 ) return; else rst1 = false;
		init1 = true;

		sender.ResetAgent( 26, sender, string.Empty, 0f );
	}

	/// <summary>
	/// Runs the CanBuild/Build sequence to completion, then SelectBuilding. SelectBuilding runs
	/// whether the sequence succeeded or failed.
	/// </summary>
	BehaveResult Tick2( Tree sender )
	{
		rst2 = true;
		SetActiveComponent( 2 );

		// Running from the sequence, including after CanBuild succeeds and idx6 advances to Build,
		// is returned straight away, so SelectBuilding waits until both steps finish.
		BehaveResult result = Tick6( sender );

		switch( result )
		{
			case BehaveResult.Success:
			case BehaveResult.Failure:
				Reset6( sender );
				break;

			default:
				return result;
		}

		// A SelectBuilding success resets the whole branch and reports Running, so the branch
		// starts over on the next tick.
		switch( Tick4( sender ) )
		{
			case BehaveResult.Success:
				Reset2( sender );
				return BehaveResult.Running;

			case BehaveResult.Running:
				return BehaveResult.Running;

			// On SelectBuilding failure, the result returned is the sequence's outcome from Tick6,
			// not Failure.
			default:
				Reset2( sender );
				return result;
		}
	}

	void Reset2( Tree sender )
	{
		if( !rst2 ) return; else rst2 = false;

		Reset6( sender );
		Reset4( sender );
	}

	/// <summary>
	/// Root node: a sequence of the NeedsToBuild check and the branch in Tick2.
	/// </summary>
	BehaveResult Tick3( Tree sender )
	{
		rst3 = true;
		SetActiveComponent( 3 );

		// On failure, both children are reset. Success or Running from Tick2 is returned without
		// resetting, so the branch keeps its progress.
		switch( Tick0( sender ) )
		{
			case BehaveResult.Failure:
				Reset3( sender );
				return BehaveResult.Failure;

			case BehaveResult.Running:
				return BehaveResult.Running;

			default: //--If result is SUCCESS we continue ticking parent branch.
				return Tick2( sender );
		}
	}

	void Reset3( Tree sender )
	{
		if( !rst3 ) return; else rst3 = false;

		Reset2( sender );
		Reset0( sender );
	}

	/// <summary>
	/// Leaf node for SelectBuilding. It differs from the other leaves only in how the switch is
	/// written.
	/// </summary>
	BehaveResult Tick4( Tree sender )
	{
		rst4 = true;
		SetActiveComponent( 4 );

		BehaveResult result = ( sender as Tree ).TickAgent( 69, init4, sender, string.Empty, 0f );
		LastTicked = sender.LastTickedAction = 69;
		init4 = result != BehaveResult.Running;

		switch( result )
		{
			case BehaveResult.Failure:
				Reset4( sender );
				return BehaveResult.Failure;

			case BehaveResult.Success:
				Reset4( sender );
				return BehaveResult.Success;


			default:
				return BehaveResult.Running;
		}
	}

	void Reset4( Tree sender )
	{
		if( !rst4 ) return; else rst4 = false;
		init4 = true;

		sender.ResetAgent( 69, sender, string.Empty, 0f );
	}

	BehaveResult Tick5( Tree sender )
	{
		rst5 = true;
		SetActiveComponent( 5 );

		BehaveResult result = ( sender as Tree ).TickAgent( 30, init5, sender, string.Empty, 0f );
		LastTicked = sender.LastTickedAction = 30;
		init5 = result != BehaveResult.Running;

		switch( result )
		{
			case BehaveResult.Failure: //--If 'CanBuild' failed, parent returns false too.
				Reset5( sender );
				return BehaveResult.Failure;

			case BehaveResult.Running: //-- 'CanBuild' running, parent returns running too.
				return BehaveResult.Running;

			default: //--If result is SUCCESS, we are issuing a reset because it applies to run only once.
				Reset5( sender );
				return BehaveResult.Success;
		}
	}

	void Reset5( Tree sender )
	{
		if( !rst5 ) return; else rst5 = false;
		init5 = true;

		sender.ResetAgent( 30, sender, string.Empty, 0f );
	}

	/// <summary>
	/// Runs CanBuild then Build, one child per tick. Example: on tick A CanBuild succeeds, idx6
	/// becomes 1 and the node returns Running; on tick B Build succeeds, idx6 becomes 2 and the
	/// node resets and returns Success.
	/// </summary>
	BehaveResult Tick6( Tree sender )
	{
		rst6 = true;
		SetActiveComponent( 6 );

		BehaveResult result;
		// Any idx6 of 2 or more counts as already finished and succeeds without ticking a child.
		switch( idx6 )
		{
			case 0:
				result = Tick5( sender );
				break;

			case 1:
				result = Tick1( sender );
				break;

			default:
				Reset6( sender );
				return BehaveResult.Success;
		}

		switch( result )
		{
			case BehaveResult.Success:
				// The increment happens before the comparison, so reaching 2 ends the sequence.
				// Any lower value makes the node return Running, and the next child runs on the
				// next tick.
				if( ++idx6 >= 2 )
				{
					Reset6( sender );
					return BehaveResult.Success;
				}
				return BehaveResult.Running;

			case BehaveResult.Failure:
				Reset6( sender );
				return BehaveResult.Failure;

			default:
				return BehaveResult.Running;
		}
	}

	/// <summary>
	/// Sets idx6 back to 0, so the sequence starts again at CanBuild, and resets both children.
	/// </summary>
	void Reset6( Tree sender )
	{
		if( !rst6 ) return; else rst6 = false;

		idx6 = 0;
		Reset5( sender );
		Reset1( sender );
	}

	#endregion
}
