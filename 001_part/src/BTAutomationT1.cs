/*
 * Runs a behavior tree named "CollectContract" that first ticks one BTAutomationT3 subtree as a
 * gate, then repeatedly ticks a second BTAutomationT3 subtree followed by the Harvest action. Tick
 * and Reset are the public entry points, and they run the private Tick0–Tick4 and Reset0–Reset4
 * chain from its root, Tick3/Reset3. Each action leaf goes to sender.TickAgent or
 * sender.ResetAgent by numeric ID, and TickAgent/ResetAgent dispatch IDs 34, 43, 70 and 72 to a
 * stored forward delegate or to the typed agent. The rst flags, the init0 flag and the Active*
 * properties hold per-tick state between these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static BLAutomation;
using Behave.Runtime;

public class BTAutomationT1 : Behave.Runtime.Tree
{
    /// <summary>
    /// Per-action forwards, three for each action: AIF* runs on the init tick, ATF* on every tick
    /// and ARF* on reset. While one is null, the dispatch falls back to the typed agent's method.
    /// </summary>
    private Behave.Runtime.TickForward AIFCanStoreItem;
    private Behave.Runtime.TickForward ATFCanStoreItem;
    private Behave.Runtime.ResetForward ARFCanStoreItem;
    private Behave.Runtime.TickForward AIFHarvest;
    private Behave.Runtime.TickForward ATFHarvest;
    private Behave.Runtime.ResetForward ARFHarvest;
    private Behave.Runtime.TickForward AIFSelectRandomCollectContract;
    private Behave.Runtime.TickForward ATFSelectRandomCollectContract;
    private Behave.Runtime.ResetForward ARFSelectRandomCollectContract;
    private Behave.Runtime.TickForward AIFSelectVTCollectContract;
    private Behave.Runtime.TickForward ATFSelectVTCollectContract;
    private Behave.Runtime.ResetForward ARFSelectVTCollectContract;

    /// <summary>
    /// Clears the tick bookkeeping to the same values that Reset later restores. It binds forwards
    /// by reflection only when reflectAgent is true.
    /// </summary>
    internal BTAutomationT1(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection, bool reflectAgent)
    {
        // These repeat the field initializers, so a new tree starts with init0 set and two fresh
        // subtree instances.
        init0 = (bool)true;
        ref1 = new BTAutomationT3();
        ref4 = new BTAutomationT3();

        Behave.Runtime.Core.Init();
        this.ActiveCollection = collection;
        this.ActiveContext = (int)22;
        int _cid = (int)81;
        this.LastTickedAction = (int)_cid;
        this.LastTicked = (int)_cid;
        this.ActiveID = (int)_cid;
        this.LastTickedDecorator = (int)82;
        this.ActiveComponent = (int)(-1);
        bool forfalse = false;
        this.TickInit = (bool)forfalse;
        this.TickActive = (bool)forfalse;

        // Init runs before ReflectForwards, so any forwards that reflection finds are bound to an
        // initialized tree.
        this.Init(agent);
        if (reflectAgent)
        {
            this.ReflectForwards((System.Object)agent);
        }
    }

    /// <summary>
    /// A generic agent gets reflection-bound forwards by default.
    /// </summary>
    internal BTAutomationT1(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection) : this(agent, collection, true)
    {
    }
    /// <summary>
    /// Reflection is skipped here because the typed branches in TickAgent and ResetAgent already
    /// call this agent's methods directly.
    /// </summary>
    internal BTAutomationT1(BAAutomation_BLAutomation agent, Behave.Runtime.ICollection collection) : this(
        (Behave.Runtime.IAgent)agent,
        collection,
        false
    )
    {
    }

    /// <summary>
    /// When true, the next Tick0 passes init=true for the Harvest action, so its Init step runs
    /// before its Tick step.
    /// </summary>
    bool init0 = (bool)true;

    /// <summary>
    /// Subtree ticked by Tick1, component 1, inside the harvest loop.
    /// </summary>
    BTAutomationT3 ref1 = new BTAutomationT3();

    /// <summary>
    /// Subtree ticked by Tick4, component 4, as the gate that Tick3 checks every tick.
    /// </summary>
    BTAutomationT3 ref4 = new BTAutomationT3();

    /// <summary>
    /// Only initializes the runtime. Collection, context and agent forwards are left at their
    /// defaults.
    /// </summary>
    internal BTAutomationT1()
    {
        Behave.Runtime.Core.Init();
    }

    /// <summary>
    /// Lists the same four action IDs that the TickAgent, ResetAgent and Set*Forward switches
    /// handle.
    /// </summary>
    static int[] sa = new int[] 
    {
        34,
        43,
        70,
        72,
    };

    /// <inheritdoc/>
    public override System.Type LibraryActions
    {
        get { return typeof(BLAutomation.ActionType); }
    }

    /// <inheritdoc/>
    public override string Name
    {
        get { return "CollectContract"; }
    }

    /// <summary>Returns the behavior tree name.</summary>
    public override string ToString()
    {
        return this.Name;
    }

    /// <summary>
    /// Only components 1 and 4 have a reference tree. For every other ID, ActiveReferenceTree is
    /// cleared to null.
    /// </summary>
    private void SetActiveComponent(int id)
    {
        this.ActiveComponent = (int)id;
        switch (id)
        {
            case 1:
                this.ActiveReferenceTree = (Behave.Runtime.Tree)this.ref1;
                break;
            case 4:
                this.ActiveReferenceTree = (Behave.Runtime.Tree)this.ref4;
                break;
            default:
                this.ActiveReferenceTree = (Behave.Runtime.Tree)null;
                break;
        }
    }

    /// <inheritdoc/>
    public override Behave.Runtime.BehaveResult Tick(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, System.Object data)
    {
        // TickActive stays true for the whole Tick3 call, so a Reset that arrives during the tick
        // is deferred rather than run partway through.
        this.TickActive = (bool)true;
        this.ActiveAgent = (Behave.Runtime.IAgent)agent;
        this.ActiveData = (System.Object)data;
        this.LastTickTime = (float)Behave.Runtime.Resources.Time;
        Behave.Runtime.BehaveResult ret = (Behave.Runtime.BehaveResult)Tick3(sender);
        this.ActiveData = (System.Object)null;
        this.ActiveAgent = (Behave.Runtime.IAgent)null;
        this.TickActive = (bool)false;
        // A Reset deferred during this tick runs here, after TickActive is cleared, so it takes
        // the normal reset path.
        if (this.ResetRequest)
        {
            this.Reset(agent, sender, (System.Object)data);
        }
        return ret;
    }

    /// <inheritdoc/>
    public override void Reset(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, System.Object data)
    {
        // If a reset is requested during a tick, it only sets a flag, and Tick performs the reset
        // once the tick finishes.
        if (this.TickActive)
        {
            this.ResetRequest = (bool)true;
            return;
        }

        this.ResetRequest = (bool)false;
        this.ActiveAgent = (Behave.Runtime.IAgent)agent;
        this.ActiveData = (System.Object)data;
        // Reset3 cascades down the whole chain, and each level acts only if its rst flag shows it
        // was ticked since its last reset.
        Reset3(sender);
        this.ActiveData = (System.Object)null;
        this.ActiveAgent = (Behave.Runtime.IAgent)null;
        // Restores the same ID and context values that the constructor sets.
        int _cid = (int)81;
        this.LastTickedAction = (int)_cid;
        this.LastTicked = (int)_cid;
        this.LastTickedDecorator = (int)82;
        this.ActiveContext = (int)22;
    }

    /// <inheritdoc/>
    public override Behave.Runtime.BehaveResult TickAgent(int id, bool init, Behave.Runtime.Tree sender, System.String stringParameter, float floatParameter)
    {
        // Starts as Success, so an init step with no forward and a non-typed agent counts as
        // passing and moves on to the tick step.
        Behave.Runtime.BehaveResult ret = (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Success;
        this.ActiveID = (int)id;
        this.TickInit = (bool)init;
        this.ActiveStringParameter = stringParameter;
        this.ActiveFloatParameter = (float)floatParameter;

        // Each case follows the same order: a stored forward first, then the typed
        // BAAutomation_BLAutomation method, then the agent's generic Tick. Init has no generic
        // fallback.
        switch (id)
        {
            case 70:
                if (init)
                {
                    if (this.AIFSelectRandomCollectContract != null)
                        ret = (Behave.Runtime.BehaveResult)this.AIFSelectRandomCollectContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectRandomCollectContractAction(sender);

                    // A failed init skips the tick step entirely, and TickAgent returns Failure.
                    if (ret == Behave.Runtime.BehaveResult.Failure)
                        break;
                }
                if (this.ATFSelectRandomCollectContract != null)
                    ret = (Behave.Runtime.BehaveResult)this.ATFSelectRandomCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectRandomCollectContractAction(sender);
                else
                    ret = (Behave.Runtime.BehaveResult)sender.ActiveAgent.Tick(sender);
                break;
            case 72:
                if (init)
                {
                    if (this.AIFSelectVTCollectContract != null)
                        ret = (Behave.Runtime.BehaveResult)this.AIFSelectVTCollectContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).InitSelectVTCollectContractAction(sender);

                    if (ret == Behave.Runtime.BehaveResult.Failure)
                        break;
                }
                if (this.ATFSelectVTCollectContract != null)
                    ret = (Behave.Runtime.BehaveResult)this.ATFSelectVTCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).TickSelectVTCollectContractAction(sender);
                else
                    ret = (Behave.Runtime.BehaveResult)sender.ActiveAgent.Tick(sender);
                break;
            case 34:
                if (init)
                {
                    if (this.AIFCanStoreItem != null)
                        ret = (Behave.Runtime.BehaveResult)this.AIFCanStoreItem(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).InitCanStoreItemAction(sender);

                    if (ret == Behave.Runtime.BehaveResult.Failure)
                        break;
                }
                if (this.ATFCanStoreItem != null)
                    ret = (Behave.Runtime.BehaveResult)this.ATFCanStoreItem(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).TickCanStoreItemAction(sender);
                else
                    ret = (Behave.Runtime.BehaveResult)sender.ActiveAgent.Tick(sender);
                break;
            case 43:
                if (init)
                {
                    if (this.AIFHarvest != null)
                        ret = (Behave.Runtime.BehaveResult)this.AIFHarvest(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).InitHarvestAction(sender);

                    if (ret == Behave.Runtime.BehaveResult.Failure)
                        break;
                }
                if (this.ATFHarvest != null)
                    ret = (Behave.Runtime.BehaveResult)this.ATFHarvest(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ret = (Behave.Runtime.BehaveResult)((BAAutomation_BLAutomation)sender.ActiveAgent).TickHarvestAction(sender);
                else
                    ret = (Behave.Runtime.BehaveResult)sender.ActiveAgent.Tick(sender);
                break;
            // An unknown ID is logged and reported as Failure, so a subtree that asks for an
            // action not in this switch fails.
            default:
                Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id);
                ret = (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Failure;
                break;
        }
        // Clears the per-call ID and parameters so they do not linger after the action returns.
        this.ActiveID = (int)81;
        this.ActiveStringParameter = string.Empty;
        this.ActiveFloatParameter = (float)0f;
        return ret;
    }

    /// <inheritdoc/>
    public override void ResetAgent(int id, Behave.Runtime.Tree sender, System.String stringParameter, float floatParameter)
    {
        this.ActiveID = (int)id;
        this.ActiveStringParameter = stringParameter;
        this.ActiveFloatParameter = (float)floatParameter;

        // Uses the same order as TickAgent: forward, then typed agent, then generic Reset. This
        // switch has no default, so an unknown ID is silently ignored.
        switch (id)
        {
            case 70:
                if (this.ARFSelectRandomCollectContract != null)
                    this.ARFSelectRandomCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectRandomCollectContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;
            case 72:
                if (this.ARFSelectVTCollectContract != null)
                    this.ARFSelectVTCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetSelectVTCollectContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;
            case 34:
                if (this.ARFCanStoreItem != null)
                    this.ARFCanStoreItem(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetCanStoreItemAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;
            case 43:
                if (this.ARFHarvest != null)
                    this.ARFHarvest(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    ((BAAutomation_BLAutomation)sender.ActiveAgent).ResetHarvestAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;
        }
        this.ActiveID = (int)81;
        this.ActiveStringParameter = string.Empty;
        this.ActiveFloatParameter = (float)0f;
    }

    /// <inheritdoc/>
    public override bool SetInitForward(int id, Behave.Runtime.TickForward forward)
    {
        // Returns true when the ID is one of the four actions and the forward is stored. Passing
        // null clears it and restores the typed-agent fallback.
        switch (id)
        {
            case 70:
                this.AIFSelectRandomCollectContract = (Behave.Runtime.TickForward)forward;
                break;
            case 72:
                this.AIFSelectVTCollectContract = (Behave.Runtime.TickForward)forward;
                break;
            case 34:
                this.AIFCanStoreItem = (Behave.Runtime.TickForward)forward;
                break;
            case 43:
                this.AIFHarvest = (Behave.Runtime.TickForward)forward;
                break;
            default:
                return false;
        }
        return true;
    }
    /// <inheritdoc/>
    public override bool SetTickForward(int id, Behave.Runtime.TickForward forward)
    {
        // Same ID mapping as SetInitForward, but it fills the per-tick forward slots.
        switch (id)
        {
            case 70:
                this.ATFSelectRandomCollectContract = (Behave.Runtime.TickForward)forward;
                break;
            case 72:
                this.ATFSelectVTCollectContract = (Behave.Runtime.TickForward)forward;
                break;
            case 34:
                this.ATFCanStoreItem = (Behave.Runtime.TickForward)forward;
                break;
            case 43:
                this.ATFHarvest = (Behave.Runtime.TickForward)forward;
                break;
            default:
                return false;
        }
        return true;
    }
    /// <inheritdoc/>
    public override bool SetResetForward(int id, Behave.Runtime.ResetForward forward)
    {
        // Same ID mapping, but it fills the reset forward slots that ResetAgent uses.
        switch (id)
        {
            case 70:
                this.ARFSelectRandomCollectContract = (Behave.Runtime.ResetForward)forward;
                break;
            case 72:
                this.ARFSelectVTCollectContract = (Behave.Runtime.ResetForward)forward;
                break;
            case 34:
                this.ARFCanStoreItem = (Behave.Runtime.ResetForward)forward;
                break;
            case 43:
                this.ARFHarvest = (Behave.Runtime.ResetForward)forward;
                break;
            default:
                return false;
        }
        return true;
    }

    /// <inheritdoc/>
    public override void ReflectForwards(System.Object target)
    {
        // Pairs each action ID with its action name so the base class can bind the target's
        // matching methods as forwards.
        if (target != null)
        {
            base.ReflectForwards(target, 34, "CanStoreItemAction");
            base.ReflectForwards(target, 43, "HarvestAction");
            base.ReflectForwards(target, 70, "SelectRandomCollectContractAction");
            base.ReflectForwards(target, 72, "SelectVTCollectContractAction");
        }
    }

    /// <summary>
    /// Leaf for Harvest (ID 43). It is dispatched through sender.TickAgent, so whichever tree was
    /// passed as sender does the dispatch.
    /// </summary>
    Behave.Runtime.BehaveResult Tick0(Behave.Runtime.Tree sender)
    {
        this.rst0 = (bool)true;
        SetActiveComponent(0);
        Behave.Runtime.BehaveResult sub_ret = (Behave.Runtime.BehaveResult)sender.TickAgent(43, this.init0, sender, string.Empty, 0f);
        Behave.Runtime.Tree _tree = sender;
        sender.LastTickedAction = 43;
        _tree.LastTicked = 43;
        // Example: a Running result sets init0 false, so the next tick skips Init. A Success or
        // Failure result leaves it true, so the following run starts with Init again.
        this.init0 = (bool)(sub_ret != Behave.Runtime.BehaveResult.Running);
        // A finished result resets the leaf at once, which calls ResetAgent for ID 43. A Running
        // result keeps its state.
        switch (sub_ret)
        {
            case Behave.Runtime.BehaveResult.Success:
                Reset0(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Success;
            case Behave.Runtime.BehaveResult.Failure:
                Reset0(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Failure;
        }
        return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Running;
    }

    /// <summary>
    /// Sets init0 back to true so an interrupted Harvest restarts with its Init step.
    /// </summary>
    void Reset0(Behave.Runtime.Tree sender)
    {
        if (!this.rst0)
        {
            return;
        }
        this.init0 = (bool)true;
        sender.ResetAgent(43, sender, string.Empty, 0f);
        this.rst0 = (bool)false;
    }

    /// <summary>
    /// Ticks ref1 with the sender's agent and data, so the subtree's actions also dispatch through
    /// that sender.
    /// </summary>
    Behave.Runtime.BehaveResult Tick1(Behave.Runtime.Tree sender)
    {
        this.rst1 = (bool)true;
        SetActiveComponent(1);
        // Passes Success and Failure through after resetting ref1. Running leaves ref1 mid-run for
        // the next tick.
        switch (this.ref1.Tick((Behave.Runtime.IAgent)sender.ActiveAgent, sender, (System.Object)sender.ActiveData))
        {
            case Behave.Runtime.BehaveResult.Success:
                Reset1(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Success;
            case Behave.Runtime.BehaveResult.Failure:
                Reset1(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Failure;
        }
        return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Running;
    }

    /// <summary>
    /// Resets ref1 only if Tick1 ran since the last reset.
    /// </summary>
    void Reset1(Behave.Runtime.Tree sender)
    {
        if (!this.rst1)
        {
            return;
        }
        this.ref1.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        this.rst1 = (bool)false;
    }

    /// <summary>
    /// Each rstN is set when TickN runs and cleared by ResetN, so repeated or cascading resets do
    /// nothing for components that were not ticked.
    /// </summary>
    private bool rst0;
    private bool rst1;
    private bool rst2;
    private bool rst3;
    private bool rst4;

    /// <summary>
    /// Loop component. Example: ref1 Success, then Harvest Success, gives Running and a reset of
    /// the whole loop, so the next tick starts with ref1 again.
    /// </summary>
    Behave.Runtime.BehaveResult Tick2(Behave.Runtime.Tree sender)
    {
        this.rst2 = (bool)true;
        SetActiveComponent(2);
        // While ref1 is Running, Harvest is not ticked and Running propagates upward.
        Behave.Runtime.BehaveResult ret = (Behave.Runtime.BehaveResult)Tick1(sender);
        switch (ret)
        {
            case Behave.Runtime.BehaveResult.Success:
            case Behave.Runtime.BehaveResult.Failure:
                // Either outcome of ref1 lets Harvest run, so a Failure from ref1 does not stop
                // Harvest.
                Reset1(sender);
                break;
            default:
                return ret;
        }
        // Tick1 runs before this on every call. While Harvest is Running, ref1 is ticked again on
        // each later tick before Harvest continues.
        switch (Tick0(sender))
        {
            // A Harvest success restarts the loop and reports Running, so this component never
            // returns Success.
            case Behave.Runtime.BehaveResult.Success:
                Reset2(sender);
                return Behave.Runtime.BehaveResult.Running;
            case Behave.Runtime.BehaveResult.Running:
                return Behave.Runtime.BehaveResult.Running;
            // When Harvest fails, the loop ends with ref1's earlier result. Example: ref1 Success
            // with Harvest Failure returns Success, and ref1 Failure with Harvest Failure returns
            // Failure.
            default:
                Reset2(sender);
                return ret;
        }
    }

    /// <summary>
    /// Resets ref1 before Harvest, and only if the loop ran since its last reset.
    /// </summary>
    void Reset2(Behave.Runtime.Tree sender)
    {
        if (!this.rst2)
        {
            return;
        }
        Reset1(sender);
        Reset0(sender);
        this.rst2 = (bool)false;
    }

    /// <summary>
    /// Root sequence: ref4 must succeed on every tick before the loop runs, so a Failure from ref4
    /// ends the tree on whichever tick it happens.
    /// </summary>
    Behave.Runtime.BehaveResult Tick3(Behave.Runtime.Tree sender)
    {
        this.rst3 = (bool)true;
        SetActiveComponent(3);

        // A ref4 Running result returns before the loop is reached, so the loop waits in its
        // current state.
        switch (Tick4(sender))
        {
            case Behave.Runtime.BehaveResult.Failure:
                Reset3(sender);
                return Behave.Runtime.BehaveResult.Failure;
            case Behave.Runtime.BehaveResult.Running:
                return Behave.Runtime.BehaveResult.Running;
        }

        // The loop's result is returned without resetting this level. It can only be Running, or a
        // finished ref1 result after Harvest fails.
        return Tick2(sender);
    }

    /// <summary>
    /// Resets the loop first and then the ref4 gate.
    /// </summary>
    void Reset3(Behave.Runtime.Tree sender)
    {
        if (!this.rst3)
        {
            return;
        }
        Reset2(sender);
        Reset4(sender);
        this.rst3 = (bool)false;
    }

    /// <summary>
    /// Ticks ref4 with the sender's agent and data. It resets ref4 after a Success or Failure, so
    /// ref4 restarts on the next tick.
    /// </summary>
    Behave.Runtime.BehaveResult Tick4(Behave.Runtime.Tree sender)
    {
        this.rst4 = (bool)true;
        SetActiveComponent(4);
        switch (this.ref4.Tick((Behave.Runtime.IAgent)sender.ActiveAgent, sender, (System.Object)sender.ActiveData))
        {
            case Behave.Runtime.BehaveResult.Success:
                Reset4(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Success;
            case Behave.Runtime.BehaveResult.Failure:
                Reset4(sender);
                return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Failure;
        }
        return (Behave.Runtime.BehaveResult)Behave.Runtime.BehaveResult.Running;
    }

    /// <summary>
    /// Resets ref4 only if Tick4 ran since the last reset.
    /// </summary>
    void Reset4(Behave.Runtime.Tree sender)
    {
        if (!this.rst4)
        {
            return;
        }
        this.ref4.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        this.rst4 = (bool)false;
    }
}
