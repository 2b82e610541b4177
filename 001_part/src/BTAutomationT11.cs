/*
 * Runs a three-step sequence for an agent: action 74 must succeed, then 46, then 37, and the whole
 * tree succeeds only when all three do. Each Tick enters Tick0, which uses idx0 to pick the
 * current child (Tick3, Tick1, then Tick2) and moves on within the same tick when a child
 * succeeds. Children call back into sender.TickAgent and sender.ResetAgent. Those calls reach a
 * forward delegate if one was registered, otherwise a typed BAAutomation_BLAutomation method,
 * otherwise the agent's generic Tick or Reset. Reset requests made while a tick is running are
 * held until that tick ends.
 */
using System;
using Behave.Runtime;
using static BLAutomation;


public class BTAutomationT11 : Tree {

	/// <summary>
	/// Per-action delegates set through SetInitForward, SetTickForward and SetResetForward or by
	/// reflection. When one is non-null it takes priority over the agent's own methods.
	/// </summary>
	private TickForward AIFCollectWorldDecor;
	private TickForward ATFCollectWorldDecor;
	private ResetForward ARFCollectWorldDecor;
	private TickForward AIFHasWorldDecor;
	private TickForward ATFHasWorldDecor;
	private ResetForward ARFHasWorldDecor;
	private TickForward AIFShouldCollectWorldDecor;
	private TickForward ATFShouldCollectWorldDecor;
	private ResetForward ARFShouldCollectWorldDecor;
	/// <summary>
	/// Index of the sequence child to tick next. 0 selects Tick3, 1 selects Tick1 and 2 selects
	/// Tick2.
	/// </summary>
	private int idx0;
	/// <summary>
	/// The rst flags record that a node was ticked since its last reset, so its Reset method does
	/// work only in that case.
	/// </summary>
	private bool rst0;
	private bool rst1;
	private bool rst2;
	private bool rst3;

	/// <summary>
	/// The tree constructor of <b>BTAutomationT11</b>.
	/// </summary>
	/// <remarks>
	/// This tree constructor is implictly called during behaviour tree instantiation.
	/// </remarks>
	internal BTAutomationT11(IAgent agent, ICollection collection, bool reflectAgent) {
		init1 = true;
		init2 = true;
		init3 = true;
		Core.Init();
		ActiveCollection = collection;
		// Reset restores these same starting values after each reset.
		ActiveContext = 22;
		int id = 81;
		LastTickedAction = id;
		id = id;
		LastTicked = id;
		ActiveID = id;
		LastTickedDecorator = 82;
		ActiveComponent = -1;
		bool b = false;
		TickInit = b;
		TickActive = b;
		Init (agent);
		// The BAAutomation_BLAutomation constructor passes false here. For that agent type,
		// TickAgent calls its typed methods directly unless forwards are registered explicitly.
		if (reflectAgent)
			ReflectForwards (agent);
	}
	
	internal BTAutomationT11(IAgent agent, ICollection collection)
	: this(agent, collection, true)
	{}
	
	internal BTAutomationT11(BAAutomation_BLAutomation agent, ICollection collection)
	: this(agent, collection, false)
	{}

	/// <summary>
	/// An init flag is true when the matching child should run its Init step on its next tick.
	/// </summary>
	private bool init1 = true;
	private bool init2 = true;
	private bool init3 = true;

	/// <summary>
	/// Only initialises Core and sets no collection, context or agent.
	/// </summary>
	internal BTAutomationT11() {
		Core.Init ();
	}

	private static int[] sa = new int[]{37,46,74};

	public override Type LibraryActions {
		get {
			return typeof(BLAutomation.ActionType);
		}
	}
	
	public override string Name {
		get {
			return "WorldDecorCollection";
		}
	}

	public override string ToString() {
		return Name;
	}

	private void SetActiveComponent(int id) {
		ActiveComponent = id;
		ActiveReferenceTree = null;
	}
	
