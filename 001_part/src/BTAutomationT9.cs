/*
 * Runs one behaviour tree. Its root sequence first ticks action 45. Once that succeeds, it ticks a
 * selector that tries a two-step sequence of actions 29 and 76, then four referenced subtrees in
 * turn. Tick binds the agent and data, then walks the private TickN methods down from Tick0. These
 * call back into the sender's TickAgent and ResetAgent, which send each action id to a registered
 * forward delegate or to the matching method on BAAutomation_BLAutomation. Progress between ticks
 * is kept in the idx, rst and init fields, so a component left Running resumes where it stopped on
 * the next Tick. The ResetN methods unwind that state, and a Reset requested during a tick is
 * deferred until Tick finishes.
 */
using Behave.Runtime;
using System;

/// <summary>
/// Pairs each of 17 action ids with three delegate slots and a fallback method on
/// BAAutomation_BLAutomation. The shape of the tree itself is fixed in the TickN and ResetN methods
/// below.
/// </summary>
public class BTAutomationT9 : Tree
{
    /// <summary>
    /// Gives the runtime the BLAutomation.ActionType enum type as this tree's action library.
    /// </summary>
    public override Type LibraryActions
    {
        get
        {
            return typeof(BLAutomation.ActionType);
        }
    }

    /// <summary>
    /// Fixed name this tree reports to the runtime.
    /// </summary>
    public override string Name
    {
        get
        {
            return "VTActions";
        }
    }

    public override string ToString()
    {
        return this.Name;
    }

    /// <summary>
    /// Delegates registered through SetInitForward, SetTickForward and SetResetForward, three per
    /// action id. TickAgent and ResetAgent call a delegate when it is non-null and otherwise fall
    /// back to the agent's own methods. The AIF, ATF and ARF fields sharing a suffix belong to one
    /// id; for example, the Build group belongs to id 26.
    /// </summary>
    private TickForward AIFBuild;

    private TickForward ATFBuild;

    private ResetForward ARFBuild;

    private TickForward AIFCalculateTimeToSpeedup;

    private TickForward ATFCalculateTimeToSpeedup;

    private ResetForward ARFCalculateTimeToSpeedup;

    private TickForward AIFCanBuild;

    private TickForward ATFCanBuild;

    private ResetForward ARFCanBuild;

    private TickForward AIFCanStoreItem;

    private TickForward ATFCanStoreItem;

    private ResetForward ARFCanStoreItem;

    private TickForward AIFHarvest;

    private TickForward ATFHarvest;

    private ResetForward ARFHarvest;

    private TickForward AIFHasActions;

    private TickForward ATFHasActions;

    private ResetForward ARFHasActions;

    private TickForward AIFNeedsToBuild;

    private TickForward ATFNeedsToBuild;

    private ResetForward ARFNeedsToBuild;

    private TickForward AIFNeedToOpen;

    private TickForward ATFNeedToOpen;

    private ResetForward ARFNeedToOpen;

    private TickForward AIFOpen;

    private TickForward ATFOpen;

    private ResetForward ARFOpen;

    private TickForward AIFPlant;

    private TickForward ATFPlant;

    private ResetForward ARFPlant;

    private TickForward AIFSelectBuilding;

    private TickForward ATFSelectBuilding;

    private ResetForward ARFSelectBuilding;

    private TickForward AIFSelectRandomCollectContract;

    private TickForward ATFSelectRandomCollectContract;

    private ResetForward ARFSelectRandomCollectContract;

    private TickForward AIFSelectToOpen;

    private TickForward ATFSelectToOpen;

    private ResetForward ARFSelectToOpen;

    private TickForward AIFSelectVTCollectContract;

    private TickForward ATFSelectVTCollectContract;

    private ResetForward ARFSelectVTCollectContract;

    private TickForward AIFSelectVTStartContract;

    private TickForward ATFSelectVTStartContract;

    private ResetForward ARFSelectVTStartContract;

    private TickForward AIFSpeedup;

    private TickForward ATFSpeedup;

    private ResetForward ARFSpeedup;

    private TickForward AIFTestStartContract;

    private TickForward ATFTestStartContract;

    private ResetForward ARFTestStartContract;

    /// <summary>
    /// Index of the child the root sequence is on: 0 for action 45, 1 for the selector wrapper in
    /// Tick10. It advances only on a child's success, and Reset0 puts it back to 0.
    /// </summary>
    private int idx0;

    /// <summary>
    /// Each rstN flag records that component N has been ticked since its last reset. Each TickN
    /// sets its flag, and each ResetN returns at once while the flag is false, so rewinding
    /// untouched branches never calls their reset handlers.
    /// </summary>
    private bool rst0;

    private bool rst1;

    /// <summary>
    /// Position in the five-child selector run by Tick2. It advances when a child fails and is put
    /// back to 0 by Reset2.
    /// </summary>
    private int idx2;

