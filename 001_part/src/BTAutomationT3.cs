/*
 * Runs a two-step behaviour tree sequence named "ShouldCollectContracts" for an agent. The first
 * step is action 72, wrapped in a pass-through node, and the second is action 34. Tick drives the
 * root sequence Tick0, whose leaf nodes call back into sender.TickAgent. TickAgent routes each
 * action ID to an assigned forward delegate, to a method on BAAutomation_BLAutomation, or to the
 * agent's generic Tick. Per-node fields (idx0, init2, init4 and the rst flags) carry progress
 * across ticks, so an action that returned Running is resumed instead of restarted. Reset is
 * deferred while a tick is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;

public class BTAutomationT3 : global::Behave.Runtime.Tree
{
		/// <summary>
		/// Optional per-action delegates: the AIF fields are called on an action's first tick, the
		/// ATF fields on every tick and the ARF fields on reset. A null field makes TickAgent or
		/// ResetAgent fall back to the agent's own methods.
		/// </summary>
		private Behave.Runtime.TickForward AIFCanStoreItem, ATFCanStoreItem;
		private Behave.Runtime.ResetForward ARFCanStoreItem;
		private Behave.Runtime.TickForward AIFSelectRandomCollectContract, ATFSelectRandomCollectContract;
		private Behave.Runtime.ResetForward ARFSelectRandomCollectContract;
		private Behave.Runtime.TickForward AIFSelectVTCollectContract, ATFSelectVTCollectContract;
		private Behave.Runtime.ResetForward ARFSelectVTCollectContract;
	/// <summary>
	/// Sets the starting bookkeeping. Reset restores the same ActiveContext, LastTicked,
	/// LastTickedAction and LastTickedDecorator values, so a change here must be mirrored there.
	/// The -1 for ActiveComponent is below every index that SetActiveComponent stores.
	/// </summary>
	internal BTAutomationT3(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.ICollection collection, bool reflectAgent) 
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
		// Reflection runs only when the caller asks for it. The typed-agent constructor below opts
		// out because TickAgent and ResetAgent already call BAAutomation_BLAutomation methods
		// directly.
		if (reflectAgent) ReflectForwards(agent);
	}
	internal BTAutomationT3(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.ICollection collection) : this(agent, collection, true) { }
	/// <summary>
	/// C# overload resolution picks this constructor when the agent's static type is
	/// BAAutomation_BLAutomation, so no reflection runs for such callers.
	/// </summary>
	internal BTAutomationT3(BAAutomation_BLAutomation agent, global::Behave.Runtime.ICollection collection) : this(agent, collection, false) { }
	/// <summary>
	/// True means the next call to that node's action is its first, so TickAgent runs the init
	/// step. The node sets it false while the action returns Running and back to true when the
	/// action finishes or is reset.
	/// </summary>
	private bool init2 = true;
	private bool init4 = true;
	/// <summary>
	/// Only initialises the runtime: no collection, agent or starting bookkeeping is set.
	/// </summary>
	internal BTAutomationT3() { Behave.Runtime.Core.Init(); }
	private static int[] sa = new int[]{34, 70, 72};
	public override global::System.Type LibraryActions { get { return typeof(BLAutomation.ActionType); } }
	public override string Name { get { return "ShouldCollectContracts"; } }
	public override string ToString() { return Name; }

	/// <summary>
	/// Records the node being evaluated and clears any referenced subtree.
	/// </summary>
	private void SetActiveComponent(int id)
	{
		ActiveComponent = id;
		ActiveReferenceTree = null;
	}

	/// <summary>
	/// TickActive stays true for the whole evaluation, so a Reset arriving from inside an action is
	/// only recorded. Once Tick0 returns and the active fields are cleared, that pending reset
	/// runs, and the tick's result is still returned.
	/// </summary>
	public override global::Behave.Runtime.BehaveResult Tick(global::Behave.Runtime.IAgent agent, global::Behave.Runtime.Tree sender, object data)
	{
		TickActive = true;
		ActiveAgent = agent;
		ActiveData = data;
		LastTickTime = Behave.Runtime.Resources.Time;
		global::Behave.Runtime.BehaveResult evaluation = Tick0(sender);
		ActiveData = null;
		ActiveAgent = null;
		TickActive = false;
		if (ResetRequest) Reset(agent, sender, data);
		return evaluation;
	}


	/// <summary>
	/// During a tick the reset is only queued through ResetRequest and later performed by Tick.
	/// Otherwise every node under the root is reset and the constructor's bookkeeping values are
	/// restored.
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
		Reset0(sender);
		ActiveData = null;
		ActiveAgent = null;
		int tickID = 81;
		LastTickedAction = tickID;
		LastTicked = tickID;
		LastTickedDecorator = 82;
		ActiveContext = 22;
	}

	/// <summary>
	/// Routes an action ID to its implementation. When init is true, the init delegate or the typed
	/// agent's Init method runs first, and a Failure there ends the call without ticking. If
	/// neither exists, init is skipped and evaluation stays Success. The tick step then tries the
	/// tick delegate, the typed agent's Tick method and the generic IAgent.Tick, in that order. Any
	/// ID other than 34, 70 or 72 logs an error and returns Failure.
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
			case (34):
				if (init){					if (AIFCanStoreItem != null)evaluation = AIFCanStoreItem(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanStoreItemAction(sender);
					if (evaluation == global::Behave.Runtime.BehaveResult.Failure)break;}
					if (ATFCanStoreItem != null)evaluation = ATFCanStoreItem(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanStoreItemAction(sender);
					else evaluation = sender.ActiveAgent.Tick(sender);
				break;
			case (70):
				if (init){					if (AIFSelectRandomCollectContract != null)evaluation = AIFSelectRandomCollectContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectRandomCollectContractAction(sender);
					if (evaluation == global::Behave.Runtime.BehaveResult.Failure)break;}
					if (ATFSelectRandomCollectContract != null)evaluation = ATFSelectRandomCollectContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectRandomCollectContractAction(sender);
					else evaluation = sender.ActiveAgent.Tick(sender);
				break;
			case (72):
				if (init){					if (AIFSelectVTCollectContract != null)evaluation = AIFSelectVTCollectContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectVTCollectContractAction(sender);
					if (evaluation == global::Behave.Runtime.BehaveResult.Failure)break;}
					if (ATFSelectVTCollectContract != null)evaluation = ATFSelectVTCollectContract(sender);
					else if (sender.ActiveAgent is BAAutomation_BLAutomation)evaluation = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectVTCollectContractAction(sender);
					else evaluation = sender.ActiveAgent.Tick(sender);
				break;
			default:
				Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id);
				evaluation = global::Behave.Runtime.BehaveResult.Failure;
				break;
		}
		// The active fields are cleared after every call, including the error case, so one
		// action's parameters do not carry into the next.
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
		return evaluation;
	}

	/// <summary>
	/// Mirrors TickAgent for resets: the delegate is tried first, then the typed agent's Reset
	/// method, then the generic IAgent.Reset. Unlike TickAgent, an unknown ID is silently ignored.
	/// </summary>
	public override void ResetAgent(int id, global::Behave.Runtime.Tree sender, string stringParameter, float floatParameter)
	{
		ActiveID = id;
		ActiveStringParameter = stringParameter;
		ActiveFloatParameter = floatParameter;
		switch (id)
		{
			case (34):
				if (ARFCanStoreItem != null)ARFCanStoreItem(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation)((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanStoreItemAction(sender);
				else sender.ActiveAgent.Reset(sender);
				break;
			case (70):
				if (ARFSelectRandomCollectContract != null)ARFSelectRandomCollectContract(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation)((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectRandomCollectContractAction(sender);
				else sender.ActiveAgent.Reset(sender);
				break;
			case (72):
				if (ARFSelectVTCollectContract != null)ARFSelectVTCollectContract(sender);
				else if (sender.ActiveAgent is BAAutomation_BLAutomation)((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTCollectContractAction(sender);
				else sender.ActiveAgent.Reset(sender);
				break;
		}
		ActiveID = 81;
		ActiveStringParameter = string.Empty;
		ActiveFloatParameter = 0;
	}

	/// <summary>
	/// Stores the init delegate for one action ID and returns false for IDs this tree does not
	/// handle. Passing null makes TickAgent fall back to the agent again.
	/// </summary>
	public override bool SetInitForward(int id, TickForward forward)
	{
		switch (id)
		{
			case (34):
				AIFCanStoreItem = forward;
				break;
			case (70):
				AIFSelectRandomCollectContract = forward;
				break;
			case (72):
				AIFSelectVTCollectContract = forward;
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
			case (34):
				ATFCanStoreItem = forward;
				break;
			case (70):
				ATFSelectRandomCollectContract = forward;
				break;
			case (72):
				ATFSelectVTCollectContract = forward;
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
			case (34):
				ARFCanStoreItem = forward;
				break;
			case (70):
				ARFSelectRandomCollectContract = forward;
				break;
			case (72):
				ARFSelectVTCollectContract = forward;
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// A null target is ignored. Otherwise each of the three action IDs is handed to the base class
	/// together with its action name.
	/// </summary>
	public override void ReflectForwards(object target)
	{
		if (target != null)
		{
			ReflectForwards(target, 34, "CanStoreItemAction");
			ReflectForwards(target, 70, "SelectRandomCollectContractAction");
			ReflectForwards(target, 72, "SelectVTCollectContractAction");
		}
	}

	/// <summary>
	/// Index of the sequence child to tick next (0, then 1). It persists across ticks, so a Running
	/// child is resumed on the next tick.
	/// </summary>
	private int idx0 = 0;
	/// <summary>
	/// Set on each tick of the node and cleared by its reset, so Reset0 does work only if the node
	/// ran since it was last reset.
	/// </summary>
	private bool rst0 = false;
	/// <summary>
	/// Root sequence: child 0 is Tick3 and child 1 is Tick2. A Failure from either resets the
	/// sequence and fails it. Example: Tick3 succeeds, idx0 becomes 1, and 1-1 is 0, so the
	/// recursion check is false and Running is returned. The next Tick calls Tick2, whose Success
	/// makes idx0 2, and the sequence resets and returns Success.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick0(global::Behave.Runtime.Tree sender) 
	{
		rst0 = true;
		SetActiveComponent(0);
		global::Behave.Runtime.BehaveResult eval0;
		switch (idx0)
		{
			case 0: eval0 = Tick3(sender); break;
			case 1: eval0 = Tick2(sender); break;
			// An index past the last child is treated as a finished sequence.
			default: Reset0(sender); return global::Behave.Runtime.BehaveResult.Success;
		}
		switch(eval0)
		{
			case global::Behave.Runtime.BehaveResult.Success:
				if (++idx0 >= 2) { Reset0(sender); return global::Behave.Runtime.BehaveResult.Success; }
				else 
				{ 
					if (idx0-1 == 1)  return Tick0(sender);
					return global::Behave.Runtime.BehaveResult.Running; 
				}
			case global::Behave.Runtime.BehaveResult.Failure: Reset0(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	/// <summary>
	/// Rewinds the index and resets both children. Each child reset is itself guarded by that
	/// child's own flag.
	/// </summary>
	private void Reset0(global::Behave.Runtime.Tree sender)
	{
		if (!rst0) return;
		idx0 = 0;
Reset3(sender);
Reset2(sender);
		rst0 = false;
	}

	/// <summary>
	/// Leaf node for action 34. It routes through sender.TickAgent and records 34 as the last
	/// ticked action on sender.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick2(global::Behave.Runtime.Tree sender)
	{
		rst2 = true;
		SetActiveComponent(2);
		global::Behave.Runtime.BehaveResult eval2 = sender.TickAgent(34, init2, sender, string.Empty, 0);
		sender.LastTickedAction = 34;
		sender.LastTicked = sender.LastTickedAction;
		// Running keeps init off so the next tick continues the action, and any other result
		// re-arms init for the next start.
		init2 = (eval2 == global::Behave.Runtime.BehaveResult.Running ? false : true);
		switch (eval2)
		{
			// A finished action is reset at once, so its ResetAgent call runs and the node is
			// ready for a fresh start.
			case global::Behave.Runtime.BehaveResult.Success: Reset2(sender); return global::Behave.Runtime.BehaveResult.Success;
			case global::Behave.Runtime.BehaveResult.Failure: Reset2(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	/// <summary>
	/// ResetAgent for action 34 is called only if this node ticked since its last reset.
	/// </summary>
	private void Reset2(global::Behave.Runtime.Tree sender)
	{
		if (!rst2) return;
		init2 = true;
		sender.ResetAgent(34, sender, string.Empty, 0);
		rst2 = false;
	}

	/// <summary>
	/// Pass-through node that returns Tick4's result unchanged and resets Tick4 when it finishes.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick3(global::Behave.Runtime.Tree sender)
	{
		rst3 = true;
		SetActiveComponent(3);
		switch (Tick4(sender))
		{
			case global::Behave.Runtime.BehaveResult.Success: Reset3(sender); return global::Behave.Runtime.BehaveResult.Success;
			case global::Behave.Runtime.BehaveResult.Failure: Reset3(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	private void Reset3(global::Behave.Runtime.Tree sender)
	{
		if (!rst3) return;
		Reset4(sender);
		rst3 = false;
	}

	/// <summary>
	/// Leaf node for action 72, built like Tick2 with its own init4 and rst4 flags.
	/// </summary>
	private global::Behave.Runtime.BehaveResult Tick4(global::Behave.Runtime.Tree sender)
	{
		rst4 = true;
		SetActiveComponent(4);
		global::Behave.Runtime.BehaveResult eval4 = sender.TickAgent(72, init4, sender, string.Empty, 0);
		sender.LastTickedAction = 72;
		sender.LastTicked = sender.LastTickedAction;
		init4 = (eval4 == global::Behave.Runtime.BehaveResult.Running ? false : true);
		switch (eval4)
		{
			case global::Behave.Runtime.BehaveResult.Success: Reset4(sender); return global::Behave.Runtime.BehaveResult.Success;
			case global::Behave.Runtime.BehaveResult.Failure: Reset4(sender); return global::Behave.Runtime.BehaveResult.Failure;
			default: return global::Behave.Runtime.BehaveResult.Running;
		}
	}
	private void Reset4(global::Behave.Runtime.Tree sender)
	{
		if (!rst4) return;
		init4 = true;
		sender.ResetAgent(72, sender, string.Empty, 0);
		rst4 = false;
	}

	/// <summary>
	/// Reset guards for nodes 2, 3 and 4, with the same meaning as rst0.
	/// </summary>
	private bool rst2 = false, rst3 = false, rst4 = false;

}
