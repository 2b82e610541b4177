/*
 * Runs a behaviour tree over an automation agent. The root selector's ten children are nested
 * sub-trees, single actions and three short sequences, and it advances one step per call. Tick and
 * Reset wrap the node methods, publishing the agent and data during a call and deferring any reset
 * asked for mid-tick. Action nodes pass numeric ids from 24 to 80 to TickAgent or ResetAgent.
 * These route to a delegate registered through the Set*Forward methods, else to the typed agent's
 * method, else to the agent's generic hook. Per-node idx, init and rst fields hold progress
 * between calls, and the Reset chain returns them to defaults.
 */
using System;
using Behave.Runtime;

/// <summary>
/// The Tree base supplies ActiveAgent, ActiveID, ResetRequest, LastTicked and the other shared
/// state fields used here. This class overrides the base's tick, reset, dispatch and
/// forward-registration hooks.
/// </summary>
public class BTAutomationT0 : Tree 
{
	/// <summary>
	/// Each action id has three optional delegate slots. AIF* replaces the Init step, ATF* replaces
	/// the Tick step, and ARF* replaces the Reset step. All start null, and a null slot makes
	/// TickAgent or ResetAgent fall back to the agent. A forward registered for one phase therefore
	/// leaves the other two phases on their defaults.
	/// </summary>
	TickForward AIFAnyFulfilledTrades;
	TickForward ATFAnyFulfilledTrades;
	ResetForward ARFAnyFulfilledTrades;
	TickForward AIFAutoclickerLogic;
	TickForward ATFAutoclickerLogic;
	ResetForward ARFAutoclickerLogic;
	TickForward AIFBuild;
	TickForward ATFBuild;
	ResetForward ARFBuild;
	TickForward AIFBuildRandomBuilding;
	TickForward ATFBuildRandomBuilding;
	ResetForward ARFBuildRandomBuilding;
	TickForward AIFCalculateTerritoryLackingResources;
	TickForward ATFCalculateTerritoryLackingResources;
	ResetForward ARFCalculateTerritoryLackingResources;
	TickForward AIFCalculateTimeToSpeedup;
	TickForward ATFCalculateTimeToSpeedup;
	ResetForward ARFCalculateTimeToSpeedup;
	TickForward AIFCanBuild;
	TickForward ATFCanBuild;
	ResetForward ARFCanBuild;
	TickForward AIFCanBuildRandomBuilding;
	TickForward ATFCanBuildRandomBuilding;
	ResetForward ARFCanBuildRandomBuilding;
	TickForward AIFCanResizeResourceStorage;
	TickForward ATFCanResizeResourceStorage;
	ResetForward ARFCanResizeResourceStorage;
	TickForward AIFCanResizProductStorage;
	TickForward ATFCanResizProductStorage;
	ResetForward ARFCanResizProductStorage;
	TickForward AIFCanStoreItem;
	TickForward ATFCanStoreItem;
	ResetForward ARFCanStoreItem;
	/// <summary>
	/// Slots for id 35. Like every group here, they are filled only through SetInitForward,
	/// SetTickForward and SetResetForward with that id, or through the base class when
	/// ReflectForwards runs.
	/// </summary>
	TickForward AIFClickOnLevelupWindow;
	TickForward ATFClickOnLevelupWindow;
	ResetForward ARFClickOnLevelupWindow;
	TickForward AIFCollectAchievements;
	TickForward ATFCollectAchievements;
	ResetForward ARFCollectAchievements;
	TickForward AIFCollectWorldDecor;
	TickForward ATFCollectWorldDecor;
	ResetForward ARFCollectWorldDecor;
	TickForward AIFCreateActions;
	TickForward ATFCreateActions;
	ResetForward ARFCreateActions;
	TickForward AIFDefineQuestAims;
	TickForward ATFDefineQuestAims;
	ResetForward ARFDefineQuestAims;
	TickForward AIFDefineTradeAims;
	TickForward ATFDefineTradeAims;
	ResetForward ARFDefineTradeAims;
	TickForward AIFFihishFulfilledTrade;
	TickForward ATFFihishFulfilledTrade;
	ResetForward ARFFihishFulfilledTrade;
	TickForward AIFFindTerritoryToUnlock;
	TickForward ATFFindTerritoryToUnlock;
	ResetForward ARFFindTerritoryToUnlock;
	TickForward AIFHarvest;
	TickForward ATFHarvest;
	ResetForward ARFHarvest;
	TickForward AIFHasAchievement;
	TickForward ATFHasAchievement;
	ResetForward ARFHasAchievement;
	TickForward AIFHasActions;
	TickForward ATFHasActions;
	ResetForward ARFHasActions;
	TickForward AIFHasWorldDecor;
	TickForward ATFHasWorldDecor;
	ResetForward ARFHasWorldDecor;
	TickForward AIFLevelupPlaying;
	TickForward ATFLevelupPlaying;
	ResetForward ARFLevelupPlaying;
	TickForward AIFNeedsToBuild;
	TickForward ATFNeedsToBuild;
	ResetForward ARFNeedsToBuild;
	TickForward AIFNeedToOpen;
	TickForward ATFNeedToOpen;
	ResetForward ARFNeedToOpen;
	TickForward AIFOpen;
	TickForward ATFOpen;
	ResetForward ARFOpen;
	TickForward AIFPlant;
	TickForward ATFPlant;
	ResetForward ARFPlant;
	TickForward AIFProfLevelupResolve;
	TickForward ATFProfLevelupResolve;
	ResetForward ARFProfLevelupResolve;
	TickForward AIFQuicksave;
	TickForward ATFQuicksave;
	ResetForward ARFQuicksave;
	/// <summary>
	/// ResetAutomation slots belong to action id 54, the root selector's last child. The ARF slot
	/// here resets that action only and is separate from this tree's own Reset method.
	/// </summary>
	TickForward AIFResetAutomation;
	TickForward ATFResetAutomation;
	ResetForward ARFResetAutomation;
	TickForward AIFResizeProductStorage;
	TickForward ATFResizeProductStorage;
	ResetForward ARFResizeProductStorage;
	TickForward AIFResizeResourceStorage;
	TickForward ATFResizeResourceStorage;
	ResetForward ARFResizeResourceStorage;
	TickForward AIFResolveCharOrderWidget;
	TickForward ATFResolveCharOrderWidget;
	ResetForward ARFResolveCharOrderWidget;
	TickForward AIFResolveChestsUI;
	TickForward ATFResolveChestsUI;
	ResetForward ARFResolveChestsUI;
	TickForward AIFResolveCollectionsWindow;
	TickForward ATFResolveCollectionsWindow;
	ResetForward ARFResolveCollectionsWindow;
	TickForward AIFResolveDialogWindow;
	TickForward ATFResolveDialogWindow;
	ResetForward ARFResolveDialogWindow;
	TickForward AIFResolveExchangeCollection;
	TickForward ATFResolveExchangeCollection;
	ResetForward ARFResolveExchangeCollection;
	TickForward AIFResolveLockedBuildingInfoWindow;
	TickForward ATFResolveLockedBuildingInfoWindow;
	ResetForward ARFResolveLockedBuildingInfoWindow;
	TickForward AIFResolveMauiChallengeWindow;
	TickForward ATFResolveMauiChallengeWindow;
	ResetForward ARFResolveMauiChallengeWindow;
	TickForward AIFResolveNotEnoughResources;
	TickForward ATFResolveNotEnoughResources;
	ResetForward ARFResolveNotEnoughResources;
	TickForward AIFResolveOfferWindow;
	TickForward ATFResolveOfferWindow;
	ResetForward ARFResolveOfferWindow;
	TickForward AIFResolveOpenChestUI;
	TickForward ATFResolveOpenChestUI;
	ResetForward ARFResolveOpenChestUI;
	TickForward AIFResolveStorageWindow;
	TickForward ATFResolveStorageWindow;
	ResetForward ARFResolveStorageWindow;
	TickForward AIFResolveTradingWindow;
	TickForward ATFResolveTradingWindow;
	ResetForward ARFResolveTradingWindow;
	TickForward AIFSelectBuilding;
	TickForward ATFSelectBuilding;
	ResetForward ARFSelectBuilding;
	TickForward AIFSelectRandomCollectContract;
	TickForward ATFSelectRandomCollectContract;
	ResetForward ARFSelectRandomCollectContract;
	TickForward AIFSelectToOpen;
	TickForward ATFSelectToOpen;
	ResetForward ARFSelectToOpen;
	TickForward AIFSelectVTCollectContract;
	TickForward ATFSelectVTCollectContract;
	ResetForward ARFSelectVTCollectContract;
	TickForward AIFSelectVTStartContract;
	TickForward ATFSelectVTStartContract;
	ResetForward ARFSelectVTStartContract;
	TickForward AIFShouldCollectWorldDecor;
	TickForward ATFShouldCollectWorldDecor;
	ResetForward ARFShouldCollectWorldDecor;
	TickForward AIFShouldRecalculateAims;
	TickForward ATFShouldRecalculateAims;
	ResetForward ARFShouldRecalculateAims;
	TickForward AIFSpeedup;
	TickForward ATFSpeedup;
	ResetForward ARFSpeedup;
	/// <summary>
	/// Slots for ids 77 and 78 back the second and third children the root selector tries. Forwards
	/// registered here therefore run ahead of most of the tree's other work.
	/// </summary>
	TickForward AIFTapOnFocusedBuilding;
	TickForward ATFTapOnFocusedBuilding;
	ResetForward ARFTapOnFocusedBuilding;
	TickForward AIFTapOnFocusedDecor;
	TickForward ATFTapOnFocusedDecor;
	ResetForward ARFTapOnFocusedDecor;
	TickForward AIFTestStartContract;
	TickForward ATFTestStartContract;
	ResetForward ARFTestStartContract;
	TickForward AIFUnlockTerritory;
	TickForward ATFUnlockTerritory;
	ResetForward ARFUnlockTerritory;
	/// <summary>
	/// Prepares the tree for its first tick. Every agent node starts with init set, so its first
	/// TickAgent call runs the Init step, and every reference node gets its own new sub-tree
	/// instance. When reflectAgent is true, ReflectForwards runs on the agent after Init.
	/// </summary>
	internal BTAutomationT0( IAgent agent, ICollection collection, bool reflectAgent )
	{
		// The eight agent nodes (components 2, 3, 5, 6, 11, 15, 16, 17) start with init true, so
		// each node's first call runs its Init step.
		this.init2 = true;
		this.init3 = true;
		this.init5 = true;
		this.init6 = true;
		this.init11 = true;
		this.init15 = true;
		this.init16 = true;
		this.init17 = true;
		// There is one sub-tree per reference node, and the numeric suffix is the component id.
		// SetActiveComponent maps that same id back to this instance.
		this.ref1 = new BTAutomationT10();
		this.ref7 = new BTAutomationT12();
		this.ref8 = new BTAutomationT13();
		this.ref9 = new BTAutomationT11();
		this.ref12 = new BTAutomationT5();
		this.ref13 = new BTAutomationT9();
		Core.Init();
		ActiveCollection = collection; 
		// Reset restores the same context value, so a newly built tree and a reset tree present
		// the same markers.
		ActiveContext = 22; 
		// 81 is one past the highest action id, 80. TickAgent and ResetAgent also set ActiveID
		// back to 81 when they return, so 81 marks that no dispatch is in progress.
		LastTickedAction = LastTicked = ActiveID = 81; 
		// The decorator marker starts at 82. Reset later sets it to ActiveID, which is 81 at that
		// point.
		LastTickedDecorator = 82; 
		// -1 means no node has run yet. The first Tick0 call sets it to 0.
		ActiveComponent = -1; 
		TickInit = TickActive = false; 
		// Base initialisation with the agent runs before ReflectForwards, so forwards are
		// registered on an already initialised tree.
		Init( agent );
		if( reflectAgent )
			ReflectForwards( agent );
	}
	/// <summary>
	/// Callers holding only an IAgent go through ReflectForwards. A BAAutomation_BLAutomation
	/// argument binds to the next overload instead, because C# picks the more specific parameter
	/// type.
	/// </summary>
	internal BTAutomationT0( IAgent agent, ICollection collection ) : this( agent, collection, true ) { }
	/// <summary>
	/// This overload skips ReflectForwards. When no forward is registered, TickAgent and ResetAgent
	/// already call this agent type's *Action methods directly.
	/// </summary>
	internal BTAutomationT0( BAAutomation_BLAutomation agent, ICollection collection ) : this( (IAgent)agent, collection, false ) { }
	/// <summary>
	/// There is one flag per agent node. True means its next TickAgent call runs Init first. A node
	/// sets it false while its action returns Running, and back to true on completion or reset.
	/// </summary>
	bool init2 = true;
	bool init3 = true;
	bool init5 = true;
	bool init6 = true;
	bool init11 = true;
	bool init15 = true;
	bool init16 = true;
	bool init17 = true;
	/// <summary>
	/// These are the reference nodes, named by component id. Each wraps a separate tree instance,
	/// whose own indexes and flags persist between calls while it is Running.
	/// </summary>
	BTAutomationT10 ref1 = new BTAutomationT10();
	BTAutomationT12 ref7 = new BTAutomationT12();
	BTAutomationT13 ref8 = new BTAutomationT13();
	BTAutomationT11 ref9 = new BTAutomationT11();
	BTAutomationT5 ref12 = new BTAutomationT5();
	BTAutomationT9 ref13 = new BTAutomationT9();
	/// <summary>
	/// Unlike the agent constructors, this one neither calls Init nor sets the id markers. Node
	/// state comes only from the field initializers.
	/// </summary>
	internal BTAutomationT0() : base()
	{
		Core.Init();
	}
	/// <summary>
	/// Lists the action ids 24 through 80 in ascending order. This is the same range accepted by
	/// TickAgent, ResetAgent, the Set*Forward methods and ReflectForwards.
	/// </summary>
	static int[] sa = new int[] { 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80 };
	/// <summary>
	/// Reports BLAutomation.ActionType, not the Brineria enum, as the type naming this tree's
	/// actions.
	/// </summary>
	public override Type LibraryActions { get { return typeof( BLAutomation.ActionType ); } }
	/// <summary>
	/// ToString returns this fixed name, so anything printing the tree shows Simple rather than the
	/// class name.
	/// </summary>
	public override string Name { get { return "Simple"; } } 
	public override string ToString() { return Name; }
	/// <summary>
	/// Records which node is executing. For the six reference nodes (1, 7, 8, 9, 12, 13) it also
	/// exposes that node's sub-tree as ActiveReferenceTree. Every other id, including the
	/// composites 0, 4, 10 and 14, clears it to null. For example, Tick8 calls
	/// SetActiveComponent(8), which points ActiveReferenceTree at ref8.
	/// </summary>
	void SetActiveComponent( int id ) { ActiveComponent = id; switch( id ) {
			case 1: ActiveReferenceTree = ref1; break;
			case 7: ActiveReferenceTree = ref7; break;
			case 8: ActiveReferenceTree = ref8; break;
			case 9: ActiveReferenceTree = ref9; break;
			case 12: ActiveReferenceTree = ref12; break;
			case 13: ActiveReferenceTree = ref13; break;
			default: ActiveReferenceTree = null;
			break; } }
	/// <summary>
	/// Publishes agent and data on this tree for one pass of the root selector, then clears them.
	/// TickActive stays true throughout, so a Reset arriving during the pass only sets
	/// ResetRequest. The deferred reset runs after the pass, and the result computed before it is
	/// still returned.
	/// </summary>
	public override BehaveResult Tick( IAgent agent, Tree sender, object data )
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		// The stamp is taken before the pass, so it records when this tick began.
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
	/// A Reset during a tick only flags the request; Tick performs it once the pass ends. Otherwise
	/// it unwinds all node state through Reset0 and restores the id and context markers.
	/// ResetRequest is cleared first, so a later tick does not reset again.
	/// </summary>
	public override void Reset( IAgent agent, Tree sender, object data )
	{
		if( TickActive ) { ResetRequest = true; return; }
		ResetRequest = false;
		// Agent and data are published while Reset0 runs because reference nodes read them from
		// sender when resetting their sub-trees.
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
	/// Routes one action id to its code. With init true the Init step runs first, and an Init
	/// Failure returns Failure without ticking. The Tick step uses the ATF delegate, else the typed
	/// agent's Tick*Action, else the agent's generic Tick. Init has no generic fallback: with
	/// neither delegate nor typed agent, the result stays Success and Tick follows. Unknown ids log
	/// an error and fail.
	/// </summary>
	public override BehaveResult TickAgent( int id, bool init, Tree sender, string stringParameter, float floatParameter )
	{
		// Starting at Success means that a missing Init implementation does not block the Tick
		// step.
		BehaveResult __result__ = BehaveResult.Success;
		// ActiveID, TickInit and the two parameters are visible to the called action for the whole
		// call. They are restored after the switch.
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		// Dispatch reads sender.ActiveAgent, so the agent checked is the one on the tree passed as
		// sender, not necessarily this tree's.
		switch( id ) {
		case 24: 	// AnyFulfilledTradesAction
			// Every case below follows this pattern: forward first, typed agent second. An agent
			// of another type skips Init and reaches the generic Tick.
			if( init )
			{
				if( AIFAnyFulfilledTrades != null )
					__result__ = AIFAnyFulfilledTrades( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitAnyFulfilledTradesAction( sender );
				// A Failure from Init ends the case here. Running or Success from Init both go on
				// to the Tick step within the same call.
				if( __result__ == BehaveResult.Failure )
					break;
			}
			// This is the Tick step. Its result replaces whatever Init returned and is what the
			// calling node sees.
			if( ATFAnyFulfilledTrades != null )
				__result__ = ATFAnyFulfilledTrades( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickAnyFulfilledTradesAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// This tree's own node at component 11 ticks id 25, the first step of the autoclicker
		// sequence.
		case 25: 	// AutoclickerLogicAction
			if( init )
			{
				if( AIFAutoclickerLogic != null )
					__result__ = AIFAutoclickerLogic( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitAutoclickerLogicAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFAutoclickerLogic != null )
				__result__ = ATFAutoclickerLogic( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickAutoclickerLogicAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 26: 	// BuildAction
			if( init )
			{
				if( AIFBuild != null )
					__result__ = AIFBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitBuildAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFBuild != null )
				__result__ = ATFBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickBuildAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 27 is the second step of the build sequence (component 16). It runs only on a call
		// after id 31 succeeded.
		case 27: 	// BuildRandomBuildingAction
			if( init )
			{
				if( AIFBuildRandomBuilding != null )
					__result__ = AIFBuildRandomBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitBuildRandomBuildingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFBuildRandomBuilding != null )
				__result__ = ATFBuildRandomBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickBuildRandomBuildingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 28: 	// CalculateTerritoryLackingResourcesAction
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
		case 29: 	// CalculateTimeToSpeedupAction
			if( init )
			{
				if( AIFCalculateTimeToSpeedup != null )
					__result__ = AIFCalculateTimeToSpeedup( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCalculateTimeToSpeedupAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCalculateTimeToSpeedup != null )
				__result__ = ATFCalculateTimeToSpeedup( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCalculateTimeToSpeedupAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 30: 	// CanBuildAction
			if( init )
			{
				if( AIFCanBuild != null )
					__result__ = AIFCanBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanBuildAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCanBuild != null )
				__result__ = ATFCanBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanBuildAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 31 is the first step of the build sequence (component 15). Its Failure fails that
		// sequence, and the root selector then moves to ResetAutomation.
		case 31: 	// CanBuildRandomBuildingAction
			if( init )
			{
				if( AIFCanBuildRandomBuilding != null )
					__result__ = AIFCanBuildRandomBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanBuildRandomBuildingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCanBuildRandomBuilding != null )
				__result__ = ATFCanBuildRandomBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanBuildRandomBuildingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 32: 	// CanResizeResourceStorageAction
			if( init )
			{
				if( AIFCanResizeResourceStorage != null )
					__result__ = AIFCanResizeResourceStorage( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanResizeResourceStorageAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCanResizeResourceStorage != null )
				__result__ = ATFCanResizeResourceStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanResizeResourceStorageAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 33: 	// CanResizProductStorageAction
			if( init )
			{
				if( AIFCanResizProductStorage != null )
					__result__ = AIFCanResizProductStorage( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanResizProductStorageAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCanResizProductStorage != null )
				__result__ = ATFCanResizProductStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanResizProductStorageAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 34: 	// CanStoreItemAction
			if( init )
			{
				if( AIFCanStoreItem != null )
					__result__ = AIFCanStoreItem( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanStoreItemAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCanStoreItem != null )
				__result__ = ATFCanStoreItem( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanStoreItemAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 35: 	// ClickOnLevelupWindowAction
			if( init )
			{
				if( AIFClickOnLevelupWindow != null )
					__result__ = AIFClickOnLevelupWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitClickOnLevelupWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFClickOnLevelupWindow != null )
				__result__ = ATFClickOnLevelupWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickClickOnLevelupWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 36 runs from component 6, only after id 44 succeeded on an earlier call.
		case 36: 	// CollectAchievementsAction
			if( init )
			{
				if( AIFCollectAchievements != null )
					__result__ = AIFCollectAchievements( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCollectAchievementsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCollectAchievements != null )
				__result__ = ATFCollectAchievements( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCollectAchievementsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 37: 	// CollectWorldDecorAction
			if( init )
			{
				if( AIFCollectWorldDecor != null )
					__result__ = AIFCollectWorldDecor( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCollectWorldDecorAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCollectWorldDecor != null )
				__result__ = ATFCollectWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCollectWorldDecorAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 38: 	// CreateActionsAction
			if( init )
			{
				if( AIFCreateActions != null )
					__result__ = AIFCreateActions( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCreateActionsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFCreateActions != null )
				__result__ = ATFCreateActions( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCreateActionsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 39: 	// DefineQuestAimsAction
			if( init )
			{
				if( AIFDefineQuestAims != null )
					__result__ = AIFDefineQuestAims( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitDefineQuestAimsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFDefineQuestAims != null )
				__result__ = ATFDefineQuestAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickDefineQuestAimsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 40: 	// DefineTradeAimsAction
			if( init )
			{
				if( AIFDefineTradeAims != null )
					__result__ = AIFDefineTradeAims( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitDefineTradeAimsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFDefineTradeAims != null )
				__result__ = ATFDefineTradeAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickDefineTradeAimsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 41: 	// FihishFulfilledTradeAction
			if( init )
			{
				if( AIFFihishFulfilledTrade != null )
					__result__ = AIFFihishFulfilledTrade( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitFihishFulfilledTradeAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFFihishFulfilledTrade != null )
				__result__ = ATFFihishFulfilledTrade( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickFihishFulfilledTradeAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 42: 	// FindTerritoryToUnlockAction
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
		case 43: 	// HarvestAction
			if( init )
			{
				if( AIFHarvest != null )
					__result__ = AIFHarvest( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitHarvestAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFHarvest != null )
				__result__ = ATFHarvest( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickHarvestAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 44 opens the achievement sequence (component 5). Its Failure makes the root selector
		// try its next child on the following call.
		case 44: 	// HasAchievementAction
			if( init )
			{
				if( AIFHasAchievement != null )
					__result__ = AIFHasAchievement( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitHasAchievementAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFHasAchievement != null )
				__result__ = ATFHasAchievement( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickHasAchievementAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 45: 	// HasActionsAction
			if( init )
			{
				if( AIFHasActions != null )
					__result__ = AIFHasActions( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitHasActionsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFHasActions != null )
				__result__ = ATFHasActions( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickHasActionsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 46: 	// HasWorldDecorAction
			if( init )
			{
				if( AIFHasWorldDecor != null )
					__result__ = AIFHasWorldDecor( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitHasWorldDecorAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFHasWorldDecor != null )
				__result__ = ATFHasWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickHasWorldDecorAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 47: 	// LevelupPlayingAction
			if( init )
			{
				if( AIFLevelupPlaying != null )
					__result__ = AIFLevelupPlaying( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitLevelupPlayingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFLevelupPlaying != null )
				__result__ = ATFLevelupPlaying( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickLevelupPlayingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 48: 	// NeedsToBuildAction
			if( init )
			{
				if( AIFNeedsToBuild != null )
					__result__ = AIFNeedsToBuild( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitNeedsToBuildAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFNeedsToBuild != null )
				__result__ = ATFNeedsToBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickNeedsToBuildAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 49: 	// NeedToOpenAction
			if( init )
			{
				if( AIFNeedToOpen != null )
					__result__ = AIFNeedToOpen( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitNeedToOpenAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFNeedToOpen != null )
				__result__ = ATFNeedToOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickNeedToOpenAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 50: 	// OpenAction
			if( init )
			{
				if( AIFOpen != null )
					__result__ = AIFOpen( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitOpenAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFOpen != null )
				__result__ = ATFOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickOpenAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 51: 	// PlantAction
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
		case 52: 	// ProfLevelupResolveAction
			if( init )
			{
				if( AIFProfLevelupResolve != null )
					__result__ = AIFProfLevelupResolve( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitProfLevelupResolveAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFProfLevelupResolve != null )
				__result__ = ATFProfLevelupResolve( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickProfLevelupResolveAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 53: 	// QuicksaveAction
			if( init )
			{
				if( AIFQuicksave != null )
					__result__ = AIFQuicksave( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitQuicksaveAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFQuicksave != null )
				__result__ = ATFQuicksave( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickQuicksaveAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 54 runs from the root selector's last child (component 17). If it fails, the whole
		// tree reports Failure.
		case 54: 	// ResetAutomationAction
			if( init )
			{
				if( AIFResetAutomation != null )
					__result__ = AIFResetAutomation( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResetAutomationAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResetAutomation != null )
				__result__ = ATFResetAutomation( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResetAutomationAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 55: 	// ResizeProductStorageAction
			if( init )
			{
				if( AIFResizeProductStorage != null )
					__result__ = AIFResizeProductStorage( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResizeProductStorageAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResizeProductStorage != null )
				__result__ = ATFResizeProductStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResizeProductStorageAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 56: 	// ResizeResourceStorageAction
			if( init )
			{
				if( AIFResizeResourceStorage != null )
					__result__ = AIFResizeResourceStorage( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResizeResourceStorageAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResizeResourceStorage != null )
				__result__ = ATFResizeResourceStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResizeResourceStorageAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 57: 	// ResolveCharOrderWidgetAction
			if( init )
			{
				if( AIFResolveCharOrderWidget != null )
					__result__ = AIFResolveCharOrderWidget( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveCharOrderWidgetAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveCharOrderWidget != null )
				__result__ = ATFResolveCharOrderWidget( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveCharOrderWidgetAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 58: 	// ResolveChestsUIAction
			if( init )
			{
				if( AIFResolveChestsUI != null )
					__result__ = AIFResolveChestsUI( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveChestsUIAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveChestsUI != null )
				__result__ = ATFResolveChestsUI( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveChestsUIAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 59: 	// ResolveCollectionsWindowAction
			if( init )
			{
				if( AIFResolveCollectionsWindow != null )
					__result__ = AIFResolveCollectionsWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveCollectionsWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveCollectionsWindow != null )
				__result__ = ATFResolveCollectionsWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveCollectionsWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 60: 	// ResolveDialogWindowAction
			if( init )
			{
				if( AIFResolveDialogWindow != null )
					__result__ = AIFResolveDialogWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveDialogWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveDialogWindow != null )
				__result__ = ATFResolveDialogWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveDialogWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 61: 	// ResolveExchangeCollectionAction
			if( init )
			{
				if( AIFResolveExchangeCollection != null )
					__result__ = AIFResolveExchangeCollection( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveExchangeCollectionAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveExchangeCollection != null )
				__result__ = ATFResolveExchangeCollection( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveExchangeCollectionAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 62: 	// ResolveLockedBuildingInfoWindowAction
			if( init )
			{
				if( AIFResolveLockedBuildingInfoWindow != null )
					__result__ = AIFResolveLockedBuildingInfoWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveLockedBuildingInfoWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveLockedBuildingInfoWindow != null )
				__result__ = ATFResolveLockedBuildingInfoWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveLockedBuildingInfoWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 63: 	// ResolveMauiChallengeWindowAction
			if( init )
			{
				if( AIFResolveMauiChallengeWindow != null )
					__result__ = AIFResolveMauiChallengeWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveMauiChallengeWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveMauiChallengeWindow != null )
				__result__ = ATFResolveMauiChallengeWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveMauiChallengeWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 64: 	// ResolveNotEnoughResourcesAction
			if( init )
			{
				if( AIFResolveNotEnoughResources != null )
					__result__ = AIFResolveNotEnoughResources( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveNotEnoughResourcesAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveNotEnoughResources != null )
				__result__ = ATFResolveNotEnoughResources( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveNotEnoughResourcesAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 65: 	// ResolveOfferWindowAction
			if( init )
			{
				if( AIFResolveOfferWindow != null )
					__result__ = AIFResolveOfferWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveOfferWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveOfferWindow != null )
				__result__ = ATFResolveOfferWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveOfferWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 66: 	// ResolveOpenChestUIAction
			if( init )
			{
				if( AIFResolveOpenChestUI != null )
					__result__ = AIFResolveOpenChestUI( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveOpenChestUIAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveOpenChestUI != null )
				__result__ = ATFResolveOpenChestUI( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveOpenChestUIAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 67: 	// ResolveStorageWindowAction
			if( init )
			{
				if( AIFResolveStorageWindow != null )
					__result__ = AIFResolveStorageWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveStorageWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveStorageWindow != null )
				__result__ = ATFResolveStorageWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveStorageWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 68: 	// ResolveTradingWindowAction
			if( init )
			{
				if( AIFResolveTradingWindow != null )
					__result__ = AIFResolveTradingWindow( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResolveTradingWindowAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFResolveTradingWindow != null )
				__result__ = ATFResolveTradingWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveTradingWindowAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 69: 	// SelectBuildingAction
			if( init )
			{
				if( AIFSelectBuilding != null )
					__result__ = AIFSelectBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectBuildingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSelectBuilding != null )
				__result__ = ATFSelectBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectBuildingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 70: 	// SelectRandomCollectContractAction
			if( init )
			{
				if( AIFSelectRandomCollectContract != null )
					__result__ = AIFSelectRandomCollectContract( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectRandomCollectContractAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSelectRandomCollectContract != null )
				__result__ = ATFSelectRandomCollectContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectRandomCollectContractAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 71: 	// SelectToOpenAction
			if( init )
			{
				if( AIFSelectToOpen != null )
					__result__ = AIFSelectToOpen( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectToOpenAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSelectToOpen != null )
				__result__ = ATFSelectToOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectToOpenAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 72: 	// SelectVTCollectContractAction
			if( init )
			{
				if( AIFSelectVTCollectContract != null )
					__result__ = AIFSelectVTCollectContract( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectVTCollectContractAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSelectVTCollectContract != null )
				__result__ = ATFSelectVTCollectContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectVTCollectContractAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 73: 	// SelectVTStartContractAction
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
		case 74: 	// ShouldCollectWorldDecorAction
			if( init )
			{
				if( AIFShouldCollectWorldDecor != null )
					__result__ = AIFShouldCollectWorldDecor( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitShouldCollectWorldDecorAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFShouldCollectWorldDecor != null )
				__result__ = ATFShouldCollectWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickShouldCollectWorldDecorAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 75: 	// ShouldRecalculateAimsAction
			if( init )
			{
				if( AIFShouldRecalculateAims != null )
					__result__ = AIFShouldRecalculateAims( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitShouldRecalculateAimsAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFShouldRecalculateAims != null )
				__result__ = ATFShouldRecalculateAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickShouldRecalculateAimsAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 76: 	// SpeedupAction
			if( init )
			{
				if( AIFSpeedup != null )
					__result__ = AIFSpeedup( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSpeedupAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFSpeedup != null )
				__result__ = ATFSpeedup( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSpeedupAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 77 runs from component 2, the root's second child. It is tried only after the T10
		// sub-tree failed on an earlier call.
		case 77: 	// TapOnFocusedBuildingAction
			if( init )
			{
				if( AIFTapOnFocusedBuilding != null )
					__result__ = AIFTapOnFocusedBuilding( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitTapOnFocusedBuildingAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFTapOnFocusedBuilding != null )
				__result__ = ATFTapOnFocusedBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickTapOnFocusedBuildingAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		// Id 78 runs from component 3, tried after both the T10 sub-tree and id 77 failed.
		case 78: 	// TapOnFocusedDecorAction
			if( init )
			{
				if( AIFTapOnFocusedDecor != null )
					__result__ = AIFTapOnFocusedDecor( sender );
				else if( sender.ActiveAgent is BAAutomation_BLAutomation )
					__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitTapOnFocusedDecorAction( sender );
				if( __result__ == BehaveResult.Failure )
					break;
			}
			if( ATFTapOnFocusedDecor != null )
				__result__ = ATFTapOnFocusedDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				__result__ = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickTapOnFocusedDecorAction( sender );
			else
				__result__ = sender.ActiveAgent.Tick( sender );
			break;
		case 79: 	// TestStartContractAction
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
		case 80: 	// UnlockTerritoryAction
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
			// Ids outside 24..80, including the idle marker 81, end up here. The caller sees
			// Failure, which a parent selector treats like any other failed child.
			Resources.LogError( "Tree evaluation error: Invalid ID: " + id );
			__result__ = BehaveResult.Failure;
			break;
		}
		// These are restored on every exit path, including an Init-failure break and an invalid
		// id. One action's id and parameters therefore never carry into the next call.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
		return __result__;
	}
	/// <summary>
	/// Routes a reset for an action id to the ARF delegate, else the typed agent's Reset*Action,
	/// else the agent's generic Reset. Unlike TickAgent, this switch has no default case, so an
	/// unknown id is ignored without logging. ActiveID and the parameters are set for the call and
	/// restored afterwards.
	/// </summary>
	public override void ResetAgent( int id, Tree sender, string stringParameter, float floatParameter )
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		// Agent nodes call this after every Success or Failure of their action, and again only if
		// a parent reset reaches a node still marked as ticked.
		switch( id ) {
		case 24: 	// AnyFulfilledTradesAction
			if( ARFAnyFulfilledTrades != null )
				ARFAnyFulfilledTrades( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetAnyFulfilledTradesAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 25: 	// AutoclickerLogicAction
			if( ARFAutoclickerLogic != null )
				ARFAutoclickerLogic( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetAutoclickerLogicAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 26: 	// BuildAction
			if( ARFBuild != null )
				ARFBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetBuildAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 27: 	// BuildRandomBuildingAction
			if( ARFBuildRandomBuilding != null )
				ARFBuildRandomBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetBuildRandomBuildingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 28: 	// CalculateTerritoryLackingResourcesAction
			if( ARFCalculateTerritoryLackingResources != null )
				ARFCalculateTerritoryLackingResources( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCalculateTerritoryLackingResourcesAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 29: 	// CalculateTimeToSpeedupAction
			if( ARFCalculateTimeToSpeedup != null )
				ARFCalculateTimeToSpeedup( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCalculateTimeToSpeedupAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 30: 	// CanBuildAction
			if( ARFCanBuild != null )
				ARFCanBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanBuildAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 31: 	// CanBuildRandomBuildingAction
			if( ARFCanBuildRandomBuilding != null )
				ARFCanBuildRandomBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanBuildRandomBuildingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 32: 	// CanResizeResourceStorageAction
			if( ARFCanResizeResourceStorage != null )
				ARFCanResizeResourceStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanResizeResourceStorageAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 33: 	// CanResizProductStorageAction
			if( ARFCanResizProductStorage != null )
				ARFCanResizProductStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanResizProductStorageAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 34: 	// CanStoreItemAction
			if( ARFCanStoreItem != null )
				ARFCanStoreItem( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanStoreItemAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 35: 	// ClickOnLevelupWindowAction
			if( ARFClickOnLevelupWindow != null )
				ARFClickOnLevelupWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetClickOnLevelupWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 36: 	// CollectAchievementsAction
			if( ARFCollectAchievements != null )
				ARFCollectAchievements( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCollectAchievementsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 37: 	// CollectWorldDecorAction
			if( ARFCollectWorldDecor != null )
				ARFCollectWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCollectWorldDecorAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 38: 	// CreateActionsAction
			if( ARFCreateActions != null )
				ARFCreateActions( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCreateActionsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 39: 	// DefineQuestAimsAction
			if( ARFDefineQuestAims != null )
				ARFDefineQuestAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetDefineQuestAimsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 40: 	// DefineTradeAimsAction
			if( ARFDefineTradeAims != null )
				ARFDefineTradeAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetDefineTradeAimsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 41: 	// FihishFulfilledTradeAction
			if( ARFFihishFulfilledTrade != null )
				ARFFihishFulfilledTrade( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetFihishFulfilledTradeAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 42: 	// FindTerritoryToUnlockAction
			if( ARFFindTerritoryToUnlock != null )
				ARFFindTerritoryToUnlock( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetFindTerritoryToUnlockAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 43: 	// HarvestAction
			if( ARFHarvest != null )
				ARFHarvest( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHarvestAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 44: 	// HasAchievementAction
			if( ARFHasAchievement != null )
				ARFHasAchievement( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHasAchievementAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 45: 	// HasActionsAction
			if( ARFHasActions != null )
				ARFHasActions( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHasActionsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 46: 	// HasWorldDecorAction
			if( ARFHasWorldDecor != null )
				ARFHasWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHasWorldDecorAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 47: 	// LevelupPlayingAction
			if( ARFLevelupPlaying != null )
				ARFLevelupPlaying( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetLevelupPlayingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 48: 	// NeedsToBuildAction
			if( ARFNeedsToBuild != null )
				ARFNeedsToBuild( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetNeedsToBuildAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 49: 	// NeedToOpenAction
			if( ARFNeedToOpen != null )
				ARFNeedToOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetNeedToOpenAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 50: 	// OpenAction
			if( ARFOpen != null )
				ARFOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetOpenAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 51: 	// PlantAction
			if( ARFPlant != null )
				ARFPlant( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetPlantAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 52: 	// ProfLevelupResolveAction
			if( ARFProfLevelupResolve != null )
				ARFProfLevelupResolve( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetProfLevelupResolveAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 53: 	// QuicksaveAction
			if( ARFQuicksave != null )
				ARFQuicksave( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetQuicksaveAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		// This resets only the action state behind id 54 on the agent. It does not reset this
		// tree.
		case 54: 	// ResetAutomationAction
			if( ARFResetAutomation != null )
				ARFResetAutomation( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResetAutomationAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 55: 	// ResizeProductStorageAction
			if( ARFResizeProductStorage != null )
				ARFResizeProductStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResizeProductStorageAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 56: 	// ResizeResourceStorageAction
			if( ARFResizeResourceStorage != null )
				ARFResizeResourceStorage( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResizeResourceStorageAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 57: 	// ResolveCharOrderWidgetAction
			if( ARFResolveCharOrderWidget != null )
				ARFResolveCharOrderWidget( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveCharOrderWidgetAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 58: 	// ResolveChestsUIAction
			if( ARFResolveChestsUI != null )
				ARFResolveChestsUI( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveChestsUIAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 59: 	// ResolveCollectionsWindowAction
			if( ARFResolveCollectionsWindow != null )
				ARFResolveCollectionsWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveCollectionsWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 60: 	// ResolveDialogWindowAction
			if( ARFResolveDialogWindow != null )
				ARFResolveDialogWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveDialogWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 61: 	// ResolveExchangeCollectionAction
			if( ARFResolveExchangeCollection != null )
				ARFResolveExchangeCollection( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveExchangeCollectionAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 62: 	// ResolveLockedBuildingInfoWindowAction
			if( ARFResolveLockedBuildingInfoWindow != null )
				ARFResolveLockedBuildingInfoWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveLockedBuildingInfoWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 63: 	// ResolveMauiChallengeWindowAction
			if( ARFResolveMauiChallengeWindow != null )
				ARFResolveMauiChallengeWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveMauiChallengeWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 64: 	// ResolveNotEnoughResourcesAction
			if( ARFResolveNotEnoughResources != null )
				ARFResolveNotEnoughResources( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveNotEnoughResourcesAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 65: 	// ResolveOfferWindowAction
			if( ARFResolveOfferWindow != null )
				ARFResolveOfferWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveOfferWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 66: 	// ResolveOpenChestUIAction
			if( ARFResolveOpenChestUI != null )
				ARFResolveOpenChestUI( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveOpenChestUIAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 67: 	// ResolveStorageWindowAction
			if( ARFResolveStorageWindow != null )
				ARFResolveStorageWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveStorageWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 68: 	// ResolveTradingWindowAction
			if( ARFResolveTradingWindow != null )
				ARFResolveTradingWindow( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResolveTradingWindowAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 69: 	// SelectBuildingAction
			if( ARFSelectBuilding != null )
				ARFSelectBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectBuildingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 70: 	// SelectRandomCollectContractAction
			if( ARFSelectRandomCollectContract != null )
				ARFSelectRandomCollectContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectRandomCollectContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 71: 	// SelectToOpenAction
			if( ARFSelectToOpen != null )
				ARFSelectToOpen( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectToOpenAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 72: 	// SelectVTCollectContractAction
			if( ARFSelectVTCollectContract != null )
				ARFSelectVTCollectContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTCollectContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 73: 	// SelectVTStartContractAction
			if( ARFSelectVTStartContract != null )
				ARFSelectVTStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTStartContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 74: 	// ShouldCollectWorldDecorAction
			if( ARFShouldCollectWorldDecor != null )
				ARFShouldCollectWorldDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetShouldCollectWorldDecorAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 75: 	// ShouldRecalculateAimsAction
			if( ARFShouldRecalculateAims != null )
				ARFShouldRecalculateAims( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetShouldRecalculateAimsAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 76: 	// SpeedupAction
			if( ARFSpeedup != null )
				ARFSpeedup( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSpeedupAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 77: 	// TapOnFocusedBuildingAction
			if( ARFTapOnFocusedBuilding != null )
				ARFTapOnFocusedBuilding( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetTapOnFocusedBuildingAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 78: 	// TapOnFocusedDecorAction
			if( ARFTapOnFocusedDecor != null )
				ARFTapOnFocusedDecor( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetTapOnFocusedDecorAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 79: 	// TestStartContractAction
			if( ARFTestStartContract != null )
				ARFTestStartContract( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetTestStartContractAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		case 80: 	// UnlockTerritoryAction
			if( ARFUnlockTerritory != null )
				ARFUnlockTerritory( sender );
			else if( sender.ActiveAgent is BAAutomation_BLAutomation )
				((BAAutomation_BLAutomation)sender.ActiveAgent).ResetUnlockTerritoryAction( sender );
			else
				sender.ActiveAgent.Reset( sender );
			break;
		}
		// This restores the same idle markers as the end of TickAgent.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0f;
	}
	/// <summary>
	/// Stores the delegate for the Init step of an id and returns true. For ids outside 24..80 it
	/// returns false and stores nothing. A second call for the same id replaces the first, and
	/// passing null restores the agent fallback in TickAgent.
	/// </summary>
	public override bool SetInitForward( int id, TickForward forward )
	{
		switch( id ) {
		case 24: AIFAnyFulfilledTrades = forward;break;
		case 25: AIFAutoclickerLogic = forward;break;
		case 26: AIFBuild = forward;break;
		case 27: AIFBuildRandomBuilding = forward;break;
		case 28: AIFCalculateTerritoryLackingResources = forward;break;
		case 29: AIFCalculateTimeToSpeedup = forward;break;
		case 30: AIFCanBuild = forward;break;
		case 31: AIFCanBuildRandomBuilding = forward;break;
		case 32: AIFCanResizeResourceStorage = forward;break;
		case 33: AIFCanResizProductStorage = forward;break;
		case 34: AIFCanStoreItem = forward;break;
		case 35: AIFClickOnLevelupWindow = forward;break;
		case 36: AIFCollectAchievements = forward;break;
		case 37: AIFCollectWorldDecor = forward;break;
		case 38: AIFCreateActions = forward;break;
		case 39: AIFDefineQuestAims = forward;break;
		case 40: AIFDefineTradeAims = forward;break;
		case 41: AIFFihishFulfilledTrade = forward;break;
		case 42: AIFFindTerritoryToUnlock = forward;break;
		case 43: AIFHarvest = forward;break;
		case 44: AIFHasAchievement = forward;break;
		case 45: AIFHasActions = forward;break;
		case 46: AIFHasWorldDecor = forward;break;
		case 47: AIFLevelupPlaying = forward;break;
		case 48: AIFNeedsToBuild = forward;break;
		case 49: AIFNeedToOpen = forward;break;
		case 50: AIFOpen = forward;break;
		case 51: AIFPlant = forward;break;
		case 52: AIFProfLevelupResolve = forward;break;
		case 53: AIFQuicksave = forward;break;
		case 54: AIFResetAutomation = forward;break;
		case 55: AIFResizeProductStorage = forward;break;
		case 56: AIFResizeResourceStorage = forward;break;
		case 57: AIFResolveCharOrderWidget = forward;break;
		case 58: AIFResolveChestsUI = forward;break;
		case 59: AIFResolveCollectionsWindow = forward;break;
		case 60: AIFResolveDialogWindow = forward;break;
		case 61: AIFResolveExchangeCollection = forward;break;
		case 62: AIFResolveLockedBuildingInfoWindow = forward;break;
		case 63: AIFResolveMauiChallengeWindow = forward;break;
		case 64: AIFResolveNotEnoughResources = forward;break;
		case 65: AIFResolveOfferWindow = forward;break;
		case 66: AIFResolveOpenChestUI = forward;break;
		case 67: AIFResolveStorageWindow = forward;break;
		case 68: AIFResolveTradingWindow = forward;break;
		case 69: AIFSelectBuilding = forward;break;
		case 70: AIFSelectRandomCollectContract = forward;break;
		case 71: AIFSelectToOpen = forward;break;
		case 72: AIFSelectVTCollectContract = forward;break;
		case 73: AIFSelectVTStartContract = forward;break;
		case 74: AIFShouldCollectWorldDecor = forward;break;
		case 75: AIFShouldRecalculateAims = forward;break;
		case 76: AIFSpeedup = forward;break;
		case 77: AIFTapOnFocusedBuilding = forward;break;
		case 78: AIFTapOnFocusedDecor = forward;break;
		case 79: AIFTestStartContract = forward;break;
		case 80: AIFUnlockTerritory = forward;break;
		// Unknown ids report false, so the caller can tell that no slot was set.
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Uses the same id table as SetInitForward, for the Tick step. A stored ATF delegate takes
	/// priority over both the typed agent method and the generic Tick.
	/// </summary>
	public override bool SetTickForward( int id, TickForward forward )
	{
		switch( id ) {
		case 24: ATFAnyFulfilledTrades = forward;break;
		case 25: ATFAutoclickerLogic = forward;break;
		case 26: ATFBuild = forward;break;
		case 27: ATFBuildRandomBuilding = forward;break;
		case 28: ATFCalculateTerritoryLackingResources = forward;break;
		case 29: ATFCalculateTimeToSpeedup = forward;break;
		case 30: ATFCanBuild = forward;break;
		case 31: ATFCanBuildRandomBuilding = forward;break;
		case 32: ATFCanResizeResourceStorage = forward;break;
		case 33: ATFCanResizProductStorage = forward;break;
		case 34: ATFCanStoreItem = forward;break;
		case 35: ATFClickOnLevelupWindow = forward;break;
		case 36: ATFCollectAchievements = forward;break;
		case 37: ATFCollectWorldDecor = forward;break;
		case 38: ATFCreateActions = forward;break;
		case 39: ATFDefineQuestAims = forward;break;
		case 40: ATFDefineTradeAims = forward;break;
		case 41: ATFFihishFulfilledTrade = forward;break;
		case 42: ATFFindTerritoryToUnlock = forward;break;
		case 43: ATFHarvest = forward;break;
		case 44: ATFHasAchievement = forward;break;
		case 45: ATFHasActions = forward;break;
		case 46: ATFHasWorldDecor = forward;break;
		case 47: ATFLevelupPlaying = forward;break;
		case 48: ATFNeedsToBuild = forward;break;
		case 49: ATFNeedToOpen = forward;break;
		case 50: ATFOpen = forward;break;
		case 51: ATFPlant = forward;break;
		case 52: ATFProfLevelupResolve = forward;break;
		case 53: ATFQuicksave = forward;break;
		case 54: ATFResetAutomation = forward;break;
		case 55: ATFResizeProductStorage = forward;break;
		case 56: ATFResizeResourceStorage = forward;break;
		case 57: ATFResolveCharOrderWidget = forward;break;
		case 58: ATFResolveChestsUI = forward;break;
		case 59: ATFResolveCollectionsWindow = forward;break;
		case 60: ATFResolveDialogWindow = forward;break;
		case 61: ATFResolveExchangeCollection = forward;break;
		case 62: ATFResolveLockedBuildingInfoWindow = forward;break;
		case 63: ATFResolveMauiChallengeWindow = forward;break;
		case 64: ATFResolveNotEnoughResources = forward;break;
		case 65: ATFResolveOfferWindow = forward;break;
		case 66: ATFResolveOpenChestUI = forward;break;
		case 67: ATFResolveStorageWindow = forward;break;
		case 68: ATFResolveTradingWindow = forward;break;
		case 69: ATFSelectBuilding = forward;break;
		case 70: ATFSelectRandomCollectContract = forward;break;
		case 71: ATFSelectToOpen = forward;break;
		case 72: ATFSelectVTCollectContract = forward;break;
		case 73: ATFSelectVTStartContract = forward;break;
		case 74: ATFShouldCollectWorldDecor = forward;break;
		case 75: ATFShouldRecalculateAims = forward;break;
		case 76: ATFSpeedup = forward;break;
		case 77: ATFTapOnFocusedBuilding = forward;break;
		case 78: ATFTapOnFocusedDecor = forward;break;
		case 79: ATFTestStartContract = forward;break;
		case 80: ATFUnlockTerritory = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// Fills the ARF slots, which only ResetAgent reads. Clearing one with null returns that id to
	/// the typed or generic Reset.
	/// </summary>
	public override bool SetResetForward( int id, ResetForward forward )
	{
		switch( id ) {
		case 24: ARFAnyFulfilledTrades = forward;break;
		case 25: ARFAutoclickerLogic = forward;break;
		case 26: ARFBuild = forward;break;
		case 27: ARFBuildRandomBuilding = forward;break;
		case 28: ARFCalculateTerritoryLackingResources = forward;break;
		case 29: ARFCalculateTimeToSpeedup = forward;break;
		case 30: ARFCanBuild = forward;break;
		case 31: ARFCanBuildRandomBuilding = forward;break;
		case 32: ARFCanResizeResourceStorage = forward;break;
		case 33: ARFCanResizProductStorage = forward;break;
		case 34: ARFCanStoreItem = forward;break;
		case 35: ARFClickOnLevelupWindow = forward;break;
		case 36: ARFCollectAchievements = forward;break;
		case 37: ARFCollectWorldDecor = forward;break;
		case 38: ARFCreateActions = forward;break;
		case 39: ARFDefineQuestAims = forward;break;
		case 40: ARFDefineTradeAims = forward;break;
		case 41: ARFFihishFulfilledTrade = forward;break;
		case 42: ARFFindTerritoryToUnlock = forward;break;
		case 43: ARFHarvest = forward;break;
		case 44: ARFHasAchievement = forward;break;
		case 45: ARFHasActions = forward;break;
		case 46: ARFHasWorldDecor = forward;break;
		case 47: ARFLevelupPlaying = forward;break;
		case 48: ARFNeedsToBuild = forward;break;
		case 49: ARFNeedToOpen = forward;break;
		case 50: ARFOpen = forward;break;
		case 51: ARFPlant = forward;break;
		case 52: ARFProfLevelupResolve = forward;break;
		case 53: ARFQuicksave = forward;break;
		case 54: ARFResetAutomation = forward;break;
		case 55: ARFResizeProductStorage = forward;break;
		case 56: ARFResizeResourceStorage = forward;break;
		case 57: ARFResolveCharOrderWidget = forward;break;
		case 58: ARFResolveChestsUI = forward;break;
		case 59: ARFResolveCollectionsWindow = forward;break;
		case 60: ARFResolveDialogWindow = forward;break;
		case 61: ARFResolveExchangeCollection = forward;break;
		case 62: ARFResolveLockedBuildingInfoWindow = forward;break;
		case 63: ARFResolveMauiChallengeWindow = forward;break;
		case 64: ARFResolveNotEnoughResources = forward;break;
		case 65: ARFResolveOfferWindow = forward;break;
		case 66: ARFResolveOpenChestUI = forward;break;
		case 67: ARFResolveStorageWindow = forward;break;
		case 68: ARFResolveTradingWindow = forward;break;
		case 69: ARFSelectBuilding = forward;break;
		case 70: ARFSelectRandomCollectContract = forward;break;
		case 71: ARFSelectToOpen = forward;break;
		case 72: ARFSelectVTCollectContract = forward;break;
		case 73: ARFSelectVTStartContract = forward;break;
		case 74: ARFShouldCollectWorldDecor = forward;break;
		case 75: ARFShouldRecalculateAims = forward;break;
		case 76: ARFSpeedup = forward;break;
		case 77: ARFTapOnFocusedBuilding = forward;break;
		case 78: ARFTapOnFocusedDecor = forward;break;
		case 79: ARFTestStartContract = forward;break;
		case 80: ARFUnlockTerritory = forward;break;
		default: return false;
		}
		return true;
	}
	/// <summary>
	/// For each action id, passes the target and the action's name, including the Action suffix, to
	/// the base Tree. Ids and names follow the same 24..80 table as the dispatch switches. A null
	/// target does nothing, and the typed-agent constructor never calls this method.
	/// </summary>
	public override void ReflectForwards( object target )
	{
		if( target == null )
			return;
		base.ReflectForwards( target, 24, "AnyFulfilledTradesAction" );
		base.ReflectForwards( target, 25, "AutoclickerLogicAction" );
		base.ReflectForwards( target, 26, "BuildAction" );
		base.ReflectForwards( target, 27, "BuildRandomBuildingAction" );
		base.ReflectForwards( target, 28, "CalculateTerritoryLackingResourcesAction" );
		base.ReflectForwards( target, 29, "CalculateTimeToSpeedupAction" );
		base.ReflectForwards( target, 30, "CanBuildAction" );
		base.ReflectForwards( target, 31, "CanBuildRandomBuildingAction" );
		base.ReflectForwards( target, 32, "CanResizeResourceStorageAction" );
		base.ReflectForwards( target, 33, "CanResizProductStorageAction" );
		base.ReflectForwards( target, 34, "CanStoreItemAction" );
		base.ReflectForwards( target, 35, "ClickOnLevelupWindowAction" );
		base.ReflectForwards( target, 36, "CollectAchievementsAction" );
		base.ReflectForwards( target, 37, "CollectWorldDecorAction" );
		base.ReflectForwards( target, 38, "CreateActionsAction" );
		base.ReflectForwards( target, 39, "DefineQuestAimsAction" );
		base.ReflectForwards( target, 40, "DefineTradeAimsAction" );
		base.ReflectForwards( target, 41, "FihishFulfilledTradeAction" );
		base.ReflectForwards( target, 42, "FindTerritoryToUnlockAction" );
		base.ReflectForwards( target, 43, "HarvestAction" );
		base.ReflectForwards( target, 44, "HasAchievementAction" );
		base.ReflectForwards( target, 45, "HasActionsAction" );
		base.ReflectForwards( target, 46, "HasWorldDecorAction" );
		base.ReflectForwards( target, 47, "LevelupPlayingAction" );
		base.ReflectForwards( target, 48, "NeedsToBuildAction" );
		base.ReflectForwards( target, 49, "NeedToOpenAction" );
		base.ReflectForwards( target, 50, "OpenAction" );
		base.ReflectForwards( target, 51, "PlantAction" );
		base.ReflectForwards( target, 52, "ProfLevelupResolveAction" );
		base.ReflectForwards( target, 53, "QuicksaveAction" );
		base.ReflectForwards( target, 54, "ResetAutomationAction" );
		base.ReflectForwards( target, 55, "ResizeProductStorageAction" );
		base.ReflectForwards( target, 56, "ResizeResourceStorageAction" );
		base.ReflectForwards( target, 57, "ResolveCharOrderWidgetAction" );
		base.ReflectForwards( target, 58, "ResolveChestsUIAction" );
		base.ReflectForwards( target, 59, "ResolveCollectionsWindowAction" );
		base.ReflectForwards( target, 60, "ResolveDialogWindowAction" );
		base.ReflectForwards( target, 61, "ResolveExchangeCollectionAction" );
		base.ReflectForwards( target, 62, "ResolveLockedBuildingInfoWindowAction" );
		base.ReflectForwards( target, 63, "ResolveMauiChallengeWindowAction" );
		base.ReflectForwards( target, 64, "ResolveNotEnoughResourcesAction" );
		base.ReflectForwards( target, 65, "ResolveOfferWindowAction" );
		base.ReflectForwards( target, 66, "ResolveOpenChestUIAction" );
		base.ReflectForwards( target, 67, "ResolveStorageWindowAction" );
		base.ReflectForwards( target, 68, "ResolveTradingWindowAction" );
		base.ReflectForwards( target, 69, "SelectBuildingAction" );
		base.ReflectForwards( target, 70, "SelectRandomCollectContractAction" );
		base.ReflectForwards( target, 71, "SelectToOpenAction" );
		base.ReflectForwards( target, 72, "SelectVTCollectContractAction" );
		base.ReflectForwards( target, 73, "SelectVTStartContractAction" );
		base.ReflectForwards( target, 74, "ShouldCollectWorldDecorAction" );
		base.ReflectForwards( target, 75, "ShouldRecalculateAimsAction" );
		base.ReflectForwards( target, 76, "SpeedupAction" );
		base.ReflectForwards( target, 77, "TapOnFocusedBuildingAction" );
		base.ReflectForwards( target, 78, "TapOnFocusedDecorAction" );
		base.ReflectForwards( target, 79, "TestStartContractAction" );
		base.ReflectForwards( target, 80, "UnlockTerritoryAction" );
	}
	//--- selector
	BehaveResult Tick0( Tree sender )
	{
		// Marks the selector as ticked so that Reset0 actually unwinds it. Reset0 returns at once
		// while rst0 is false.
		rst0 = true;
		SetActiveComponent(0);
		BehaveResult __result__;
		// Only one child runs per call. The try order is: sub-tree T10, id 77, id 78, the
		// achievement sequence, T13, T11, the autoclicker sequence, T12, the build sequence, then
		// id 54. Component ids do not follow child order: child 4 is component 8 and child 8 is
		// component 14.
		switch( idx0 ) { 
		case 0:	// BTAutomationT10
			__result__ = Tick1(sender);
			break;
		case 1:	// TapOnFocusedBuildingAction
			__result__ = Tick2(sender);
			break;
		case 2:	// TapOnFocusedDecorAction
			__result__ = Tick3(sender);
			break;
		case 3:	// sequence
			__result__ = Tick4(sender);
			break;
		case 4:	// BTAutomationT13
			__result__ = Tick8(sender);
			break;
		case 5:	// BTAutomationT11
			__result__ = Tick9(sender);
			break;
		case 6:	// sequence
			__result__ = Tick10(sender);
			break;
		case 7:	// BTAutomationT12
			__result__ = Tick7(sender);
			break;
		case 8:	// sequence
			__result__ = Tick14(sender);
			break;
		case 9:	// ResetAutomationAction
			__result__ = Tick17(sender);
			break;
		default:
			// This is reached only if idx0 is outside 0..9. The check below resets idx0 to 0 once
			// it reaches 10, so that does not happen through this method.
			Reset0(sender);
			return BehaveResult.Failure;
		}

		switch( __result__ )
		{
		// A Failure advances idx0 but returns Running, so the next child first runs on the next
		// call. For example, children 0 and 1 fail on calls one and two, and child 2 succeeds on
		// call three. The selector reports Running, Running, then Success, and rewinds to child 0.
		// If all ten fail, Failure comes on the tenth call.
		case BehaveResult.Failure: if( ++idx0 >= 10 ) { Reset0(sender); return BehaveResult.Failure; } break;
		case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
		// Running keeps idx0 unchanged, so the same child resumes on the next call.
		default: return BehaveResult.Running;
		}

		// This is reached after a non-final Failure: the selector has moved to the next child but
		// reports Running for this call.
		return BehaveResult.Running;
	}
	void Reset0( Tree sender )
	{
		// Each child's own rst guard skips children that have not run since their last reset, so
		// calling all ten here is cheap.
		if( !rst0 )
			return;
		// Rewinding to 0 makes the next tick start again from sub-tree T10.
		idx0 = 0;
		Reset1(sender);
		Reset2(sender);
		Reset3(sender);
		Reset4(sender);
		Reset7(sender);
		Reset8(sender);
		Reset9(sender);
		Reset10(sender);
		Reset14(sender);
		Reset17(sender);
		rst0 = false;
	}
	/// <summary>
	/// Index of the root child to run next, from 0 to 9.
	/// </summary>
	int idx0;
	bool rst0;
	//--- reference BTAutomationT10
	BehaveResult Tick1( Tree sender )
	{
		// Runs sub-tree T10 with the sender's agent and data rather than this tree's fields. It is
		// reset as soon as it finishes, so its next run starts from its beginning.
		rst1 = true;
		SetActiveComponent(1);
		switch( ref1.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset1(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset1(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset1( Tree sender )
	{
		if( !rst1 )
			return;
		// This is reached only if the sub-tree was ticked since the last reset. It passes the same
		// agent and data the sub-tree was ticked with.
		ref1.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst1 = false;
	}
	bool rst1;
	//--- agent TapOnFocusedBuildingAction
	BehaveResult Tick2( Tree sender )
	{
		// Ticks action 77 through sender.TickAgent. init2 is true on the first call and after
		// completion, and false while the action reports Running, so Init runs once per attempt.
		// For example, results Running, Running, Success give init values true, false, false on
		// the three calls.
		rst2 = true;
		SetActiveComponent(2);
		BehaveResult __result__ = sender.TickAgent( 77, init2, sender, string.Empty, 0.0f );
		// This is recorded after TickAgent returns. While action 77 runs, LastTicked still holds
		// the previously ticked node's id.
		sender.LastTickedAction = sender.LastTicked = 77;
		init2 = !( __result__ == BehaveResult.Running );
		switch( __result__ )
		{
		// A finished action is always reset, so ResetAgent for id 77 follows every Success or
		// Failure.
		case BehaveResult.Success: Reset2(sender); return BehaveResult.Success;
		case BehaveResult.Failure: Reset2(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}
	}
	void Reset2( Tree sender )
	{
		if( !rst2 )
			return;
		// Setting init back to true makes the next attempt run Init again, even if the action was
		// cut off while Running. Because Tick2 already cleared rst2 on completion, a later Reset0
		// does not call ResetAgent a second time.
		init2 = true;
		sender.ResetAgent( 77, sender, string.Empty, 0.0f );
		rst2 = false;
	}
	bool rst2;
	//--- agent TapOnFocusedDecorAction
	BehaveResult Tick3( Tree sender )
	{
		rst3 = true;
		SetActiveComponent(3);
		// Same pattern as component 2, for action 78. It runs only after the T10 sub-tree and
		// action 77 both failed on earlier calls.
		BehaveResult __result__ = sender.TickAgent( 78, init3, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 78;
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
		sender.ResetAgent( 78, sender, string.Empty, 0.0f );
		rst3 = false;
	}
	bool rst3;
	//--- sequence
	BehaveResult Tick4( Tree sender )
	{
		// Runs HasAchievement, then CollectAchievements. A Success advances idx4 but returns
		// Running, so the collect step runs on the next call. Any Failure fails the sequence and
		// rewinds it to the first step.
		rst4 = true;
		SetActiveComponent(4);
		BehaveResult __result__;
		switch( idx4 ) { 
		case 0:	// HasAchievementAction
			__result__ = Tick5(sender);
			break;
		case 1:	// CollectAchievementsAction
			__result__ = Tick6(sender);
			break;
		default:
			// This is reached only if idx4 is 2 or more. It resets and reports Success.
			Reset4(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// For example, on call one action 44 succeeds, idx4 becomes 1, and the sequence returns
		// Running. On call two action 36 succeeds, idx4 becomes 2, and the sequence resets and
		// returns Success.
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
	/// <summary>
	/// Step of the achievement sequence to run next, 0 or 1.
	/// </summary>
	int idx4;
	bool rst4;
	//--- agent HasAchievementAction
	BehaveResult Tick5( Tree sender )
	{
		rst5 = true;
		SetActiveComponent(5);
		// A Failure from action 44 stops the sequence before CollectAchievements is tried. The
		// root selector then moves on.
		BehaveResult __result__ = sender.TickAgent( 44, init5, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 44;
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
		sender.ResetAgent( 44, sender, string.Empty, 0.0f );
		rst5 = false;
	}
	bool rst5;
	//--- agent CollectAchievementsAction
	BehaveResult Tick6( Tree sender )
	{
		rst6 = true;
		SetActiveComponent(6);
		// Action 36 has its own init6 flag, so its Init step runs independently of action 44's.
		BehaveResult __result__ = sender.TickAgent( 36, init6, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 36;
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
		sender.ResetAgent( 36, sender, string.Empty, 0.0f );
		rst6 = false;
	}
	bool rst6;
	//--- reference BTAutomationT12
	BehaveResult Tick7( Tree sender )
	{
		// Runs sub-tree T12, the root's child 7 (zero-based), which comes after children with
		// higher component ids. Match nodes through SetActiveComponent ids, not child order.
		rst7 = true;
		SetActiveComponent(7);
		switch( ref7.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset7(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset7(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset7( Tree sender )
	{
		if( !rst7 )
			return;
		ref7.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst7 = false;
	}
	bool rst7;
	//--- reference BTAutomationT13
	BehaveResult Tick8( Tree sender )
	{
		// Root child 4 uses component 8 and runs sub-tree T13 with the sender's agent and data.
		rst8 = true;
		SetActiveComponent(8);
		switch( ref8.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset8(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset8(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset8( Tree sender )
	{
		if( !rst8 )
			return;
		ref8.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst8 = false;
	}
	bool rst8;
	//--- reference BTAutomationT11
	BehaveResult Tick9( Tree sender )
	{
		// Root child 5, component 9, runs sub-tree T11. Its Failure leads to the autoclicker
		// sequence on the next call.
		rst9 = true;
		SetActiveComponent(9);
		switch( ref9.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset9(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset9(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset9( Tree sender )
	{
		if( !rst9 )
			return;
		ref9.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst9 = false;
	}
	bool rst9;
	//--- sequence
	BehaveResult Tick10( Tree sender )
	{
		// Runs action 25, then sub-tree T5, then sub-tree T9, each starting on the call after the
		// previous step succeeded. It needs at least three calls to succeed. Any step's Failure
		// fails it at once and rewinds it to action 25.
		rst10 = true;
		SetActiveComponent(10);
		BehaveResult __result__;
		switch( idx10 ) { 
		case 0:	// AutoclickerLogicAction
			__result__ = Tick11(sender);
			break;
		case 1:	// BTAutomationT5
			__result__ = Tick12(sender);
			break;
		case 2:	// BTAutomationT9
			__result__ = Tick13(sender);
			break;
		default:
			Reset10(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		// For example, action 25 succeeds on call one, T5 on call two and T9 on call three. idx10
		// then reaches 3, the sequence resets, and it returns Success on call three.
		case BehaveResult.Success: if( ++idx10 >= 3 ) { Reset10(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset10(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset10( Tree sender )
	{
		if( !rst10 )
			return;
		// Rewinding to 0 makes action 25 run first again, with its Init step, on the next attempt.
		idx10 = 0;
		Reset11(sender);
		Reset12(sender);
		Reset13(sender);
		rst10 = false;
	}
	int idx10;
	bool rst10;
	//--- agent AutoclickerLogicAction
	BehaveResult Tick11( Tree sender )
	{
		rst11 = true;
		SetActiveComponent(11);
		// Action 25 gates both sub-trees. While it reports Running, neither T5 nor T9 runs.
		BehaveResult __result__ = sender.TickAgent( 25, init11, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 25;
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
		sender.ResetAgent( 25, sender, string.Empty, 0.0f );
		rst11 = false;
	}
	bool rst11;
	//--- reference BTAutomationT5
	BehaveResult Tick12( Tree sender )
	{
		rst12 = true;
		SetActiveComponent(12);
		// Sub-tree T5 receives the sender's agent and data, so it acts on the same agent as this
		// tree's action nodes.
		switch( ref12.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset12(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset12(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset12( Tree sender )
	{
		if( !rst12 )
			return;
		ref12.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst12 = false;
	}
	bool rst12;
	//--- reference BTAutomationT9
	BehaveResult Tick13( Tree sender )
	{
		rst13 = true;
		SetActiveComponent(13);
		// T9 is the final step. Its Success completes the autoclicker sequence, and the root
		// selector then reports Success.
		switch( ref13.Tick( sender.ActiveAgent, sender, sender.ActiveData ) )
		{
		case BehaveResult.Failure: Reset13(sender); return BehaveResult.Failure;
		case BehaveResult.Success: Reset13(sender); return BehaveResult.Success;
		default: return BehaveResult.Running;
		}
	}
	void Reset13( Tree sender )
	{
		if( !rst13 )
			return;
		ref13.Reset( sender.ActiveAgent, sender, sender.ActiveData );
		rst13 = false;
	}
	bool rst13;
	//--- sequence
	BehaveResult Tick14( Tree sender )
	{
		// Runs action 31, then action 27. It is tried only after sub-tree T12 failed.
		rst14 = true;
		SetActiveComponent(14);
		BehaveResult __result__;
		switch( idx14 ) { 
		case 0:	// CanBuildRandomBuildingAction
			__result__ = Tick15(sender);
			break;
		case 1:	// BuildRandomBuildingAction
			__result__ = Tick16(sender);
			break;
		default:
			Reset14(sender);
			return BehaveResult.Success;
		}

		switch( __result__ )
		{
		case BehaveResult.Success: if( ++idx14 >= 2 ) { Reset14(sender); return BehaveResult.Success; } break;
		case BehaveResult.Failure: Reset14(sender); return BehaveResult.Failure;
		default: return BehaveResult.Running;
		}

		return BehaveResult.Running;
	}
	void Reset14( Tree sender )
	{
		if( !rst14 )
			return;
		idx14 = 0;
		Reset15(sender);
		Reset16(sender);
		rst14 = false;
	}
	int idx14;
	bool rst14;
	//--- agent CanBuildRandomBuildingAction
	BehaveResult Tick15( Tree sender )
	{
		rst15 = true;
		SetActiveComponent(15);
		// A Failure from action 31 skips action 27 entirely and hands control to the
		// ResetAutomation child on the next call.
		BehaveResult __result__ = sender.TickAgent( 31, init15, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 31;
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
		sender.ResetAgent( 31, sender, string.Empty, 0.0f );
		rst15 = false;
	}
	bool rst15;
	//--- agent BuildRandomBuildingAction
	BehaveResult Tick16( Tree sender )
	{
		rst16 = true;
		SetActiveComponent(16);
		// Action 27 is reached only on the call after action 31 succeeded. Its own Init step runs
		// at that point.
		BehaveResult __result__ = sender.TickAgent( 27, init16, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 27;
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
		sender.ResetAgent( 27, sender, string.Empty, 0.0f );
		rst16 = false;
	}
	bool rst16;
	//--- agent ResetAutomationAction
	BehaveResult Tick17( Tree sender )
	{
		rst17 = true;
		SetActiveComponent(17);
		// This child runs only when every earlier child failed on preceding calls. Its Failure
		// becomes the root's Failure, and its Success the root's Success.
		BehaveResult __result__ = sender.TickAgent( 54, init17, sender, string.Empty, 0.0f );
		sender.LastTickedAction = sender.LastTicked = 54;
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
		// Restores init17 so that the next time action 54 is reached its Init step runs again.
		init17 = true;
		sender.ResetAgent( 54, sender, string.Empty, 0.0f );
		rst17 = false;
	}
	/// <summary>
	/// Set by Tick17 and cleared by Reset17. While it is false, Reset17 does not call ResetAgent
	/// for id 54.
	/// </summary>
	bool rst17;
}