    private bool rst2;

    /// <summary>
    /// Position in the two-step sequence of Tick3: 0 for action 29, 1 for action 76.
    /// </summary>
    private int idx3;

    private bool rst3;

    private bool rst4;

    private bool rst5;

    private bool rst6;

    private bool rst7;

    private bool rst8;

    private bool rst9;

    private bool rst10;

    /// <summary>
    /// Prepares a tree for ticking. Context and the last-ticked and active ids get their starting
    /// values, Init binds the agent, and reflectAgent decides whether forwards are filled by
    /// reflection on the agent.
    /// </summary>
    internal BTAutomationT9(IAgent agent, ICollection collection, bool reflectAgent)
    {
        // The init flags start true so the first tick of each leaf action runs its init step
        // before its tick step.
        init1 = true;
        init4 = true;
        init5 = true;
        // Each referenced subtree is a separate instance held by this tree. Tick6 to Tick9 tick
        // these instances, and SetActiveComponent exposes them as ActiveReferenceTree.
        ref6 = new BTAutomationT1();
        ref7 = new BTAutomationT2();
        ref8 = new BTAutomationT6();
        ref9 = new BTAutomationT7();
        Core.Init();
        // Collection and context are set only by the agent constructors, not by the parameterless
        // one.
        ActiveCollection = collection;
        ActiveContext = 22;
        // ActiveID, LastTicked and LastTickedAction all start at 81, the same value that
        // TickAgent, ResetAgent and Reset restore after each call.
        LastTickedAction = (LastTicked = (ActiveID = 81));
        LastTickedDecorator = 82;
        // Stays -1 until a TickN method calls SetActiveComponent.
        ActiveComponent = -1;
        TickInit = (TickActive = false);
        // Runs after the fields above are set, so Init sees the tree in its starting state.
        Init(agent);
        // Passes the agent to ReflectForwards(object), which hands each action id and method-name
        // stem to the base overload.
        if (reflectAgent)
            ReflectForwards(agent);
    }

    /// <summary>
    /// Used for any IAgent: forwards are filled by reflection on the agent.
    /// </summary>
    internal BTAutomationT9(IAgent agent, ICollection collection) : this(agent, collection, true)
    {
    }

    /// <summary>
    /// Skips reflection. With no forwards set, TickAgent and ResetAgent already reach this type's
    /// InitXAction, TickXAction and ResetXAction methods through sender.ActiveAgent.
    /// </summary>
    internal BTAutomationT9(BAAutomation_BLAutomation agent, ICollection collection) : this(agent, collection, false)
    {
    }

    /// <summary>
    /// The 17 action ids, in ascending order, that the cases of TickAgent, ResetAgent and the three
    /// Set*Forward methods handle.
    /// </summary>
    private static int[] sa = new int[] { 26, 29, 30, 34, 43, 45, 48, 49, 50, 51, 69, 70, 71, 72, 73, 76, 79 };

    /// <summary>
    /// When true, the next TickAgent call for action 45 runs the init step first (init4 does the
    /// same for action 29, init5 for action 76). It is false only while that action keeps reporting
    /// Running, and it is set true again once the action finishes or is reset.
    /// </summary>
    private bool init1;

    private bool init4;

    private bool init5;

    /// <summary>
    /// Referenced subtrees for selector children 6 to 9. Each constructor creates its own
    /// instances.
    /// </summary>
    private BTAutomationT1 ref6;

    private BTAutomationT2 ref7;

    private BTAutomationT6 ref8;

    private BTAutomationT7 ref9;

    /// <summary>
    /// Creates only the subtrees and init flags, then runs Core.Init. Unlike the agent
    /// constructors, it sets no collection, context or starting ids and does not call Init.
    /// </summary>
    internal BTAutomationT9() : base()
    {
        init1 = true;
        init4 = true;
        init5 = true;
        ref6 = new BTAutomationT1();
        ref7 = new BTAutomationT2();
        ref8 = new BTAutomationT6();
        ref9 = new BTAutomationT7();
        Behave.Runtime.Core.Init();
    }

    /// <summary>
    /// Records which component is being evaluated and exposes the matching subtree for ids 6 to 9.
    /// Any other id, including leaf actions and composites, sets ActiveReferenceTree to null, so an
    /// earlier subtree does not stay exposed.
    /// </summary>
    private void SetActiveComponent(int id)
    {
        ActiveComponent = id;
        switch (id)
        {
            case 6:
                // Ids 6 to 9 are the selector children that run subtrees, so only these ids have a
                // reference tree to expose.
                ActiveReferenceTree = ref6;
                break;

            case 7:
                ActiveReferenceTree = ref7;
                break;

            case 8:
                ActiveReferenceTree = ref8;
                break;

            case 9:
                ActiveReferenceTree = ref9;
                break;

            default:
                ActiveReferenceTree = null;
                break;
        }
    }

