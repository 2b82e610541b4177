/// <summary>
/// Runs a behaviour tree for one agent. Each Tick runs two branches side by side until both have
/// finished, then reports Success and starts again. The first branch runs the FihishFulfilledTrade
/// action (id 41) again and again for as long as the AnyFulfilledTrades action (id 24) keeps
/// succeeding. The second branch runs CreateActions (id 38). It also runs DefineQuestAims and
/// DefineTradeAims (ids 39, 40) and then sets collection slot 18 to 0, when slot 18 is above 0.1 or
/// ShouldRecalculateAims (id 75) succeeds, and it sets slot 18 to 1 when HasActions (id 45) fails.
/// Each composite is a TickN/ResetN pair whose rst, comp and idx fields carry progress between
/// ticks, and every leaf goes through TickAgent and ResetAgent.
/// </summary>
public class BTAutomationT5 : Behave.Runtime.Tree {
  /// <summary>
  /// Init delegate for action 24, set through SetInitForward or ReflectForwards. When it is null,
  /// TickAgent calls the typed agent's InitAnyFulfilledTradesAction instead, or skips the init step
  /// for any other agent type.
  /// </summary>
  private Behave.Runtime.TickForward AIFAnyFulfilledTrades;
  
  /// <summary>
  /// Tick delegate for action 24. When it is null, TickAgent uses the typed agent's
  /// TickAnyFulfilledTradesAction, or else the agent's generic Tick.
  /// </summary>
  private Behave.Runtime.TickForward ATFAnyFulfilledTrades;
  
  /// <summary>
  /// Reset delegate for action 24. When it is null, ResetAgent uses the typed agent's method, or
  /// else the agent's generic Reset. Each later AIF/ATF/ARF trio follows the same pattern for its
  /// own action id.
  /// </summary>
  private Behave.Runtime.ResetForward ARFAnyFulfilledTrades;
  
  private Behave.Runtime.TickForward AIFCreateActions;
  
  private Behave.Runtime.TickForward ATFCreateActions;
  
  private Behave.Runtime.ResetForward ARFCreateActions;
  
  private Behave.Runtime.TickForward AIFDefineQuestAims;
  
  private Behave.Runtime.TickForward ATFDefineQuestAims;
  
  private Behave.Runtime.ResetForward ARFDefineQuestAims;
  
  private Behave.Runtime.TickForward AIFDefineTradeAims;
  
  private Behave.Runtime.TickForward ATFDefineTradeAims;
  
  private Behave.Runtime.ResetForward ARFDefineTradeAims;
  
  private Behave.Runtime.TickForward AIFFihishFulfilledTrade;
  
  private Behave.Runtime.TickForward ATFFihishFulfilledTrade;
  
  private Behave.Runtime.ResetForward ARFFihishFulfilledTrade;
  
  private Behave.Runtime.TickForward AIFHasActions;
  
  private Behave.Runtime.TickForward ATFHasActions;
  
  private Behave.Runtime.ResetForward ARFHasActions;
  
  private Behave.Runtime.TickForward AIFShouldRecalculateAims;
  
  private Behave.Runtime.TickForward ATFShouldRecalculateAims;
  
  private Behave.Runtime.ResetForward ARFShouldRecalculateAims;
  
  /// <summary>
  /// True once Tick0 has run since the last Reset0, so that Reset0 only resets action 41 when it
  /// was actually ticked. Every rstN field guards its ResetN in the same way, which lets parents
  /// call child resets freely without reaching the agent twice.
  /// </summary>
  private bool rst0;
  
  private bool rst1;
  
  /// <summary>
  /// Completion flags for Tick2's two children, Tick4 and Tick8. Once a child returns anything
  /// other than Running it is not ticked again until Reset2 clears both flags, and its Success or
  /// Failure is discarded.
  /// </summary>
  private bool comp2_0;
  
  private bool comp2_1;
  
  private bool rst2;
  
  private bool rst3;
  
  private bool rst4;
  
  private bool rst5;
  
  private bool rst6;
  
  /// <summary>
  /// Child position for the Tick7 sequence: 0 is Tick18 and 1 is Tick15. It advances only on
  /// Success and goes back to 0 in Reset7.
  /// </summary>
  private int idx7;
  
  private bool rst7;
  
  /// <summary>
  /// Completion flags for Tick8's three children, in order Tick7, Tick12 and Tick9. They work the
  /// same way as the comp2 flags.
  /// </summary>
  private bool comp8_0;
  
  private bool comp8_1;
  
  private bool comp8_2;
  
  private bool rst8;
  
  /// <summary>
  /// Child position for the Tick9 sequence: 0 is Tick10 and 1 is Tick17.
  /// </summary>
  private int idx9;
  
  private bool rst9;
  
  private bool rst10;
  
  private bool rst11;
  
  private bool rst12;
  
  /// <summary>
  /// Completion flags for Tick13's children, Tick11 and Tick14.
  /// </summary>
  private bool comp13_0;
  
  private bool comp13_1;
  
  private bool rst13;
  
  private bool rst14;
  
  /// <summary>
  /// Child position for the Tick15 sequence: 0 is Tick13 and 1 is Tick16.
  /// </summary>
  private int idx15;
  
