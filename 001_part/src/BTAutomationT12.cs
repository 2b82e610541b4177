/*
 * Runs a behaviour tree named "Storage" over four agent actions. A root sequence (Tick3) first
 * runs a selector that tries action 32 and then action 56. If that succeeds, it runs a second
 * selector that tries action 33 and then action 55. Tick sets the active agent and data, walks the
 * node methods and clears them again; each leaf calls back into the sender's TickAgent and
 * ResetAgent, which route the action id to a registered delegate, to the typed agent's matching
 * method, or to the agent's generic Tick or Reset. Per-node index and flag fields persist between
 * ticks, so a Running leaf resumes at the same child on the next Tick, and a Reset requested
 * during a tick is deferred until the tick ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;

public class BTAutomationT12 : Behave.Runtime.Tree
{
    /// <summary>
    /// Brackets one evaluation of the root. TickActive is set first, so a Reset arriving from
    /// inside the tree only sets ResetRequest. The deferred reset then runs after the active agent
    /// and data are cleared, using this call's arguments. The root's result is still returned even
    /// though that reset clears the node state behind it.
    /// </summary>
    public override Behave.Runtime.BehaveResult Tick(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data)
    {
        TickActive = true;
        ActiveAgent = agent;
        ActiveData = data;
        // Stamped before the root runs, so nodes and agents see the time of the current tick.
        LastTickTime = Resources.Time;
        Behave.Runtime.BehaveResult __r__ = Tick3(sender);
        ActiveData = null;
        ActiveAgent = null;
        TickActive = false;
        if (ResetRequest)
        {
            Reset(agent, sender, data);
        }
        return __r__;
    }

    /// <summary>
    /// Resets the whole tree through the root's Reset3, which cascades only into nodes touched
    /// since their last reset. Called while a tick is in progress, it just records the request and
    /// Tick carries it out afterwards.
    /// </summary>
    public override void Reset(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data)
    {
        if (TickActive)
        {
            // Mark for reset when tick finishes
            ResetRequest = true;
            return;
        }
        else
        {
            // Clearing the request here stops Tick from running the same reset a second time.
            ResetRequest = false;
        }
        ActiveAgent = agent;
        ActiveData = data;
        Reset3(sender);
        ActiveData = null;
        ActiveAgent = null;
        // Puts the tracking fields back to the same values the constructor assigns.
        LastTickedAction = 81;
        LastTicked = 81;
        LastTickedDecorator = 82;
        ActiveContext = 22;
    }

    # region Interaction

    /// <summary>
    /// Dispatches one leaf action by id. When init is true, the init step runs first through the
    /// AIF delegate or, without one, the typed agent's Init...Action. An init Success ends the call
    /// with Success and skips the tick step. Otherwise the tick step runs through the ATF delegate,
    /// the typed agent's Tick...Action, or the agent's generic Tick, and its result is returned.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickAgent(int id, bool init, Behave.Runtime.Tree sender, string stringParameter, float floatParameter)
    {
        // Starting value only: any init result other than Success is overwritten by the tick step,
        // because all three tick branches assign r. With init true and neither a delegate nor a
        // typed agent, the init step is skipped and the generic Tick decides.
        Behave.Runtime.BehaveResult r = Behave.Runtime.BehaveResult.Failure;
        ActiveID = id;
        TickInit = init;
        ActiveStringParameter = stringParameter;
        ActiveFloatParameter = floatParameter;
        switch (id)
        {
    case 32:
      if (init)
      {
        if (AIFCanResizeResourceStorage != null)
        {
          r = AIFCanResizeResourceStorage(sender);
        }
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
        {
          r = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanResizeResourceStorageAction(sender);
        }
        if (r == Behave.Runtime.BehaveResult.Success)
        {
          break;
        }
      }
      if (ATFCanResizeResourceStorage != null)
      {
        r = ATFCanResizeResourceStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        r = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanResizeResourceStorageAction(sender);
      }
      else
      {
        r = sender.ActiveAgent.Tick(sender);
      }
      break;
    case 33:
      if (init)
      {
        if (AIFCanResizProductStorage != null)
        {
          r = AIFCanResizProductStorage(sender);
        }
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
        {
          r = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanResizProductStorageAction(sender);
        }
        if (r == Behave.Runtime.BehaveResult.Success)
        {
          break;
        }
      }
      if (ATFCanResizProductStorage != null)
      {
        r = ATFCanResizProductStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        r = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanResizProductStorageAction(sender);
      }
      else
      {
        r = sender.ActiveAgent.Tick(sender);
      }
      break;
    case 55:
      if (init)
      {
        if (AIFResizeProductStorage != null)
        {
          r = AIFResizeProductStorage(sender);
        }
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
        {
          r = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResizeProductStorageAction(sender);
        }
        if (r == Behave.Runtime.BehaveResult.Success)
        {
          break;
        }
      }
      if (ATFResizeProductStorage != null)
      {
        r = ATFResizeProductStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        r = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResizeProductStorageAction(sender);
      }
      else
      {
        r = sender.ActiveAgent.Tick(sender);
      }
      break;
    case 56:
      if (init)
      {
        if (AIFResizeResourceStorage != null)
        {
          r = AIFResizeResourceStorage(sender);
        }
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
        {
          r = ((BAAutomation_BLAutomation)sender.ActiveAgent).InitResizeResourceStorageAction(sender);
        }
        if (r == Behave.Runtime.BehaveResult.Success)
        {
          break;
        }
      }
      if (ATFResizeResourceStorage != null)
      {
        r = ATFResizeResourceStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        r = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResizeResourceStorageAction(sender);
      }
      else
      {
        r = sender.ActiveAgent.Tick(sender);
      }
      break;
            default:
                // An id outside the four handled ones is logged and reported as Success, so the
                // calling leaf treats it as finished rather than failing.
                Resources.LogError("Tree evaluation error: Invalid ID: " + id);
                r = Behave.Runtime.BehaveResult.Success;
                break;
        }
        // After dispatch the id and parameters go back to 81, empty and zero, the same marker
        // values the constructor and ResetAgent use.
        ActiveID = 81;
        ActiveStringParameter = string.Empty;
        ActiveFloatParameter = 0.0f;
        return r;
    }

    /// <summary>
    /// Resets one leaf action by id, with the same priority order as TickAgent: the ARF delegate,
    /// then the typed agent's Reset...Action, then the agent's generic Reset. There is no default
    /// branch, so an unknown id only sets and then clears the active fields.
    /// </summary>
    public override void ResetAgent(int id, Behave.Runtime.Tree sender, string stringParameter, float floatParameter)
    {
        ActiveID = id;
        ActiveStringParameter = stringParameter;
        ActiveFloatParameter = floatParameter;
        switch (id)
        {
    case 32:
      if (ARFCanResizeResourceStorage != null)
      {
        ARFCanResizeResourceStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanResizeResourceStorageAction(sender);
      }
      else
      {
        sender.ActiveAgent.Reset(sender);
      }
      break;
    case 33:
      if (ARFCanResizProductStorage != null)
      {
        ARFCanResizProductStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanResizProductStorageAction(sender);
      }
      else
      {
        sender.ActiveAgent.Reset(sender);
      }
      break;
    case 55:
      if (ARFResizeProductStorage != null)
      {
        ARFResizeProductStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResizeProductStorageAction(sender);
      }
      else
      {
        sender.ActiveAgent.Reset(sender);
      }
      break;
    case 56:
      if (ARFResizeResourceStorage != null)
      {
        ARFResizeResourceStorage(sender);
      }
      else if (sender.ActiveAgent is BAAutomation_BLAutomation)
      {
        ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetResizeResourceStorageAction(sender);
      }
      else
      {
        sender.ActiveAgent.Reset(sender);
      }
      break;
        }
        ActiveID = 81;
        ActiveStringParameter = string.Empty;
        ActiveFloatParameter = 0.0f;
    }

    /// <summary>
    /// One init (AIF), tick (ATF) and reset (ARF) delegate per action id. A null field makes
    /// TickAgent and ResetAgent fall back to the agent. Being private, they are assigned only by
    /// the Set...Forward methods below.
    /// </summary>
    private Behave.Runtime.TickForward AIFCanResizeResourceStorage;
    private Behave.Runtime.TickForward ATFCanResizeResourceStorage;
    private Behave.Runtime.ResetForward ARFCanResizeResourceStorage;
    private Behave.Runtime.TickForward AIFCanResizProductStorage;
    private Behave.Runtime.TickForward ATFCanResizProductStorage;
    private Behave.Runtime.ResetForward ARFCanResizProductStorage;
    private Behave.Runtime.TickForward AIFResizeProductStorage;
    private Behave.Runtime.TickForward ATFResizeProductStorage;
    private Behave.Runtime.ResetForward ARFResizeProductStorage;
    private Behave.Runtime.TickForward AIFResizeResourceStorage;
    private Behave.Runtime.TickForward ATFResizeResourceStorage;
    private Behave.Runtime.ResetForward ARFResizeResourceStorage;

    /// <summary>
    /// Stores the init delegate for one of the four action ids and returns true. Any other id
    /// changes nothing and returns false. Passing null clears an earlier delegate, restoring the
    /// fallback to the agent.
    /// </summary>
    public override bool SetInitForward(int id, Behave.Runtime.TickForward forward)
    {
        switch (id)
        {
    case 32:
      AIFCanResizeResourceStorage = forward;
      break;
    case 33:
      AIFCanResizProductStorage = forward;
      break;
    case 55:
      AIFResizeProductStorage = forward;
      break;
    case 56:
      AIFResizeResourceStorage = forward;
      break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Same id mapping and return rule as SetInitForward, applied to the tick delegates.
    /// </summary>
    public override bool SetTickForward(int id, Behave.Runtime.TickForward forward)
    {
        switch (id)
        {
    case 32:
      ATFCanResizeResourceStorage = forward;
      break;
    case 33:
      ATFCanResizProductStorage = forward;
      break;
    case 55:
      ATFResizeProductStorage = forward;
      break;
    case 56:
      ATFResizeResourceStorage = forward;
      break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Same id mapping and return rule again, applied to the reset delegates.
    /// </summary>
    public override bool SetResetForward(int id, Behave.Runtime.ResetForward forward)
    {
        switch (id)
        {
    case 32:
      ARFCanResizeResourceStorage = forward;
      break;
    case 33:
      ARFCanResizProductStorage = forward;
      break;
    case 55:
      ARFResizeProductStorage = forward;
      break;
    case 56:
      ARFResizeResourceStorage = forward;
      break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Hands each of the four action ids, paired with its action name, to the base class's
    /// ReflectForwards overload. A null target does nothing.
    /// </summary>
    public override void ReflectForwards(object target)
    {
        if (target != null)
        {
            ReflectForwards(target, 32, "CanResizeResourceStorageAction");
            ReflectForwards(target, 33, "CanResizProductStorageAction");
            ReflectForwards(target, 55, "ResizeProductStorageAction");
            ReflectForwards(target, 56, "ResizeResourceStorageAction");
        }
    }

    /// <summary>
    /// State kept across ticks. Each idxN is the child a composite node is currently on. Each rstN
    /// marks a node as touched since its last reset, which lets ResetN return at once for nodes
    /// with nothing to undo and keeps cascading resets from repeating.
    /// </summary>
    private int idx0 = 0;
    private bool rst0 = false;
    private bool rst1 = false;
    private bool rst2 = false;
    private int idx3 = 0;
    private bool rst3 = false;
    private int idx4 = 0;
    private bool rst4 = false;
    private bool rst5 = false;
    private bool rst6 = false;
    /// <summary>
    /// Selector over action 32 (Tick1) and action 56 (Tick2). Success from either child ends it
    /// with Success, Running pauses it on the current child, and Failure moves on. Example: action
    /// 32 fails, idx0 becomes 1, and Tick0 calls itself so action 56 runs in the same tick. If that
    /// also fails, idx0 reaches 2 and the selector resets and fails.
    /// </summary>
    private BehaveResult Tick0(Behave.Runtime.Tree sender)
    {
        rst0 = true;
        SetActiveComponent(0);
        BehaveResult r;
        switch(idx0)
        {
            // An index past both children means nothing is left to try, so the node resets and
            // fails.
            default:
                Reset0(sender);
                return BehaveResult.Failure;
            case 0:
                r = Tick1(sender);
                break;
            case 1:
                r = Tick2(sender);
                break;
        }
        switch (r)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                if (++idx0 >= 2)
                {
                    Reset0(sender);
                    return BehaveResult.Failure;
                }
                else
                {
                    // The recursive call lets the next child run within this tick instead of
                    // waiting for the next one.
                    if (idx0 - 1 == 0)
                    {
                        return Tick0(sender);
                    }
                    else
                    {
                        return BehaveResult.Running;
                    }
                }
            case BehaveResult.Success:
                Reset0(sender);
                return BehaveResult.Success;
        }
    }

    /// <summary>
    /// Resetting idx0 makes the selector start again from action 32. Each child's own flag decides
    /// whether it has anything to reset.
    /// </summary>
    private void Reset0(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst0)
        {
            return;
        }
        idx0 = 0;
        Reset1(sender);
        Reset2(sender);
        rst0 = false;
    }
    private bool init1 = true;
    /// <summary>
    /// Leaf for action 32. init1 is true on the first tick of a run and stays false while the
    /// action keeps returning Running, so TickAgent performs the init step once per run. Success or
    /// Failure resets the leaf, which sets init1 back to true and asks the agent to reset the
    /// action.
    /// </summary>
    private BehaveResult Tick1(Behave.Runtime.Tree sender)
    {
        rst1 = true;
        SetActiveComponent(1);
        BehaveResult rst1_leaf = sender.TickAgent(32, init1, sender, string.Empty, 0.0f);
        // Records this action on the sender, the tree whose TickAgent just ran it.
        sender.LastTickedAction = 32;
        sender.LastTicked = 32;
        init1 = rst1_leaf != BehaveResult.Running;
        switch (rst1_leaf)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                Reset1(sender);
                return BehaveResult.Failure;
            case BehaveResult.Success:
                Reset1(sender);
                return BehaveResult.Success;
        }
    }

    private void Reset1(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst1)
        {
            return;
        }
        init1 = true;
        sender.ResetAgent(32, sender, string.Empty, 0.0f);
        rst1 = false;
    }

    private bool init2 = true;
    /// <summary>
    /// Same leaf pattern as Tick1 for action 56, reached only after action 32 fails.
    /// </summary>
    private BehaveResult Tick2(Behave.Runtime.Tree sender)
    {
        rst2 = true;
        SetActiveComponent(2);
        BehaveResult rst2_leaf = sender.TickAgent(56, init2, sender, string.Empty, 0.0f);
        sender.LastTickedAction = 56;
        sender.LastTicked = 56;
        init2 = rst2_leaf != BehaveResult.Running;
        switch (rst2_leaf)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                Reset2(sender);
                return BehaveResult.Failure;
            case BehaveResult.Success:
                Reset2(sender);
                return BehaveResult.Success;
        }
    }

    private void Reset2(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst2)
        {
            return;
        }
        init2 = true;
        sender.ResetAgent(56, sender, string.Empty, 0.0f);
        rst2 = false;
    }

    /// <summary>
    /// Root sequence: the first selector (Tick0) must succeed before the second (Tick4) runs, and
    /// Failure of either fails the whole tree. Success advances idx3 and calls Tick3 again in the
    /// same tick. For example, action 56 succeeding leads straight to action 33 being ticked. Once
    /// idx3 reaches 2, the sequence resets and reports Success.
    /// </summary>
    private BehaveResult Tick3(Behave.Runtime.Tree sender)
    {
        rst3 = true;
        SetActiveComponent(3);
        BehaveResult r;
        switch(idx3)
        {
            // An index past the last child counts as a completed sequence, so it resets and
            // succeeds.
            default:
                Reset3(sender);
                return BehaveResult.Success;
            case 0:
                r = Tick0(sender);
                break;
            case 1:
                r = Tick4(sender);
                break;
        }
        switch (r)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Success:
                if (++idx3 >= 2)
                {
                    Reset3(sender);
                    return BehaveResult.Success;
                }
                else
                {
                    if (idx3 - 1 == 0)
                    {
                        return Tick3(sender);
                    }
                    else
                        if (idx3 - 1 == 1)
                    {
                        return Tick3(sender);
                    }
                    else
                    {
                        return BehaveResult.Running;
                    }
                }
            // A failing selector aborts the sequence and resets it, so the next Tick starts again
            // with action 32.
            case BehaveResult.Failure:
                Reset3(sender);
                return BehaveResult.Failure;
        }
    }

    /// <summary>
    /// Root of every reset, used by Reset. It reaches both selectors, which reset their leaves,
    /// each step guarded by its rst flag.
    /// </summary>
    private void Reset3(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst3)
        {
            return;
        }
        idx3 = 0;
        Reset0(sender);
        Reset4(sender);
        rst3 = false;
    }

    /// <summary>
    /// Selector mirroring Tick0, trying action 33 (Tick5) and then action 55 (Tick6). It succeeds
    /// on the first child that succeeds and fails after both fail.
    /// </summary>
    private BehaveResult Tick4(Behave.Runtime.Tree sender)
    {
        rst4 = true;
        SetActiveComponent(4);
        BehaveResult r;
        switch(idx4)
        {
            default:
                Reset4(sender);
                return BehaveResult.Failure;
            case 0:
                r = Tick5(sender);
                break;
            case 1:
                r = Tick6(sender);
                break;
        }
        switch (r)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                if (++idx4 >= 2)
                {
                    Reset4(sender);
                    return BehaveResult.Failure;
                }
                else
                {
                    if (idx4 - 1 == 0)
                    {
                        return Tick4(sender);
                    }
                    else
                    {
                        return BehaveResult.Running;
                    }
                }
            case BehaveResult.Success:
                Reset4(sender);
                return BehaveResult.Success;
        }
    }

    /// <summary>
    /// Reset idx4 first so the next run of this selector starts at action 33.
    /// </summary>
    private void Reset4(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst4)
        {
            return;
        }
        idx4 = 0;
        Reset5(sender);
        Reset6(sender);
        rst4 = false;
    }
    private bool init5 = true;
    /// <summary>
    /// Leaf for action 33, with init5 playing the same once-per-run role as init1.
    /// </summary>
    private BehaveResult Tick5(Behave.Runtime.Tree sender)
    {
        rst5 = true;
        SetActiveComponent(5);
        BehaveResult rst5_leaf = sender.TickAgent(33, init5, sender, string.Empty, 0.0f);
        sender.LastTickedAction = 33;
        sender.LastTicked = 33;
        init5 = rst5_leaf != BehaveResult.Running;
        switch (rst5_leaf)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                Reset5(sender);
                return BehaveResult.Failure;
            case BehaveResult.Success:
                Reset5(sender);
                return BehaveResult.Success;
        }
    }

    private void Reset5(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst5)
        {
            return;
        }
        init5 = true;
        sender.ResetAgent(33, sender, string.Empty, 0.0f);
        rst5 = false;
    }

    private bool init6 = true;
    /// <summary>
    /// Leaf for action 55, ticked only after action 33 has failed in the current run.
    /// </summary>
    private BehaveResult Tick6(Behave.Runtime.Tree sender)
    {
        rst6 = true;
        SetActiveComponent(6);
        BehaveResult rst6_leaf = sender.TickAgent(55, init6, sender, string.Empty, 0.0f);
        sender.LastTickedAction = 55;
        sender.LastTicked = 55;
        init6 = rst6_leaf != BehaveResult.Running;
        switch (rst6_leaf)
        {
            default:
                return BehaveResult.Running;
            case BehaveResult.Failure:
                Reset6(sender);
                return BehaveResult.Failure;
            case BehaveResult.Success:
                Reset6(sender);
                return BehaveResult.Success;
        }
    }

    private void Reset6(Behave.Runtime.Tree sender)
    {
        // Reset if any component non inactive. Reset all children.
        if (!rst6)
        {
            return;
        }
        init6 = true;
        sender.ResetAgent(55, sender, string.Empty, 0.0f);
        rst6 = false;
    }

    /// <summary>
    /// Sets the tracking fields to their marker values, and ActiveComponent to -1 before any node
    /// has run. It then calls Init with the agent. Forwards are reflected from the agent only when
    /// reflectAgent is true.
    /// </summary>
    internal BTAutomationT12(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection, bool reflectAgent)
    {
        Behave.Runtime.Core.Init();
        ActiveCollection = collection;
        ActiveContext = 22;
        LastTickedAction = LastTicked = ActiveID = 81;
        LastTickedDecorator = 82;
        ActiveComponent = -1;
        TickInit = false;
        TickActive = false;
        Init(agent);
        if (reflectAgent)
        {
            ReflectForwards(agent);
        }
    }
    /// <summary>
    /// For an agent of any other type, forwards are reflected by default.
    /// </summary>
    internal BTAutomationT12(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection) : this(agent, collection, true)
    {
    }
    /// <summary>
    /// A BAAutomation_BLAutomation agent skips reflection, since TickAgent and ResetAgent call its
    /// typed Init, Tick and Reset methods directly whenever no delegate is set.
    /// </summary>
    internal BTAutomationT12(BAAutomation_BLAutomation agent, Behave.Runtime.ICollection collection) : this((Behave.Runtime.IAgent)agent, collection, false)
    {
    }

    /// <summary>
    /// Only initialises the runtime core. No agent, collection or marker values are set here.
    /// </summary>
    internal BTAutomationT12()
    {
        Behave.Runtime.Core.Init();
    }

    /// <summary>
    /// Reports the BLAutomation.ActionType type as this tree's library actions.
    /// </summary>
    public override System.Type LibraryActions
    {
        get
        {
            return (typeof(BLAutomation.ActionType));
    }
    }

    /// <summary>
    /// Lists the four action ids that the dispatch switches handle, in ascending order.
    /// </summary>
    private static int[] sa = new int[4] { 32, 33, 55, 56 };

    public override string Name
    {
        get
        {
            // The same name ToString returns.
            return "Storage";
        }
    }

    # region Display

    public override string ToString()
    {
        return Name;
    }

    # region Active Components

    /// <summary>
    /// Records which node, 0 to 6, is now running, and clears ActiveReferenceTree each time a node
    /// becomes active.
    /// </summary>
    private void SetActiveComponent(int id)
    {
        ActiveComponent = id;
        ActiveReferenceTree = null;
    }

    #endregion // Active Components
    #endregion // Display

    #endregion // Interaction
}