    /// <summary>
    /// Entry point for one pass. It binds agent and data for the length of Tick0 and clears them
    /// afterwards, so they hold values only during a pass.
    /// </summary>
    public override BehaveResult Tick(IAgent agent, Tree sender, object data)
    {
        // TickActive stays true through Tick0. A Reset called from inside the pass, for example by
        // an action handler, is then deferred instead of rewinding state the pass is still using.
        TickActive = true;
        ActiveAgent = agent;
        ActiveData = data;
        // Stamped before Tick0 so anything running in this pass can read when the pass began.
        LastTickTime = Resources.Time;
        BehaveResult result = Tick0(sender);
        // Agent and data are cleared before the deferred-reset check, and Reset binds them again
        // for its own run.
        ActiveData = null;
        ActiveAgent = null;
        TickActive = false;
        // Runs a deferred reset after TickActive is false, so Reset takes its normal path.
        // Example: a handler calls Reset mid-pass, ResetRequest is set, Tick0 still returns its
        // result, then this reset rewinds the tree before that result is returned.
        if (ResetRequest)
            Reset(agent, sender, data);
        return result;
    }

    /// <summary>
    /// Rewinds the whole tree through Reset0 and restores the starting ids and context. Forward
    /// delegates and subtree instances are kept.
    /// </summary>
    public override void Reset(IAgent agent, Tree sender, object data)
    {
        // During a pass, only a request is recorded, and Tick carries it out once Tick0 returns.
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
        // Same starting values as the constructor, so the next pass starts from the same recorded
        // state.
        LastTickedAction = (LastTicked = 81);
        LastTickedDecorator = 82;
        ActiveContext = 22;
    }