  private bool rst15;
  
  private bool rst16;

  private bool rst17;

  /// <summary>
  /// Child position for the Tick18 selector: 0 is Tick19 and 1 is Tick6. Unlike the sequence
  /// indexes, it advances on Failure.
  /// </summary>
  private int idx18;

  private bool rst18;

  private bool rst19;

  /// <summary>
  /// Main constructor. It writes the same id and context values that Reset later restores, so a new
  /// tree and a reset tree start from identical state. base.Init(agent) runs only after these
  /// fields are set.
  /// </summary>
  internal BTAutomationT5(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection, bool reflectAgent) {
    init0 = true;
    init1 = true;
    init5 = true;
    init6 = true;
    init10 = true;
    init11 = true;
    init12 = true;
    init14 = true;
    Behave.Runtime.Core.Init();
    base.ActiveCollection = collection;
    this.ActiveContext = 22;
    int id = 81;
    this.LastTickedAction = id;
    this.LastTicked = id;
    this.ActiveID = id;
    this.LastTickedDecorator = 82;
    this.ActiveComponent = -1;
    // With TickActive false, a Reset called before the first Tick runs at once instead of being
    // deferred.
    bool value = false;
    this.TickInit = value;
    this.TickActive = value;
    base.Init(agent);
    // Binds any delegates the agent object provides for the seven action names. The typed-agent
    // constructor passes false, because TickAgent already calls that type's methods directly when
    // no delegate is set.
    if (reflectAgent) {
      this.ReflectForwards((object)agent);
    }
  }
  
  /// <summary>
  /// A generic agent always goes through reflection, since TickAgent can only call it directly
  /// through its generic Tick and Reset.
  /// </summary>
  internal BTAutomationT5(Behave.Runtime.IAgent agent, Behave.Runtime.ICollection collection) : 
          this(agent, collection, true) {
  }

  /// <summary>
  /// A typed agent skips reflection. Its Init/Tick/Reset methods are reached through the type
  /// checks in TickAgent and ResetAgent.
  /// </summary>
  internal BTAutomationT5(BAAutomation_BLAutomation agent, Behave.Runtime.ICollection collection) : 
          this(((Behave.Runtime.IAgent)(agent)), collection, false) {
  }
  
  /// <summary>
  /// One init flag per leaf component (0, 1, 5, 6, 10, 11, 12, 14). While a flag is true, the next
  /// TickAgent call for that leaf runs the action's init step first. The leaf clears its flag while
  /// the action reports Running and sets it again when the action finishes or is reset.
  /// </summary>
  private bool init0 = true;
  
  private bool init1 = true;
  
  private bool init5 = true;
  
  private bool init6 = true;
  
  private bool init10 = true;
  
  private bool init11 = true;
  
  private bool init12 = true;
  
  private bool init14 = true;

  /// <summary>
  /// Only calls Core.Init. It sets no agent, collection, ids or context.
  /// </summary>
  internal BTAutomationT5() {
    Behave.Runtime.Core.Init();
  }
  /// <summary>
  /// The seven action ids that TickAgent, ResetAgent and the three Set*Forward methods accept.
  /// </summary>
  private static int[] sa = new int[] {
    24,
    38,
    39,
    40,
    41,
    45,
    75};

  public override System.Type LibraryActions{
    get {
      return typeof(BLAutomation.ActionType);
    }
  }

  public override string Name{
    get {
      return "VillageTrades";
    }
  }

  public override string ToString() {
    return this.Name;
  }
  
  /// <summary>
  /// Every TickN calls this first, so after a tick ActiveComponent holds the last component
  /// entered. The referenced-tree slot is cleared each time.
  /// </summary>
  private void SetActiveComponent(int id) {
    this.ActiveComponent = id;
    this.ActiveReferenceTree = null;
  }
  
  /// <summary>
  /// Entry point for one tick. It publishes the agent and data on the tree only while Tick2 runs.
  /// TickActive stays true during that time, so a Reset arriving mid-tick is only recorded in
  /// ResetRequest. That reset runs here after Tick2 returns, and the result computed before the
  /// reset is still returned.
  /// </summary>
  public override Behave.Runtime.BehaveResult Tick(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data) {
    this.TickActive = true;
    this.ActiveAgent = agent;
    this.ActiveData = data;
    this.LastTickTime = Behave.Runtime.Resources.Time;
    Behave.Runtime.BehaveResult result = this.Tick2(sender);
    this.ActiveData = null;
    this.ActiveAgent = null;
    this.TickActive = false;
    // A deferred reset runs after ActiveAgent has been cleared. Reset sets it again from the agent
    // argument while Reset2 runs.
    if (this.ResetRequest) {
      this.Reset(agent, sender, data);
    }
    return result;
  }
  
