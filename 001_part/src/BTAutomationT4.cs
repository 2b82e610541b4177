/*
 * Runs a two-step behaviour tree sequence named "ShouldStartContract": action 79 first, then
 * action 73, each as a leaf node that calls back into sender.TickAgent. TickAgent and ResetAgent
 * route each ID to an assigned forward delegate, to a BAAutomation_BLAutomation method, or to the
 * agent's generic Tick or Reset. When the first action succeeds, the root sequence Tick1 moves on
 * to the second action in the same tick. Progress, init and reset flags persist across ticks, so a
 * Running action resumes, and a Reset requested mid-tick waits until Tick finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;

public class BTAutomationT4 : global::Behave.Runtime.Tree
{
		/// <summary>
		/// Optional delegates per action, called on the first tick (AIF), on every tick (ATF) and
		/// on reset (ARF). When one is null, the matching agent method is used instead.
		/// </summary>
		private Behave.Runtime.TickForward AIFSelectVTStartContract, ATFSelectVTStartContract;
		private Behave.Runtime.ResetForward ARFSelectVTStartContract;
		private Behave.Runtime.TickForward AIFTestStartContract, ATFTestStartContract;
		private Behave.Runtime.ResetForward ARFTestStartContract;
	/// <summary>
	/// Same starting bookkeeping as Reset restores; keep the two in step.
	/// </summary>
	internal BTAutomationT4(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.ICollection collection, bool reflectAgent) 
	{
		Behave.Runtime.Core.Init();
		ActiveCollection = collection;
		ActiveContext = 22;
		int tickID = 81;
		LastTickedAction = tickID;
		ActiveID = LastTicked = tickID;
		LastTickedDecorator = 82;
		ActiveComponent = -1;
		bool tickFlag = false;
		TickInit = tickFlag;
		TickActive = tickFlag;
		Init(agent);
		if (reflectAgent) ReflectForwards(agent);
	}
	internal BTAutomationT4(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.ICollection collection) : this(agent, collection, true) { }
	/// <summary>
	/// C# overload resolution selects this constructor for an agent statically typed as
	/// BAAutomation_BLAutomation, and it skips reflection because TickAgent calls that type
	/// directly.
	/// </summary>
	internal BTAutomationT4(BAAutomation_BLAutomation agent, global::Behave.Runtime.ICollection collection) : this(agent, collection, false) { }
	/// <summary>
	/// True means the node's next call starts its action, so the init step runs. It stays false
	/// while the action returns Running.
	/// </summary>
	private bool init0 = true;
	private bool init2 = true;
	internal BTAutomationT4() { Behave.Runtime.Core.Init(); }
	private static int[] sa = new int[]{73, 79};
	public override global::System.Type LibraryActions { get { return typeof(BLAutomation.ActionType); } }
	public override string Name { get { return "ShouldStartContract"; } }
	public override string ToString() { return Name; }

	private void SetActiveComponent(int id)
	{
		ActiveComponent = id;
		ActiveReferenceTree = null;
	}

	/// <summary>
	/// The root here is node 1, so evaluation enters through Tick1. A reset requested by an action
	/// during the tick runs only after the active fields are cleared.
	/// </summary>
	public override global::Behave.Runtime.BehaveResult Tick(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.Tree sender, object data)
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Behave.Runtime.Resources.Time;
		global::Behave.Runtime.BehaveResult evaluation = Tick1(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		if (ResetRequest) Reset(agent, sender, data);
		return evaluation;
	}


	/// <summary>
	/// Queues the reset through ResetRequest while a tick is active. Otherwise it resets all nodes
	/// and restores the constructor's bookkeeping values.
	/// </summary>
	public override void Reset(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.Tree sender, object data)
	{
		if (TickActive) 
		{
			ResetRequest = true;
			return;
		}
		ResetRequest = false;
		ActiveAgent = agent;
		ActiveData = data;
		Reset1(sender);
		ActiveData = null;
		ActiveAgent = null;
		int tickID = 81;
		LastTickedAction = tickID;
		LastTicked = tickID;
		LastTickedDecorator = 82;
		ActiveContext = 22;
	}

	/// <summary>
	/// For IDs 73 and 79, an init step runs first when init is true, and its Failure skips the tick
	/// step. Without an init delegate or typed agent, init leaves evaluation at Success. Any other
	/// ID logs an error and returns Failure.
	/// </summary>
	public override global::Behave.Runtime.BehaveResult TickAgent(int id, bool init, global::Behave.Runtime.Tree sender, string stringParameter, float floatParameter)
	{
		global::Behave.Runtime.BehaveResult evaluation = global::Behave.Runtime.BehaveResult.Success;
		ActiveID = id;
		TickInit = init;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id)
		{
			case (73):
				if (init){					if (AIFSelectVTStartContract != null)evaluation = AIFSelectVTStartContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectVTStartContractAction(sender);
					if (evaluation == global::Behave.Runtime.BehaveResult.Failure)break;}
					if (ATFSelectVTStartContract != null)evaluation = ATFSelectVTStartContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectVTStartContractAction(sender);
					else evaluation = sender.ActiveAgent.Tick(sender);
				break;
			case (79):
				if (init){					if (AIFTestStartContract != null)evaluation = AIFTestStartContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitTestStartContractAction(sender);
					if (evaluation == global::Behave.Runtime.BehaveResult.Failure)break;}
					if (ATFTestStartContract != null)evaluation = ATFTestStartContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickTestStartContractAction(sender);
					else evaluation = sender.ActiveAgent.Tick(sender);
				break;
			default:
				Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id);
				evaluation = global::Behave.Runtime.BehaveResult.Failure;
				break;
		}
		// The active ID and parameters are restored after every call, including an invalid ID.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		return evaluation;
	}

	/// <summary>
	/// Uses the reset delegate, then the typed agent, then IAgent.Reset. Unknown IDs do nothing.
	/// </summary>
	public override void ResetAgent(int id, global::Behave.Runtime.Tree sender, string stringParameter, float floatParameter)
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id)
		{
			case (73):
				if (ARFSelectVTStartContract != null)ARFSelectVTStartContract(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation)((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTStartContractAction(sender);
				else sender.ActiveAgent.Reset(sender);
				break;
			case (79):
				if (ARFTestStartContract != null)ARFTestStartContract(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation)((BAAutomation_BLAutomation)sender.ActiveAgent).ResetTestStartContractAction(sender);
				else sender.ActiveAgent.Reset(sender);
				break;
		}
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// Returns true only for IDs 73 and 79, and a null forward restores the fallback to the agent.
	/// </summary>
	public override bool SetInitForward(int id, TickForward forward)
	{
		switch (id)
		{
			case (73):
				AIFSelectVTStartContract = forward;
				break;
			case (79):
				AIFTestStartContract = forward;
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Same contract as SetInitForward, for the per-tick delegates.
	/// </summary>
	public override bool SetTickForward(int id, TickForward forward)
	{
		switch (id)
		{
			case (73):
				ATFSelectVTStartContract = forward;
				break;
			case (79):
				ATFTestStartContract = forward;
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Same contract as SetInitForward, for the reset delegates.
	/// </summary>
	public override bool SetResetForward(int id, ResetForward forward)
	{
		switch (id)
		{
			case (73):
				ARFSelectVTStartContract = forward;
				break;
			case (79):
				ARFTestStartContract = forward;
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// A null target is ignored. Otherwise IDs 73 and 79 are passed to the base class with their
	/// action names.
	/// </summary>
	public override void ReflectForwards(object target)
	{
		if (target != null)
		{
			ReflectForwards(target, 73, "SelectVTStartContractAction");
			ReflectForwards(target, 79, "TestStartContractAction");
		}
	}

	/// <summary>
	/// Set while node 0 has run since its last reset, so Reset0 calls ResetAgent only for an action
	/// that was started.
	/// </summary>
	private bool rst0 = false;
	/// <summary>
	/// Leaf node for action 79, ticked through sender, which is then marked as having last ticked
	/// 79.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick0(global::Behave.Runtime.Tree sender)
	{
		rst0 = true;
		SetActiveComponent(0);
		global::Behave.Runtime.BehaveResult eval0 = sender.TickAgent(79, init0, sender, string.Empty, 0);
		sender.LastTickedAction = 79;
		sender.LastTicked = sender.LastTickedAction;
		// Running keeps init off so the action continues on the next tick, and any finished result
		// re-arms it.
		init0 = (eval0 == global::Behave.Runtime.BehaveResult.Running ? false : true);
		switch (eval0)
		{
			case global::Behave.Runtime.BehaveResult.Success: Reset0(sender); return global::Behave.Runtime.BehaveResult.Success;
			case global::Behave.Runtime.BehaveResult.Failure: Reset0(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	private void Reset0(global::Behave.Runtime.Tree sender)
	{
		if (!rst0) return;
		init0 = true;
		sender.ResetAgent(79, sender, string.Empty, 0);
		rst0 = false;
	}

	/// <summary>
	/// Which child the sequence is on. It persists across ticks and is rewound only by Reset1.
	/// </summary>
	private int idx1 = 0;
	private bool rst1 = false;
	/// <summary>
	/// Root sequence over Tick0 (action 79) and Tick2 (action 73). Example: action 79 returns
	/// Success, idx1 becomes 1, and 1-1 is 0, so Tick1 recurses and ticks action 73 in the same
	/// call. If action 73 returns Running, the tree returns Running with idx1 still 1, so the next
	/// tick goes straight to action 73.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick1(global::Behave.Runtime.Tree sender) 
	{
		rst1 = true;
		SetActiveComponent(1);
		global::Behave.Runtime.BehaveResult eval1;
		switch (idx1)
		{
			case 0: eval1 = Tick0(sender); break;
			case 1: eval1 = Tick2(sender); break;
			// An index past the last child counts as a finished sequence.
			default: Reset1(sender); return global::Behave.Runtime.BehaveResult.Success;
		}
		switch(eval1)
		{
			case global::Behave.Runtime.BehaveResult.Success:
				if (++idx1 >= 2) { Reset1(sender); return global::Behave.Runtime.BehaveResult.Success; }
				else 
				{ 
					if (idx1-1 == 0) return Tick1(sender);
					if (idx1-1 == 1) return Tick1(sender);
					return global::Behave.Runtime.BehaveResult.Running; 
				}
			// A Failure from either child resets the whole sequence, so the next tick starts again
			// at action 79.
			case global::Behave.Runtime.BehaveResult.Failure: Reset1(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	/// <summary>
	/// Rewinds the index and resets both leaves. Each leaf reset is a no-op unless that leaf ran
	/// since its last reset.
	/// </summary>
	private void Reset1(global::Behave.Runtime.Tree sender)
	{
		if (!rst1) return;
		idx1 = 0;
Reset0(sender);
		Reset2(sender);
		rst1 = false;
	}

	private bool rst2 = false;
	/// <summary>
	/// Leaf node for action 73, with the same init and reset handling as Tick0.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick2(global::Behave.Runtime.Tree sender)
	{
		rst2 = true;
		SetActiveComponent(2);
		global::Behave.Runtime.BehaveResult eval2 = sender.TickAgent(73, init2, sender, string.Empty, 0);
		sender.LastTickedAction = 73;
		sender.LastTicked = sender.LastTickedAction;
		init2 = (eval2 == global::Behave.Runtime.BehaveResult.Running ? false : true);
		switch (eval2)
		{
			case global::Behave.Runtime.BehaveResult.Success: Reset2(sender); return global::Behave.Runtime.BehaveResult.Success;
			case global::Behave.Runtime.BehaveResult.Failure: Reset2(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	/// <summary>
	/// ResetAgent for action 73 is called only if this node ticked since its last reset.
	/// </summary>
	private void Reset2(global::Behave.Runtime.Tree sender)
	{
		if (!rst2) return;
		init2 = true;
		sender.ResetAgent(73, sender, string.Empty, 0);
		rst2 = false;
	}

}