    /// <summary>
    /// Runs one leaf action by id. With init true, the init step runs first, and a Failure there
    /// ends the call. Otherwise the tick step's result is returned. Each step prefers the
    /// registered delegate, then the BAAutomation_BLAutomation method for that action; the tick
    /// step finally falls back to the agent's generic Tick.
    /// </summary>
    public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter)
    {
        // Starting at Success matters. If init is true but neither a delegate nor a
        // BAAutomation_BLAutomation agent handles init, the init step counts as passed and the
        // tick step still runs.
        BehaveResult result = BehaveResult.Success;
        ActiveID = id;
        TickInit = init;
        // Id and parameters are visible on the tree only during this call; they are cleared after
        // the switch.
        ActiveStringParameter = stringParameter;
        ActiveFloatParameter = floatParameter;
        switch (id)
        {
            // Every case follows this pattern. Example for id 26 on a first tick: init is true,
            // AIFBuild is null and the agent is a BAAutomation_BLAutomation, so InitBuildAction
            // runs. If it returns Failure, the case breaks with Failure; otherwise
            // TickBuildAction's result is returned.
            case 26:
                if (init)
                {
                    if (AIFBuild != null)
                        result = AIFBuild(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitBuildAction(sender);
                    // A failed init skips the tick step, so the tick handler does not run in the
                    // same call as a failed init.
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFBuild != null)
                    result = ATFBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickBuildAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            // Requested by Tick4, the first step of the sequence in Tick3.
            case 29:
                if (init)
                {
                    if (AIFCalculateTimeToSpeedup != null)
                        result = AIFCalculateTimeToSpeedup(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitCalculateTimeToSpeedupAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFCalculateTimeToSpeedup != null)
                    result = ATFCalculateTimeToSpeedup(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickCalculateTimeToSpeedupAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 30:
                if (init)
                {
                    if (AIFCanBuild != null)
                        result = AIFCanBuild(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitCanBuildAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFCanBuild != null)
                    result = ATFCanBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickCanBuildAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 34:
                if (init)
                {
                    if (AIFCanStoreItem != null)
                        result = AIFCanStoreItem(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitCanStoreItemAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFCanStoreItem != null)
                    result = ATFCanStoreItem(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickCanStoreItemAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 43:
                if (init)
                {
                    if (AIFHarvest != null)
                        result = AIFHarvest(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitHarvestAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFHarvest != null)
                    result = ATFHarvest(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickHarvestAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            // Requested by Tick1, the root's first child. Only ids 45, 29 and 76 are requested by
            // this tree's own TickN methods; the other cases are reached only when another caller
            // passes their ids.
            case 45:
                if (init)
                {
                    if (AIFHasActions != null)
                        result = AIFHasActions(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitHasActionsAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFHasActions != null)
                    result = ATFHasActions(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickHasActionsAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 48:
                if (init)
                {
                    if (AIFNeedsToBuild != null)
                        result = AIFNeedsToBuild(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitNeedsToBuildAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFNeedsToBuild != null)
                    result = ATFNeedsToBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickNeedsToBuildAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 49:
                if (init)
                {
                    if (AIFNeedToOpen != null)
                        result = AIFNeedToOpen(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitNeedToOpenAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFNeedToOpen != null)
                    result = ATFNeedToOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickNeedToOpenAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 50:
                if (init)
                {
                    if (AIFOpen != null)
                        result = AIFOpen(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitOpenAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFOpen != null)
                    result = ATFOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickOpenAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 51:
                if (init)
                {
                    if (AIFPlant != null)
                        result = AIFPlant(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitPlantAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFPlant != null)
                    result = ATFPlant(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickPlantAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 69:
                if (init)
                {
                    if (AIFSelectBuilding != null)
                        result = AIFSelectBuilding(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSelectBuildingAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSelectBuilding != null)
                    result = ATFSelectBuilding(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSelectBuildingAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 70:
                if (init)
                {
                    if (AIFSelectRandomCollectContract != null)
                        result = AIFSelectRandomCollectContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSelectRandomCollectContractAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSelectRandomCollectContract != null)
                    result = ATFSelectRandomCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSelectRandomCollectContractAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 71:
                if (init)
                {
                    if (AIFSelectToOpen != null)
                        result = AIFSelectToOpen(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSelectToOpenAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSelectToOpen != null)
                    result = ATFSelectToOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSelectToOpenAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 72:
                if (init)
                {
                    if (AIFSelectVTCollectContract != null)
                        result = AIFSelectVTCollectContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSelectVTCollectContractAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSelectVTCollectContract != null)
                    result = ATFSelectVTCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSelectVTCollectContractAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 73:
                if (init)
                {
                    if (AIFSelectVTStartContract != null)
                        result = AIFSelectVTStartContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSelectVTStartContractAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSelectVTStartContract != null)
                    result = ATFSelectVTStartContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSelectVTStartContractAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            // Requested by Tick5, after action 29 has succeeded in the same Tick3 run.
            case 76:
                if (init)
                {
                    if (AIFSpeedup != null)
                        result = AIFSpeedup(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitSpeedupAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFSpeedup != null)
                    result = ATFSpeedup(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickSpeedupAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            case 79:
                if (init)
                {
                    if (AIFTestStartContract != null)
                        result = AIFTestStartContract(sender);
                    else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                        result = (sender.ActiveAgent as BAAutomation_BLAutomation).InitTestStartContractAction(sender);
                    if (result == BehaveResult.Failure)
                        break;
                }

                if (ATFTestStartContract != null)
                    result = ATFTestStartContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    result = (sender.ActiveAgent as BAAutomation_BLAutomation).TickTestStartContractAction(sender);
                else
                    result = sender.ActiveAgent.Tick(sender);
                break;

            // An id outside the 17 handled cases is logged and fails the calling leaf, so a wrong
            // id shows up as Failure.
            default:
                Resources.LogError("Tree evaluation error: Invalid ID: " + id);
                result = BehaveResult.Failure;
                break;
        }
        // Reached from every case, including a failed init that breaks early, so the id and
        // parameters are restored after each call.
        ActiveID = 81;
        ActiveStringParameter = string.Empty;
        ActiveFloatParameter = 0;
        return result;
    }

    /// <summary>
    /// Counterpart of TickAgent for resets: the registered reset delegate first, then the
    /// BAAutomation_BLAutomation method, then the agent's generic Reset. Reset1, Reset4 and Reset5
    /// call it whenever their leaf finishes or is rewound.
    /// </summary>
    public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter)
    {
        ActiveID = id;
        ActiveStringParameter = stringParameter;
        ActiveFloatParameter = floatParameter;
        // There is no default case, so an unknown id changes only the id and parameter bookkeeping
        // around the switch and logs nothing, unlike TickAgent.
        switch (id)
        {
            // Example: for id 26, with ARFBuild null and a BAAutomation_BLAutomation agent,
            // ResetBuildAction runs; with a different agent type, the agent's own Reset runs.
            case 26:
                if (ARFBuild != null)
                    ARFBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetBuildAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 29:
                if (ARFCalculateTimeToSpeedup != null)
                    ARFCalculateTimeToSpeedup(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetCalculateTimeToSpeedupAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 30:
                if (ARFCanBuild != null)
                    ARFCanBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetCanBuildAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 34:
                if (ARFCanStoreItem != null)
                    ARFCanStoreItem(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetCanStoreItemAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 43:
                if (ARFHarvest != null)
                    ARFHarvest(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetHarvestAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 45:
                if (ARFHasActions != null)
                    ARFHasActions(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetHasActionsAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 48:
                if (ARFNeedsToBuild != null)
                    ARFNeedsToBuild(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetNeedsToBuildAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 49:
                if (ARFNeedToOpen != null)
                    ARFNeedToOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetNeedToOpenAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 50:
                if (ARFOpen != null)
                    ARFOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetOpenAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 51:
                if (ARFPlant != null)
                    ARFPlant(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetPlantAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 69:
                if (ARFSelectBuilding != null)
                    ARFSelectBuilding(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSelectBuildingAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 70:
                if (ARFSelectRandomCollectContract != null)
                    ARFSelectRandomCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSelectRandomCollectContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 71:
                if (ARFSelectToOpen != null)
                    ARFSelectToOpen(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSelectToOpenAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 72:
                if (ARFSelectVTCollectContract != null)
                    ARFSelectVTCollectContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSelectVTCollectContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 73:
                if (ARFSelectVTStartContract != null)
                    ARFSelectVTStartContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSelectVTStartContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 76:
                if (ARFSpeedup != null)
                    ARFSpeedup(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetSpeedupAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

            case 79:
                if (ARFTestStartContract != null)
                    ARFTestStartContract(sender);
                else if (sender.ActiveAgent is BAAutomation_BLAutomation)
                    (sender.ActiveAgent as BAAutomation_BLAutomation).ResetTestStartContractAction(sender);
                else
                    sender.ActiveAgent.Reset(sender);
                break;

        }
        ActiveID = 81;
        ActiveStringParameter = string.Empty;
        ActiveFloatParameter = 0;
    }

    /// <summary>
    /// Stores or replaces the init delegate for one action id and returns true. An id outside the
    /// 17 returns false and stores nothing. Passing null empties the slot, so TickAgent falls back
    /// to the agent's methods.
    /// </summary>
    public override bool SetInitForward(int id, TickForward forward)
    {
        switch (id)
        {
            case 26:
                AIFBuild = forward;
                break;

            case 29:
                AIFCalculateTimeToSpeedup = forward;
                break;

            case 30:
                AIFCanBuild = forward;
                break;

            case 34:
                AIFCanStoreItem = forward;
                break;

            case 43:
                AIFHarvest = forward;
                break;

            case 45:
                AIFHasActions = forward;
                break;

            case 48:
                AIFNeedsToBuild = forward;
                break;

            case 49:
                AIFNeedToOpen = forward;
                break;

            case 50:
                AIFOpen = forward;
                break;

            case 51:
                AIFPlant = forward;
                break;

            case 69:
                AIFSelectBuilding = forward;
                break;

            case 70:
                AIFSelectRandomCollectContract = forward;
                break;

            case 71:
                AIFSelectToOpen = forward;
                break;

            case 72:
                AIFSelectVTCollectContract = forward;
                break;

            case 73:
                AIFSelectVTStartContract = forward;
                break;

            case 76:
                AIFSpeedup = forward;
                break;

            case 79:
                AIFTestStartContract = forward;
                break;

            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Same id table as SetInitForward, for the tick step. A delegate set here replaces both tick
    /// fallbacks for that id. It also runs on calls with init true, because TickAgent runs the tick
    /// step after any non-failing init.
    /// </summary>
    public override bool SetTickForward(int id, TickForward forward)
    {
        switch (id)
        {
            case 26:
                ATFBuild = forward;
                break;

            case 29:
                ATFCalculateTimeToSpeedup = forward;
                break;

            case 30:
                ATFCanBuild = forward;
                break;

            case 34:
                ATFCanStoreItem = forward;
                break;

            case 43:
                ATFHarvest = forward;
                break;

            case 45:
                ATFHasActions = forward;
                break;

            case 48:
                ATFNeedsToBuild = forward;
                break;

            case 49:
                ATFNeedToOpen = forward;
                break;

            case 50:
                ATFOpen = forward;
                break;

            case 51:
                ATFPlant = forward;
                break;

            case 69:
                ATFSelectBuilding = forward;
                break;

            case 70:
                ATFSelectRandomCollectContract = forward;
                break;

            case 71:
                ATFSelectToOpen = forward;
                break;

            case 72:
                ATFSelectVTCollectContract = forward;
                break;

            case 73:
                ATFSelectVTStartContract = forward;
                break;

            case 76:
                ATFSpeedup = forward;
                break;

            case 79:
                ATFTestStartContract = forward;
                break;

            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Fills the slots ResetAgent reads first; ids outside the 17 return false.
    /// </summary>
    public override bool SetResetForward(int id, ResetForward forward)
    {
        switch (id)
        {
            case 26:
                ARFBuild = forward;
                break;

            case 29:
                ARFCalculateTimeToSpeedup = forward;
                break;

            case 30:
                ARFCanBuild = forward;
                break;

            case 34:
                ARFCanStoreItem = forward;
                break;

            case 43:
                ARFHarvest = forward;
                break;

            case 45:
                ARFHasActions = forward;
                break;

            case 48:
                ARFNeedsToBuild = forward;
                break;

            case 49:
                ARFNeedToOpen = forward;
                break;

            case 50:
                ARFOpen = forward;
                break;

            case 51:
                ARFPlant = forward;
                break;

            case 69:
                ARFSelectBuilding = forward;
                break;

            case 70:
                ARFSelectRandomCollectContract = forward;
                break;

            case 71:
                ARFSelectToOpen = forward;
                break;

            case 72:
                ARFSelectVTCollectContract = forward;
                break;

            case 73:
                ARFSelectVTStartContract = forward;
                break;

            case 76:
                ARFSpeedup = forward;
                break;

            case 79:
                ARFTestStartContract = forward;
                break;

            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Hands the base overload each action id with the method-name stem for that action. The stems
    /// match the InitXAction, TickXAction and ResetXAction methods TickAgent and ResetAgent call;
    /// for example, id 26 pairs with BuildAction. A null target returns before any lookup.
    /// </summary>
    public override void ReflectForwards(object target)
    {
        if (target == null)
            return;
        ReflectForwards(target, 26, "BuildAction");
        ReflectForwards(target, 29, "CalculateTimeToSpeedupAction");
        ReflectForwards(target, 30, "CanBuildAction");
        ReflectForwards(target, 34, "CanStoreItemAction");
        ReflectForwards(target, 43, "HarvestAction");
        ReflectForwards(target, 45, "HasActionsAction");
        ReflectForwards(target, 48, "NeedsToBuildAction");
        ReflectForwards(target, 49, "NeedToOpenAction");
        ReflectForwards(target, 50, "OpenAction");
        ReflectForwards(target, 51, "PlantAction");
        ReflectForwards(target, 69, "SelectBuildingAction");
        ReflectForwards(target, 70, "SelectRandomCollectContractAction");
        ReflectForwards(target, 71, "SelectToOpenAction");
        ReflectForwards(target, 72, "SelectVTCollectContractAction");
        ReflectForwards(target, 73, "SelectVTStartContractAction");
        ReflectForwards(target, 76, "SpeedupAction");
        ReflectForwards(target, 79, "TestStartContractAction");
    }

    /// <summary>
    /// Root sequence of two children: action 45 through Tick1, then the selector wrapped by Tick10.
    /// A child's success advances idx0 but returns Running, so the second child starts on the next
    /// Tick, not in the same pass. Example: on pass 1 action 45 succeeds, idx0 becomes 1 and the
    /// tree reports Running. On pass 2 Tick10 succeeds, idx0 becomes 2, Reset0 runs and the tree
    /// returns Success.
    /// </summary>
    private BehaveResult Tick0(Tree sender)
    {
        // Marks the root as touched so Reset0 will act on it.
        rst0 = true;
        SetActiveComponent(0);
        BehaveResult result;
        switch (idx0)
        {
            case 0:
                result = Tick1(sender);
                break;

            case 1:
                result = Tick10(sender);
                break;

            // idx0 reaches 2 only in the success branch below, which rewinds it at once. This
            // branch therefore handles only an out-of-range index, by rewinding and reporting
            // Success.
            default:
                Reset0(sender);
                return BehaveResult.Success;
        }
        switch (result)
        {
            case BehaveResult.Success:
                if (++idx0 >= 2)
                {
                    Reset0(sender);
                    return BehaveResult.Success;
                }
                result = BehaveResult.Running;
                break;

            // Any child failure fails the whole tree and rewinds it, so the next Tick starts again
            // from action 45.
            case BehaveResult.Failure:
                Reset0(sender);
                return BehaveResult.Failure;
        }
        // A Running result passes straight up with idx0 unchanged, so the same child resumes on
        // the next pass.
        return result;
    }

    /// <summary>
    /// Rewinds both root children. Each ResetN checks its own rst flag, so only branches ticked
    /// since the last reset make reset calls into agents.
    /// </summary>
    private void Reset0(Tree sender)
    {
        if (rst0 == false)
            return;
        idx0 = 0;
        Reset1(sender);
        Reset10(sender);
        rst0 = false;
    }

    /// <summary>
    /// Leaf for action 45. It is dispatched through the sender's TickAgent, so the sender's
    /// forwards and agent handle the action.
    /// </summary>
    private BehaveResult Tick1(Tree sender)
    {
        rst1 = true;
        SetActiveComponent(1);
        // init1 tells TickAgent whether to run the init step; an empty string and 0 are passed
        // because this leaf has no parameters.
        BehaveResult result = sender.TickAgent(45, init1, sender, string.Empty, 0f);
        // The last-ticked ids are recorded on the sender, the tree that performed the dispatch.
        sender.LastTicked = (sender.LastTickedAction = 45);
        // init1 stays false only while the action is Running, so a continuing action skips its
        // init step. Success or Failure also reach Reset1, which sets it true again.
        init1 = (result != BehaveResult.Running);
        switch (result)
        {
            case BehaveResult.Failure:
                // Finishing either way resets the leaf, so the action's reset handler runs on each
                // completion, not only when the tree is rewound from outside.
                Reset1(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset1(sender);
                return BehaveResult.Success;
        }
        return result;
    }

    /// <summary>
    /// Sets init1 true again and calls the reset handler for action 45 only if Tick1 ran since the
    /// last reset.
    /// </summary>
    private void Reset1(Tree sender)
    {
        if (rst1 == false)
            return;
        init1 = true;
        sender.ResetAgent(45, sender, string.Empty, 0f);
        rst1 = false;
    }

    /// <summary>
    /// Selector over five children: the sequence in Tick3, then subtrees ref6 to ref9. It succeeds
    /// on the first child's success. A child's failure moves idx2 on and returns Running, so each
    /// fallback is tried on a later pass. Example: Tick3 fails on pass 1 (idx2 becomes 1) and ref6
    /// fails on pass 2 (idx2 becomes 2). Only when ref9 fails does idx2 reach 5, and Tick2 returns
    /// Failure after five passes.
    /// </summary>
    private BehaveResult Tick2(Tree sender)
    {
        rst2 = true;
        SetActiveComponent(2);
        BehaveResult result;
        switch (idx2)
        {
            case 0:
                result = Tick3(sender);
                break;

            case 1:
                result = Tick6(sender);
                break;

            case 2:
                result = Tick7(sender);
                break;

            case 3:
                result = Tick8(sender);
                break;

            case 4:
                result = Tick9(sender);
                break;

            // Handles an out-of-range index by rewinding and failing, the selector's counterpart
            // of the root's Success default.
            default:
                Reset2(sender);
                return BehaveResult.Failure;
        }
        switch (result)
        {
            // Reaching 5 means every child has failed, so the selector fails and rewinds.
            case BehaveResult.Failure:
                if (++idx2 >= 5)
                {
                    Reset2(sender);
                    return BehaveResult.Failure;
                }
                result = BehaveResult.Running;
                break;

            // A success from any child ends the selector at once. Reset2 rewinds every child
            // ticked since the last reset, including those that failed earlier.
            case BehaveResult.Success:
                Reset2(sender);
                return BehaveResult.Success;
        }
        return result;
    }

    /// <summary>
    /// Rewinds all five children in order; a child not ticked since the last reset is skipped by
    /// its own rst check.
    /// </summary>
    private void Reset2(Tree sender)
    {
        if (rst2 == false)
            return;
        idx2 = 0;
        Reset3(sender);
        Reset6(sender);
        Reset7(sender);
        Reset8(sender);
        Reset9(sender);
        rst2 = false;
    }

    /// <summary>
    /// Two-step sequence: action 29, then action 76. Unlike Tick0, a child's success recurses into
    /// Tick3 in the same pass, so action 76 starts as soon as action 29 succeeds. Example: 29
    /// succeeds, idx3 becomes 1 and Tick5 runs. If 76 succeeds, idx3 becomes 2, Reset3 runs and
    /// Success goes to Tick2.
    /// </summary>
    private BehaveResult Tick3(Tree sender)
    {
        rst3 = true;
        SetActiveComponent(3);
        BehaveResult result;
        switch (idx3)
        {
            case 0:
                result = Tick4(sender);
                break;

            case 1:
                result = Tick5(sender);
                break;

            // Reached only with an out-of-range idx3; it rewinds and reports Success.
            default:
                Reset3(sender);
                return BehaveResult.Success;
        }
        switch (result)
        {
            case BehaveResult.Success:
                if (++idx3 >= 2)
                {
                    Reset3(sender);
                    return BehaveResult.Success;
                }
                // The recursion is bounded: idx3 only grows within a run, and at 2 the method
                // returns before recursing again.
                return Tick3(sender);

            // A failure of either step fails the sequence, and Tick2 then moves on to ref6 on the
            // next pass.
            case BehaveResult.Failure:
                Reset3(sender);
                return BehaveResult.Failure;
        }
        return result;
    }

    /// <summary>
    /// Rewinds both steps; a step not ticked since the last reset makes no ResetAgent call.
    /// </summary>
    private void Reset3(Tree sender)
    {
        if (rst3 == false)
            return;
        idx3 = 0;
        Reset4(sender);
        Reset5(sender);
        rst3 = false;
    }

    /// <summary>
    /// Leaf for action 29, the first step of Tick3. It keeps the same init and reset bookkeeping as
    /// Tick1, using init4.
    /// </summary>
    private BehaveResult Tick4(Tree sender)
    {
        rst4 = true;
        SetActiveComponent(4);
        BehaveResult result = sender.TickAgent(29, init4, sender, string.Empty, 0f);
        sender.LastTicked = (sender.LastTickedAction = 29);
        // False only while action 29 is Running, so it resumes without a second init.
        init4 = (result != BehaveResult.Running);
        switch (result)
        {
            case BehaveResult.Failure:
                Reset4(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset4(sender);
                return BehaveResult.Success;
        }
        return result;
    }

    /// <summary>
    /// Sets init4 true again and calls the reset handler for action 29 only if Tick4 ran since the
    /// last reset.
    /// </summary>
    private void Reset4(Tree sender)
    {
        if (rst4 == false)
            return;
        init4 = true;
        sender.ResetAgent(29, sender, string.Empty, 0f);
        rst4 = false;
    }

    /// <summary>
    /// Leaf for action 76. It runs only after action 29 has succeeded in the current Tick3 run, and
    /// uses init5.
    /// </summary>
    private BehaveResult Tick5(Tree sender)
    {
        rst5 = true;
        SetActiveComponent(5);
        BehaveResult result = sender.TickAgent(76, init5, sender, string.Empty, 0f);
        sender.LastTicked = (sender.LastTickedAction = 76);
        init5 = (result != BehaveResult.Running);
        switch (result)
        {
            case BehaveResult.Failure:
                Reset5(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset5(sender);
                return BehaveResult.Success;
        }
        return result;
    }

    /// <summary>
    /// Sets init5 true again and calls the reset handler for action 76 only if Tick5 ran since the
    /// last reset.
    /// </summary>
    private void Reset5(Tree sender)
    {
        if (rst5 == false)
            return;
        init5 = true;
        sender.ResetAgent(76, sender, string.Empty, 0f);
        rst5 = false;
    }

    /// <summary>
    /// Runs subtree ref6 with the sender's agent and data, passing the sender on as sender. Running
    /// leaves idx2 on this child, so ref6 resumes on the next pass.
    /// </summary>
    private BehaveResult Tick6(Tree sender)
    {
        rst6 = true;
        SetActiveComponent(6);
        switch (ref6.Tick(sender.ActiveAgent, sender, sender.ActiveData))
        {
            case BehaveResult.Failure:
                Reset6(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset6(sender);
                return BehaveResult.Success;
        }
        // Any result other than Success or Failure is reported as Running.
        return BehaveResult.Running;
    }

    /// <summary>
    /// Rewinds ref6 through its Reset, with the sender's agent and data, only if Tick6 ran since
    /// the last reset.
    /// </summary>
    private void Reset6(Tree sender)
    {
        if (rst6 == false)
            return;
        ref6.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        rst6 = false;
    }

    /// <summary>
    /// Same as Tick6 for ref7, the selector's third child.
    /// </summary>
    private BehaveResult Tick7(Tree sender)
    {
        rst7 = true;
        SetActiveComponent(7);
        switch (ref7.Tick(sender.ActiveAgent, sender, sender.ActiveData))
        {
            case BehaveResult.Failure:
                Reset7(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset7(sender);
                return BehaveResult.Success;
        }
        return BehaveResult.Running;
    }

    private void Reset7(Tree sender)
    {
        if (rst7 == false)
            return;
        ref7.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        rst7 = false;
    }

    /// <summary>
    /// Same as Tick6 for ref8, the selector's fourth child.
    /// </summary>
    private BehaveResult Tick8(Tree sender)
    {
        rst8 = true;
        SetActiveComponent(8);
        switch (ref8.Tick(sender.ActiveAgent, sender, sender.ActiveData))
        {
            case BehaveResult.Failure:
                Reset8(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset8(sender);
                return BehaveResult.Success;
        }
        return BehaveResult.Running;
    }

    private void Reset8(Tree sender)
    {
        if (rst8 == false)
            return;
        ref8.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        rst8 = false;
    }

    /// <summary>
    /// Same as Tick6 for ref9, the selector's last fallback; its failure makes Tick2 fail.
    /// </summary>
    private BehaveResult Tick9(Tree sender)
    {
        rst9 = true;
        SetActiveComponent(9);
        switch (ref9.Tick(sender.ActiveAgent, sender, sender.ActiveData))
        {
            case BehaveResult.Failure:
                Reset9(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset9(sender);
                return BehaveResult.Success;
        }
        return BehaveResult.Running;
    }

    private void Reset9(Tree sender)
    {
        if (rst9 == false)
            return;
        ref9.Reset(sender.ActiveAgent, sender, sender.ActiveData);
        rst9 = false;
    }

    /// <summary>
    /// Wraps Tick2 as the root's second child, with its own component id 10 and rst flag. Results
    /// pass through unchanged; Success and Failure also rewind the selector through Reset10.
    /// </summary>
    private BehaveResult Tick10(Tree sender)
    {
        rst10 = true;
        SetActiveComponent(10);
        switch (Tick2(sender))
        {
            case BehaveResult.Failure:
                Reset10(sender);
                return BehaveResult.Failure;

            case BehaveResult.Success:
                Reset10(sender);
                return BehaveResult.Success;
        }
        return BehaveResult.Running;
    }

    /// <summary>
    /// Rewinds the selector only if the wrapper was ticked since the last reset.
    /// </summary>
    private void Reset10(Tree sender)
    {
        if (rst10 == false)
            return;
        Reset2(sender);
        rst10 = false;
    }
}