  /// <summary>
  /// Resets the whole tree through Reset2. The rst guards make it cascade only into components that
  /// have been ticked, down to their agent actions.
  /// </summary>
  public override void Reset(Behave.Runtime.IAgent agent, Behave.Runtime.Tree sender, object data) {
    // Inside a tick, resetting would clear state that the running Tick2 call is still using, so
    // the request is stored and Tick carries it out afterwards.
    if (this.TickActive) {
      this.ResetRequest = true;
      return;
    }
    this.ResetRequest = false;
    this.ActiveAgent = agent;
    this.ActiveData = data;
    this.Reset2(sender);
    this.ActiveData = null;
    this.ActiveAgent = null;
    // Restores the same idle ids and context that the main constructor sets.
    int id = 81;
    this.LastTickedAction = id;
    this.LastTicked = id;
    this.LastTickedDecorator = 82;
    this.ActiveContext = 22;
  }
  
  /// <summary>
  /// Runs one leaf action by id. With init true, the init step runs first, and a Failure there ends
  /// the call with Failure without ticking. Each step uses a bound delegate if there is one,
  /// otherwise the typed agent's method; the tick step then falls back to the agent's generic Tick.
  /// The agent is read from sender, not from this tree. Example: id 45, init true, no delegates,
  /// typed agent: InitHasActionsAction runs, and unless it fails, TickHasActionsAction supplies the
  /// result.
  /// </summary>
  public override Behave.Runtime.BehaveResult TickAgent(int id, bool init, Behave.Runtime.Tree sender, string stringParameter, float floatParameter) {
    // Starting at Success means that when no init delegate is bound and the agent is not the typed
    // one, the init step counts as passed and the tick step still runs.
    Behave.Runtime.BehaveResult result = Behave.Runtime.BehaveResult.Success;
    this.ActiveID = id;
    this.TickInit = init;
    this.ActiveStringParameter = stringParameter;
    this.ActiveFloatParameter = floatParameter;
    switch (id) {
      case 24:
        if (init) {
          if ((this.AIFAnyFulfilledTrades != null)) {
            result = this.AIFAnyFulfilledTrades(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitAnyFulfilledTradesAction(sender);
          }
          // An init Failure is returned as the action's result, and the tick step is not
          // attempted.
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFAnyFulfilledTrades != null)) {
          result = this.ATFAnyFulfilledTrades(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickAnyFulfilledTradesAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 38:
        if (init) {
          if ((this.AIFCreateActions != null)) {
            result = this.AIFCreateActions(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitCreateActionsAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFCreateActions != null)) {
          result = this.ATFCreateActions(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickCreateActionsAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 39:
        if (init) {
          if ((this.AIFDefineQuestAims != null)) {
            result = this.AIFDefineQuestAims(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitDefineQuestAimsAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFDefineQuestAims != null)) {
          result = this.ATFDefineQuestAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickDefineQuestAimsAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 40:
        if (init) {
          if ((this.AIFDefineTradeAims != null)) {
            result = this.AIFDefineTradeAims(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitDefineTradeAimsAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFDefineTradeAims != null)) {
          result = this.ATFDefineTradeAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickDefineTradeAimsAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 41:
        if (init) {
          if ((this.AIFFihishFulfilledTrade != null)) {
            result = this.AIFFihishFulfilledTrade(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitFihishFulfilledTradeAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFFihishFulfilledTrade != null)) {
          result = this.ATFFihishFulfilledTrade(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickFihishFulfilledTradeAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 45:
        if (init) {
          if ((this.AIFHasActions != null)) {
            result = this.AIFHasActions(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitHasActionsAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFHasActions != null)) {
          result = this.ATFHasActions(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickHasActionsAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 75:
        if (init) {
          if ((this.AIFShouldRecalculateAims != null)) {
            result = this.AIFShouldRecalculateAims(sender);
          }
          else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitShouldRecalculateAimsAction(sender);
          }
          if ((result == Behave.Runtime.BehaveResult.Failure)) {
            break;
          }
        }
        if ((this.ATFShouldRecalculateAims != null)) {
          result = this.ATFShouldRecalculateAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickShouldRecalculateAimsAction(sender);
        }
        else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      // Any id other than the seven is logged and reported as Failure.
      default:
        Behave.Runtime.Resources.LogError("Tree evaluation error: Invalid ID: " + id, new object[] {
        });
        result = Behave.Runtime.BehaveResult.Failure;
        break;
    }
    // After dispatch, the active id and parameters return to their idle values.
    this.ActiveID = 81;
    this.ActiveStringParameter = string.Empty;
    this.ActiveFloatParameter = 0f;
    return result;
  }

  /// <summary>
  /// Resets one leaf action by id, using the same order as TickAgent: delegate, then typed method,
  /// then the agent's generic Reset. An unknown id matches no case, so nothing is reset, but the
  /// idle id and parameters are still restored.
  /// </summary>
  public override void ResetAgent(int id, Behave.Runtime.Tree sender, string stringParameter, float floatParameter) {
    this.ActiveID = id;
    this.ActiveStringParameter = stringParameter;
    this.ActiveFloatParameter = floatParameter;
    switch (id) {
      case 24:
        if ((this.ARFAnyFulfilledTrades != null)) {
          this.ARFAnyFulfilledTrades(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetAnyFulfilledTradesAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 38:
        if ((this.ARFCreateActions != null)) {
          this.ARFCreateActions(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetCreateActionsAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 39:
        if ((this.ARFDefineQuestAims != null)) {
          this.ARFDefineQuestAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetDefineQuestAimsAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 40:
        if ((this.ARFDefineTradeAims != null)) {
          this.ARFDefineTradeAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetDefineTradeAimsAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 41:
        if ((this.ARFFihishFulfilledTrade != null)) {
          this.ARFFihishFulfilledTrade(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetFihishFulfilledTradeAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 45:
        if ((this.ARFHasActions != null)) {
          this.ARFHasActions(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetHasActionsAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 75:
        if ((this.ARFShouldRecalculateAims != null)) {
          this.ARFShouldRecalculateAims(sender);
        }
        else if ((sender.ActiveAgent is BAAutomation_BLAutomation)) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetShouldRecalculateAimsAction(sender);
        }
        else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
    }
    this.ActiveID = 81;
    this.ActiveStringParameter = string.Empty;
    this.ActiveFloatParameter = 0f;
  }
  
  /// <summary>
  /// Stores an init delegate for one of the seven action ids and returns true. Any other id stores
  /// nothing and returns false. Passing null clears the binding, so TickAgent falls back to the
  /// agent.
  /// </summary>
  public override bool SetInitForward(int id, Behave.Runtime.TickForward forward) {
    switch (id) {
      case 24:
        this.AIFAnyFulfilledTrades = forward;
        return true;
      case 38:
        this.AIFCreateActions = forward;
        return true;
      case 39:
        this.AIFDefineQuestAims = forward;
        return true;
      case 40:
        this.AIFDefineTradeAims = forward;
        return true;
      case 41:
        this.AIFFihishFulfilledTrade = forward;
        return true;
      case 45:
        this.AIFHasActions = forward;
        return true;
      case 75:
        this.AIFShouldRecalculateAims = forward;
        return true;
      default:
        return false;
    }
  }
  
  /// <summary>
  /// Stores a tick delegate under the same id rules as SetInitForward.
  /// </summary>
  public override bool SetTickForward(int id, Behave.Runtime.TickForward forward) {
    switch (id) {
      case 24:
        this.ATFAnyFulfilledTrades = forward;
        return true;
      case 38:
        this.ATFCreateActions = forward;
        return true;
      case 39:
        this.ATFDefineQuestAims = forward;
        return true;
      case 40:
        this.ATFDefineTradeAims = forward;
        return true;
      case 41:
        this.ATFFihishFulfilledTrade = forward;
        return true;
      case 45:
        this.ATFHasActions = forward;
        return true;
      case 75:
        this.ATFShouldRecalculateAims = forward;
        return true;
      default:
        return false;
    }
  }
  
  /// <summary>
  /// Stores a reset delegate under the same id rules as SetInitForward.
  /// </summary>
  public override bool SetResetForward(int id, Behave.Runtime.ResetForward forward) {
    switch (id) {
      case 24:
        this.ARFAnyFulfilledTrades = forward;
        return true;
      case 38:
        this.ARFCreateActions = forward;
        return true;
      case 39:
        this.ARFDefineQuestAims = forward;
        return true;
      case 40:
        this.ARFDefineTradeAims = forward;
        return true;
      case 41:
        this.ARFFihishFulfilledTrade = forward;
        return true;
      case 45:
        this.ARFHasActions = forward;
        return true;
      case 75:
        this.ARFShouldRecalculateAims = forward;
        return true;
      default:
        return false;
    }
  }
  
  /// <summary>
  /// Pairs each action id with the name suffix that the typed agent's Init/Tick/Reset methods
  /// share, and lets the base class bind whatever it finds on the target. A null target binds
  /// nothing.
  /// </summary>
  public override void ReflectForwards(object target) {
    if ((target != null)) {
      base.ReflectForwards(target, 24, "AnyFulfilledTradesAction");
      base.ReflectForwards(target, 38, "CreateActionsAction");
      base.ReflectForwards(target, 39, "DefineQuestAimsAction");
      base.ReflectForwards(target, 40, "DefineTradeAimsAction");
      base.ReflectForwards(target, 41, "FihishFulfilledTradeAction");
      base.ReflectForwards(target, 45, "HasActionsAction");
      base.ReflectForwards(target, 75, "ShouldRecalculateAimsAction");
    }
  }
  
  /// <summary>
  /// Leaf for action 41 and the first child of Tick3. While the action reports Running, init0 stays
  /// false so later ticks skip its init step. On Success or Failure, Reset0 resets the action and
  /// sets init0 back to true, and the same result is returned. Tick1, Tick5, Tick6, Tick11, Tick12
  /// and Tick14 use this same shape for their own ids.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick0(Behave.Runtime.Tree sender) {
    this.rst0 = true;
    this.SetActiveComponent(0);
    Behave.Runtime.BehaveResult behaveResult1997 = sender.TickAgent(41, this.init0, sender, string.Empty, 0f);
    int id = 41;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init0 = (behaveResult1997 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult1997) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset0(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset0(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Does nothing unless Tick0 ran since the last reset. Otherwise it re-arms the init step and
  /// resets action 41 through ResetAgent.
  /// </summary>
  private void Reset0(Behave.Runtime.Tree sender) {
    if ((this.rst0 == false)) {
      return;
    }
    this.init0 = true;
    sender.ResetAgent(41, sender, string.Empty, 0f);
    this.rst0 = false;
  }
  
  /// <summary>
  /// Leaf for action 24 as the first child of the Tick4 sequence. A Failure here makes Tick4 fail
  /// without reaching Tick3.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick1(Behave.Runtime.Tree sender) {
    this.rst1 = true;
    this.SetActiveComponent(1);
    Behave.Runtime.BehaveResult behaveResult1999 = sender.TickAgent(24, this.init1, sender, string.Empty, 0f);
    int id = 24;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init1 = (behaveResult1999 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult1999) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset1(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset1(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  private void Reset1(Behave.Runtime.Tree sender) {
    if ((this.rst1 == false)) {
      return;
    }
    this.init1 = true;
    sender.ResetAgent(24, sender, string.Empty, 0f);
    this.rst1 = false;
  }
  
  /// <summary>
  /// Root composite. It ticks Tick4 and then Tick8 on each tick until both have finished, whatever
  /// their results. It returns Success only when both are done, after Reset2 clears the flags so
  /// the next tick starts both branches again. It never returns Failure.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick2(Behave.Runtime.Tree sender) {
    this.rst2 = true;
    this.SetActiveComponent(2);
    if ((this.comp2_0 == false)) {
      this.comp2_0 = (this.Tick4(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp2_1 == false)) {
      this.comp2_1 = (this.Tick8(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp2_0 && this.comp2_1)) {
      this.Reset2(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Running;
  }
  
  /// <summary>
  /// Clears both completion flags and cascades into both branches, so a reset mid-run discards
  /// partial progress in each.
  /// </summary>
  private void Reset2(Behave.Runtime.Tree sender) {
    if ((this.rst2 == false)) {
      return;
    }
    this.comp2_0 = false;
    this.comp2_1 = false;
    this.Reset4(sender);
    this.Reset8(sender);
    this.rst2 = false;
  }
  
  /// <summary>
  /// Loop around action 41. It runs Tick0 until that finishes, then asks action 24 again through
  /// Tick5. If action 24 succeeds, the loop resets and reports Running, so the next tick handles
  /// another item. If action 24 fails, the loop ends with Tick0's last result. Examples: Tick0
  /// Success then Tick5 Failure returns Success; Tick0 Failure then Tick5 Success returns Running.
  /// No index is kept here, so while Tick5 is Running each tick begins with Tick0 again.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick3(Behave.Runtime.Tree sender) {
    this.rst3 = true;
    this.SetActiveComponent(3);
    Behave.Runtime.BehaveResult behaveResult2002 = this.Tick0(sender);
    switch (behaveResult2002) {
      // Tick0 has already reset itself on Success or Failure, so this call finds rst0 false and
      // returns at once.
      case Behave.Runtime.BehaveResult.Success:
      this.Reset0(sender);
      break;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset0(sender);
      break;
      default:
      return behaveResult2002;
    }
    switch (this.Tick5(sender)) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset3(sender);
      return Behave.Runtime.BehaveResult.Running;
      case Behave.Runtime.BehaveResult.Running:
      return Behave.Runtime.BehaveResult.Running;
      default:
      // The result returned is Tick0's, not Tick5's, so the loop reports how the last action-41
      // run ended.
      this.Reset3(sender);
      return behaveResult2002;
    }
  }
  
  private void Reset3(Behave.Runtime.Tree sender) {
    if ((this.rst3 == false)) {
      return;
    }
    this.Reset0(sender);
    this.Reset5(sender);
    this.rst3 = false;
  }
  
  /// <summary>
  /// Sequence of action 24 (Tick1) and then the Tick3 loop. It keeps no index, so every tick
  /// re-evaluates Tick1 before entering Tick3.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick4(Behave.Runtime.Tree sender) {
    this.rst4 = true;
    this.SetActiveComponent(4);
    switch (this.Tick1(sender)) {
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset4(sender);
      return Behave.Runtime.BehaveResult.Failure;
      case Behave.Runtime.BehaveResult.Running:
      return Behave.Runtime.BehaveResult.Running;
      default:
      return this.Tick3(sender);
    }
  }
  
  /// <summary>
  /// Resets the loop before action 24. Each child reset is guarded by its own rst flag.
  /// </summary>
  private void Reset4(Behave.Runtime.Tree sender) {
    if ((this.rst4 == false)) {
      return;
    }
    this.Reset3(sender);
    this.Reset1(sender);
    this.rst4 = false;
  }
  
  /// <summary>
  /// A second leaf for action 24, with its own init5 and rst5. Its init and reset cycle is separate
  /// from Tick1's, even though both reach the same action.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick5(Behave.Runtime.Tree sender) {
    this.rst5 = true;
    this.SetActiveComponent(5);
    Behave.Runtime.BehaveResult behaveResult2005 = sender.TickAgent(24, this.init5, sender, string.Empty, 0f);
    int id = 24;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init5 = (behaveResult2005 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2005) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset5(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset5(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  private void Reset5(Behave.Runtime.Tree sender) {
    if ((this.rst5 == false)) {
      return;
    }
    this.init5 = true;
    sender.ResetAgent(24, sender, string.Empty, 0f);
    this.rst5 = false;
  }
  
  /// <summary>
  /// Leaf for action 75, the fallback child of the Tick18 selector. It is ticked only after the
  /// slot-18 check in Tick19 has failed.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick6(Behave.Runtime.Tree sender) {
    this.rst6 = true;
    this.SetActiveComponent(6);
    Behave.Runtime.BehaveResult behaveResult2007 = sender.TickAgent(75, this.init6, sender, string.Empty, 0f);
    int id = 75;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init6 = (behaveResult2007 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2007) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset6(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset6(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Re-arms the init step of action 75 and resets the action. Reset18 reaches it even when only
  /// Tick19 was ticked, and the rst6 guard then makes it a no-op.
  /// </summary>
  private void Reset6(Behave.Runtime.Tree sender) {
    if ((this.rst6 == false)) {
      return;
    }
    this.init6 = true;
    sender.ResetAgent(75, sender, string.Empty, 0f);
    this.rst6 = false;
  }
  
  /// <summary>
  /// Sequence of Tick18 and then Tick15 that moves on at most one child per tick. After Tick18
  /// succeeds it returns Running, and Tick15 is first ticked on the next call. Example: tick 1,
  /// Tick18 Success → idx7 = 1, Running; tick 2, Tick15 Success → idx7 = 2, Reset7, Success.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick7(Behave.Runtime.Tree sender) {
    this.rst7 = true;
    this.SetActiveComponent(7);
    Behave.Runtime.BehaveResult behaveResult2010;
    switch (this.idx7) {
      case 0:
      behaveResult2010 = this.Tick18(sender);
      break;
      case 1:
      behaveResult2010 = this.Tick15(sender);
      break;
      default:
      this.Reset7(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    switch (behaveResult2010) {
      case Behave.Runtime.BehaveResult.Success:
      this.idx7 = (this.idx7 + 1);
      if ((this.idx7 >= 2)) {
        this.Reset7(sender);
        return Behave.Runtime.BehaveResult.Success;
      }
      return Behave.Runtime.BehaveResult.Running;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset7(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Returns to the first child and resets both children, so an interrupted sequence restarts from
  /// Tick18.
  /// </summary>
  private void Reset7(Behave.Runtime.Tree sender) {
    if ((this.rst7 == false)) {
      return;
    }
    this.idx7 = 0;
    this.Reset18(sender);
    this.Reset15(sender);
    this.rst7 = false;
  }
  
  /// <summary>
  /// Three-way parallel of Tick7, Tick12 and Tick9, ticked in that order each tick until each has
  /// finished. It succeeds once all three are done, whatever their individual results, and never
  /// fails.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick8(Behave.Runtime.Tree sender) {
    this.rst8 = true;
    this.SetActiveComponent(8);
    if ((this.comp8_0 == false)) {
      this.comp8_0 = (this.Tick7(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp8_1 == false)) {
      this.comp8_1 = (this.Tick12(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp8_2 == false)) {
      this.comp8_2 = (this.Tick9(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((((this.comp8_0 && this.comp8_1) 
                && this.comp8_2) == true)) {
      this.Reset8(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Running;
  }
  
  /// <summary>
  /// Clears the three completion flags and cascades resets into all three children.
  /// </summary>
  private void Reset8(Behave.Runtime.Tree sender) {
    if ((this.rst8 == false)) {
      return;
    }
    this.comp8_0 = false;
    this.comp8_1 = false;
    this.comp8_2 = false;
    this.Reset7(sender);
    this.Reset12(sender);
    this.Reset9(sender);
    this.rst8 = false;
  }
  
  /// <summary>
  /// Sequence of the inverted action-45 check (Tick10) and then the write of 1 to slot 18 (Tick17).
  /// Like Tick7, it moves on by one child per tick.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick9(Behave.Runtime.Tree sender) {
    this.rst9 = true;
    this.SetActiveComponent(9);
    Behave.Runtime.BehaveResult behaveResult2016;
    switch (this.idx9) {
      case 0:
      behaveResult2016 = this.Tick10(sender);
      break;
      case 1:
      behaveResult2016 = this.Tick17(sender);
      break;
      default:
      this.Reset9(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    switch (behaveResult2016) {
      case Behave.Runtime.BehaveResult.Success:
      this.idx9 = (this.idx9 + 1);
      if ((this.idx9 >= 2)) {
        this.Reset9(sender);
        return Behave.Runtime.BehaveResult.Success;
      }
      return Behave.Runtime.BehaveResult.Running;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset9(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Returns the sequence to the Tick10 check and resets both children.
  /// </summary>
  private void Reset9(Behave.Runtime.Tree sender) {
    if ((this.rst9 == false)) {
      return;
    }
    this.idx9 = 0;
    this.Reset10(sender);
    this.Reset17(sender);
    this.rst9 = false;
  }
  
  /// <summary>
  /// Leaf for action 45 with its result inverted. Success becomes Failure, which ends Tick9 before
  /// slot 18 is written. Failure becomes Success, which lets Tick17 set slot 18 to 1 on the next
  /// tick. Running passes through unchanged.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick10(Behave.Runtime.Tree sender) {
    this.rst10 = true;
    this.SetActiveComponent(10);
    Behave.Runtime.BehaveResult behaveResult2019 = sender.TickAgent(45, this.init10, sender, string.Empty, 0f);
    int id = 45;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init10 = (behaveResult2019 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2019) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset10(sender);
      return Behave.Runtime.BehaveResult.Failure;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset10(sender);
      return Behave.Runtime.BehaveResult.Success;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Re-arms the init step of action 45 and resets the action.
  /// </summary>
  private void Reset10(Behave.Runtime.Tree sender) {
    if ((this.rst10 == false)) {
      return;
    }
    this.init10 = true;
    sender.ResetAgent(45, sender, string.Empty, 0f);
    this.rst10 = false;
  }
  
  /// <summary>
  /// Leaf for action 39, ticked alongside action 40 by the Tick13 parallel.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick11(Behave.Runtime.Tree sender) {
    this.rst11 = true;
    this.SetActiveComponent(11);
    Behave.Runtime.BehaveResult behaveResult2021 = sender.TickAgent(39, this.init11, sender, string.Empty, 0f);
    int id = 39;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init11 = (behaveResult2021 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2021) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset11(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset11(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  private void Reset11(Behave.Runtime.Tree sender) {
    if ((this.rst11 == false)) {
      return;
    }
    this.init11 = true;
    sender.ResetAgent(39, sender, string.Empty, 0f);
    this.rst11 = false;
  }
  
  /// <summary>
  /// Leaf for action 38, the middle child of the Tick8 parallel. It is ticked every tick until it
  /// finishes.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick12(Behave.Runtime.Tree sender) {
    this.rst12 = true;
    this.SetActiveComponent(12);
    Behave.Runtime.BehaveResult behaveResult2023 = sender.TickAgent(38, this.init12, sender, string.Empty, 0f);
    int id = 38;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init12 = (behaveResult2023 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2023) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset12(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset12(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  private void Reset12(Behave.Runtime.Tree sender) {
    if ((this.rst12 == false)) {
      return;
    }
    this.init12 = true;
    sender.ResetAgent(38, sender, string.Empty, 0f);
    this.rst12 = false;
  }
  
  /// <summary>
  /// Parallel of actions 39 and 40 (Tick11 and Tick14), both ticked in the same tick until each
  /// finishes. It succeeds once both are done, even if either failed.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick13(Behave.Runtime.Tree sender) {
    this.rst13 = true;
    this.SetActiveComponent(13);
    if ((this.comp13_0 == false)) {
      this.comp13_0 = (this.Tick11(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp13_1 == false)) {
      this.comp13_1 = (this.Tick14(sender) != Behave.Runtime.BehaveResult.Running);
    }
    if ((this.comp13_0 && this.comp13_1)) {
      this.Reset13(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Running;
  }
  
  /// <summary>
  /// Clears both completion flags and resets both actions.
  /// </summary>
  private void Reset13(Behave.Runtime.Tree sender) {
    if ((this.rst13 == false)) {
      return;
    }
    this.comp13_0 = false;
    this.comp13_1 = false;
    this.Reset11(sender);
    this.Reset14(sender);
    this.rst13 = false;
  }
  
  /// <summary>
  /// Leaf for action 40, the second child of the Tick13 parallel.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick14(Behave.Runtime.Tree sender) {
    this.rst14 = true;
    this.SetActiveComponent(14);
    Behave.Runtime.BehaveResult behaveResult2026 = sender.TickAgent(40, this.init14, sender, string.Empty, 0f);
    int id = 40;
    int id2 = id;
    sender.LastTicked = id2;
    sender.LastTickedAction = id;
    this.init14 = (behaveResult2026 != Behave.Runtime.BehaveResult.Running);
    switch (behaveResult2026) {
      case Behave.Runtime.BehaveResult.Success:
      this.Reset14(sender);
      return Behave.Runtime.BehaveResult.Success;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset14(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  private void Reset14(Behave.Runtime.Tree sender) {
    if ((this.rst14 == false)) {
      return;
    }
    this.init14 = true;
    sender.ResetAgent(40, sender, string.Empty, 0f);
    this.rst14 = false;
  }
  
  /// <summary>
  /// Sequence of the Tick13 parallel and then the write of 0 to slot 18 (Tick16). Because Tick13
  /// ignores its children's results, slot 18 is cleared once both actions have finished, even if
  /// they failed. It moves on one child per tick.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick15(Behave.Runtime.Tree sender) {
    this.rst15 = true;
    this.SetActiveComponent(15);
    Behave.Runtime.BehaveResult behaveResult2029;
    switch (this.idx15) {
      case 0:
      behaveResult2029 = this.Tick13(sender);
      break;
      case 1:
      behaveResult2029 = this.Tick16(sender);
      break;
      default:
      this.Reset15(sender);
      return Behave.Runtime.BehaveResult.Success;
    }
    switch (behaveResult2029) {
      case Behave.Runtime.BehaveResult.Success:
      this.idx15 = (this.idx15 + 1);
      if ((this.idx15 >= 2)) {
        this.Reset15(sender);
        return Behave.Runtime.BehaveResult.Success;
      }
      return Behave.Runtime.BehaveResult.Running;
      case Behave.Runtime.BehaveResult.Failure:
      this.Reset15(sender);
      return Behave.Runtime.BehaveResult.Failure;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Returns to the Tick13 parallel and resets both children.
  /// </summary>
  private void Reset15(Behave.Runtime.Tree sender) {
    if ((this.rst15 == false)) {
      return;
    }
    this.idx15 = 0;
    this.Reset13(sender);
    this.Reset16(sender);
    this.rst15 = false;
  }
  
  /// <summary>
  /// Writes 0 to collection slot 18 and completes in the same tick. It fails when sender has no
  /// collection or Set returns false. It never returns Running, so Reset16 only has its flag to
  /// clear.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick16(Behave.Runtime.Tree sender) {
    this.rst16 = true;
    this.SetActiveComponent(16);
    if ((sender.ActiveCollection != null)) {
      if ((sender.ActiveCollection.Set(18, 0f) == false)) {
        return Behave.Runtime.BehaveResult.Failure;
      }
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Failure;
  }
  
  private void Reset16(Behave.Runtime.Tree sender) {
    if ((this.rst16 == false)) {
      return;
    }
    this.rst16 = false;
  }
  
  /// <summary>
  /// Writes 1 to collection slot 18, with the same Failure cases as Tick16. It is reached only
  /// after action 45 has failed.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick17(Behave.Runtime.Tree sender) {
    this.rst17 = true;
    this.SetActiveComponent(17);
    if ((sender.ActiveCollection != null)) {
      if ((sender.ActiveCollection.Set(18, 1f) == false)) {
        return Behave.Runtime.BehaveResult.Failure;
      }
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Failure;
  }
  
  private void Reset17(Behave.Runtime.Tree sender) {
    if ((this.rst17 == false)) {
      return;
    }
    this.rst17 = false;
  }
  
  /// <summary>
  /// Selector that succeeds as soon as one child succeeds. When Tick19 fails, the index moves to 1
  /// and Tick18 calls itself, so Tick6 is tried in the same tick. When Tick6 also fails, the index
  /// reaches 2 and the selector fails. Example: slot 18 = 1 gives Success from Tick19 and action 75
  /// is never ticked; slot 18 = 0 gives an immediate tick of action 75.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick18(Behave.Runtime.Tree sender) {
    this.rst18 = true;
    this.SetActiveComponent(18);
    Behave.Runtime.BehaveResult behaveResult2019;
    switch (this.idx18) {
      case 0:
      behaveResult2019 = this.Tick19(sender);
      break;
      case 1:
      behaveResult2019 = this.Tick6(sender);
      break;
      default:
      this.Reset18(sender);
      return Behave.Runtime.BehaveResult.Failure;
    }
    switch (behaveResult2019) {
      case Behave.Runtime.BehaveResult.Failure:
      this.idx18 = (this.idx18 + 1);
      if ((this.idx18 >= 2)) {
        this.Reset18(sender);
        return Behave.Runtime.BehaveResult.Failure;
      }
      // After the increment, this test is true only when the failed child was index 0 (Tick19).
      // That single recursion cannot repeat, because idx18 is now 1.
      if ((this.idx18 - 1 == 0)) {
        return this.Tick18(sender);
      }
      return Behave.Runtime.BehaveResult.Running;
      case Behave.Runtime.BehaveResult.Success:
      this.Reset18(sender);
      return Behave.Runtime.BehaveResult.Success;
      default:
      return Behave.Runtime.BehaveResult.Running;
    }
  }
  
  /// <summary>
  /// Returns to the slot-18 check and resets both children, including action 75 if it was ticked.
  /// </summary>
  private void Reset18(Behave.Runtime.Tree sender) {
    if ((this.rst18 == false)) {
      return;
    }
    this.idx18 = 0;
    this.Reset19(sender);
    this.Reset6(sender);
    this.rst18 = false;
  }
  
  /// <summary>
  /// Condition on collection slot 18. Succeeds when the stored value is above 0.1, so the 1 written
  /// by Tick17 passes and the 0 written by Tick16 fails. A missing collection counts as Failure.
  /// </summary>
  private Behave.Runtime.BehaveResult Tick19(Behave.Runtime.Tree sender) {
    this.rst19 = true;
    this.SetActiveComponent(19);
    if ((sender.ActiveCollection != null)) {
      if (((sender.ActiveCollection.Get(18) > 0.1f) == false)) {
        return Behave.Runtime.BehaveResult.Failure;
      }
      return Behave.Runtime.BehaveResult.Success;
    }
    return Behave.Runtime.BehaveResult.Failure;
  }
  
  /// <summary>
  /// Tick19 holds no state apart from its rst flag, so that is all there is to reset.
  /// </summary>
  private void Reset19(Behave.Runtime.Tree sender) {
    if ((this.rst19 == false)) {
      return;
    }
    this.rst19 = false;
  }
}