	/// <summary>
	/// TickActive stays true for the whole traversal. A Reset call made in that window is recorded
	/// and carried out here, once the agent and data have been cleared.
	/// </summary>
	public override BehaveResult Tick(IAgent agent, Tree sender, System.Object data) {
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Resources.Time;
		BehaveResult br = Tick0(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		if (ResetRequest)
			Reset(agent, sender, data);
		return br;
	}


	public override void Reset(IAgent agent, Tree sender, System.Object data) {
		// A reset during a tick would clear idx0 and child state while they are still in use, so
		// it is postponed.
		if (TickActive) {
			ResetRequest = true;
			return;
		}
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		int idz = 81;
		LastTickedAction = idz;
		LastTicked = idz;
		LastTickedDecorator = 82;
		ActiveContext = 22;
	}

	/// <summary>
	/// Dispatches on the action id. When init is true, the Init step runs first, and a Failure from
	/// it skips the Tick step and is returned as the result.
	/// </summary>
	public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter) {
		BehaveResult br = BehaveResult.Success;
		ActiveID = id; TickInit = init; ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id) {
		case 37: 
			if (init) {
				if (AIFCollectWorldDecor != null) br = AIFCollectWorldDecor(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCollectWorldDecorAction(sender);
				if (br == BehaveResult.Failure) break;
			}
			if (ATFCollectWorldDecor != null) br = ATFCollectWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCollectWorldDecorAction(sender);
			else br = sender.ActiveAgent.Tick(sender);
			break;
		case 46: 
			if (init) {
				if (AIFHasWorldDecor != null) br = AIFHasWorldDecor(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitHasWorldDecorAction(sender);
				if (br == BehaveResult.Failure) break;
			}
			if (ATFHasWorldDecor != null) br = ATFHasWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickHasWorldDecorAction(sender);
			else br = sender.ActiveAgent.Tick(sender);
			break;
		case 74: 
			if (init) {
				if (AIFShouldCollectWorldDecor != null) br = AIFShouldCollectWorldDecor(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitShouldCollectWorldDecorAction(sender);
				if (br == BehaveResult.Failure) break;
			}
			if (ATFShouldCollectWorldDecor != null) br = ATFShouldCollectWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) br = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickShouldCollectWorldDecorAction(sender);
			else br = sender.ActiveAgent.Tick(sender);
			break;
		// Any id other than 37, 46 or 74 is logged and treated as Failure.
		default:
			Resources.LogError("Tree evaluation error: Invalid ID: " + id);
			br = BehaveResult.Failure;
			break;
		}
		// Restores the idle values so the parameters do not leak into the next dispatch.
		ActiveID = 81; ActiveStringParameter = string.Empty; ActiveFloatParameter = 0.0f;
		return br;
	}

	public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter) {
		ActiveID = id; ActiveStringParameter = stringParameter; ActiveFloatParameter = floatParameter;
		// Unlike TickAgent, an unknown id here has no default case and is silently ignored.
		switch (id) {
		case 37: 
			if (ARFCollectWorldDecor != null) ARFCollectWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCollectWorldDecorAction(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 46: 
			if (ARFHasWorldDecor != null) ARFHasWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHasWorldDecorAction(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		case 74: 
			if (ARFShouldCollectWorldDecor != null) ARFShouldCollectWorldDecor(sender);
			else if (sender.ActiveAgent is BAAutomation_BLAutomation) ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetShouldCollectWorldDecorAction(sender);
			else sender.ActiveAgent.Reset(sender);
			break;
		}
		ActiveID = 81; ActiveStringParameter = string.Empty; ActiveFloatParameter = 0.0f;
	}

	/// <summary>
	/// Returns false for ids this tree does not own, so the caller can tell that the forward was
	/// not stored.
	/// </summary>
	public override bool SetInitForward(int id, TickForward forward) {
		switch (id) {
		case 37: AIFCollectWorldDecor = forward; break;
		case 46: AIFHasWorldDecor = forward; break;
		case 74: AIFShouldCollectWorldDecor = forward; break;
		default: return false;
		}
		return true;
	}
	
	public override bool SetTickForward(int id, TickForward forward) {
		switch (id) {
		case 37: ATFCollectWorldDecor = forward; break;
		case 46: ATFHasWorldDecor = forward; break;
		case 74: ATFShouldCollectWorldDecor = forward; break;
		default: return false;
		}
		return true;
	}

	public override bool SetResetForward(int id, ResetForward forward) {
		switch (id) {
		case 37: ARFCollectWorldDecor = forward; break;
		case 46: ARFHasWorldDecor = forward; break;
		case 74: ARFShouldCollectWorldDecor = forward; break;
		default: return false;
		}
		return true;
	}
	
	/// <summary>
	/// Binds forwards by name for the three action ids. A null target leaves all forwards
	/// unchanged.
	/// </summary>
	public override void ReflectForwards(System.Object target) {
		if (target != null) {
			ReflectForwards(target, 37, "CollectWorldDecorAction");
			ReflectForwards(target, 46, "HasWorldDecorAction");
			ReflectForwards(target, 74, "ShouldCollectWorldDecorAction");
		}
	}

	/// <summary>
	/// Walks through the sequence. For example, starting at idx0 0, a Success from Tick3 raises
	/// idx0 to 1 and recurses at once. A Success from Tick1 raises it to 2 and recurses again. If
	/// Tick2 then returns Running, Running is returned, and the next Tick resumes at Tick2.
	/// </summary>
	private BehaveResult Tick0(Tree sender) {
		rst0 = true;
		SetActiveComponent (0);
		BehaveResult br;
		switch (idx0) {
		case 0: 
			br = Tick3 (sender);
			break;
		case 1: 
			br = Tick1 (sender);
			break;
		case 2: 
			br = Tick2 (sender);
			break;
		// An out-of-range index is treated as a finished sequence.
		default:
			Reset0 (sender);
			return BehaveResult.Success;
		}
	
		switch (br) {
		// One failing child fails the whole sequence and rewinds it to the first child.
		case BehaveResult.Failure: 
			Reset0(sender);
			return BehaveResult.Failure;
		case BehaveResult.Success: 
			// After the third success idx0 reaches 3, so the sequence resets and reports Success.
			if (++idx0 >= 3) {
				Reset0(sender);
				return BehaveResult.Success;
			}
			switch (idx0 - 1) {
			case 0:	
				return Tick0(sender);
			case 1:	
				return Tick0(sender);
			default:
				return BehaveResult.Running;
			}
		// Running and any other result keep idx0 where it is, so this child is ticked again next
		// time.
		default:
			return BehaveResult.Running;
		}
	
	}

	private void Reset0(Tree sender) {
		if (!rst0) 
			return;
		idx0 = 0;
		// Resets children in sequence order. Each child reset does work only if that child was
		// ticked.
		Reset3(sender);
		Reset1(sender);
		Reset2(sender);
		rst0 = false;
	}

	private BehaveResult Tick1(Tree sender) {
		rst1 = true;
		SetActiveComponent (1);
		BehaveResult br = sender.TickAgent(46, init1, sender, string.Empty, 0.0f);
		sender.LastTickedAction = sender.LastTicked = 46;
		// Running keeps init off so the action continues next tick without re-initialising.
		// Success or Failure sets it again for a fresh start.
		init1 = br == BehaveResult.Running ? false : true;
		switch (br) {
		case BehaveResult.Success: 
			Reset1 (sender);
			return BehaveResult.Success;
		case BehaveResult.Failure: 
			Reset1(sender);
			return BehaveResult.Failure;
		default:
			return BehaveResult.Running;
		}
	}

	/// <summary>
	/// Restores the init flag and asks the agent to reset action 46.
	/// </summary>
	private void Reset1(Tree sender) {
		if (!rst1) 
			return;
		init1 = true;
		sender.ResetAgent(46, sender, string.Empty, 0.0f);
		rst1 = false;
	}

	private BehaveResult Tick2(Tree sender) {
		rst2 = true;
		SetActiveComponent (2);
		BehaveResult br = sender.TickAgent(37, init2, sender, string.Empty, 0.0f);
		sender.LastTickedAction = sender.LastTicked = 37;
		init2 = br == BehaveResult.Running ? false : true;
		switch (br) {
		case BehaveResult.Success: 
			Reset2 (sender);
			return BehaveResult.Success;
		case BehaveResult.Failure: 
			Reset2(sender);
			return BehaveResult.Failure;
		default:
			return BehaveResult.Running;
		}
	}

	private void Reset2(Tree sender) {
		if (!rst2) 
			return;
		init2 = true;
		sender.ResetAgent(37, sender, string.Empty, 0.0f);
		rst2 = false;
	}

	/// <summary>
	/// Ticks action 74, the first step of the sequence. It follows the same pattern as Tick1 and
	/// Tick2: on Success or Failure it resets itself and returns that result, otherwise it reports
	/// Running.
	/// </summary>
	private BehaveResult Tick3(Tree sender) {
		rst3 = true;
		SetActiveComponent (3);
		BehaveResult br = sender.TickAgent(74, init3, sender, string.Empty, 0.0f);
		sender.LastTickedAction = sender.LastTicked = 74;
		init3 = br == BehaveResult.Running ? false : true;
		switch (br) {
		case BehaveResult.Success: 
			Reset3 (sender);
			return BehaveResult.Success;
		case BehaveResult.Failure: 
			Reset3(sender);
			return BehaveResult.Failure;
		default:
			return BehaveResult.Running;
		}
	}

	private void Reset3(Tree sender) {
		if (!rst3) 
			return;
		init3 = true;
		sender.ResetAgent(74, sender, string.Empty, 0.0f);
		rst3 = false;
	}
		
}
