/*
 * Runs a fourteen-child priority selector on the Behave runtime. Each Tick0 call ticks only the
 * child that idx0 picks; after a failure it moves to the next child on the following tick, and it
 * ends the whole run at the first success. Thirteen children are single actions that call back
 * through sender.TickAgent with a numeric ID, and the other runs the BTAutomationT8 reference
 * tree. TickAgent maps each ID to an init step and a tick step, preferring a registered forward
 * delegate, then the typed agent's methods, then the generic agent. Per-child rst and init flags
 * record what needs resetting and what must initialise next.
 */
using System;
using Behave.Runtime;

/// <summary>
/// All selector progress (idx0, the rst and init flags, ref12) lives in instance fields, so any
/// agents ticked through the same instance share that progress.
/// </summary>
public class BTAutomationT10 : Tree
{
  #region Forward and Reset Delegate Fields

  /// <summary>
  /// Override delegates, one trio per action ID. SetInitForward fills the AIF fields,
  /// SetTickForward fills the ATF fields and SetResetForward fills the ARF fields, all keyed by the
  /// same IDs. While a field is null, TickAgent and ResetAgent fall back to the
  /// BAAutomation_BLAutomation methods or to the generic agent, so assigning null restores the
  /// fallback.
  /// </summary>
  private TickForward  AIFClickOnLevelupWindow;
  private TickForward  ATFClickOnLevelupWindow;
  private ResetForward ARFClickOnLevelupWindow;
  private TickForward  AIFLevelupPlaying;
  private TickForward  ATFLevelupPlaying;
  private ResetForward ARFLevelupPlaying;
  private TickForward  AIFProfLevelupResolve;
  private TickForward  ATFProfLevelupResolve;
  private ResetForward ARFProfLevelupResolve;
  private TickForward  AIFQuicksave;
  private TickForward  ATFQuicksave;
  private ResetForward ARFQuicksave;
  private TickForward  AIFResolveCharOrderWidget;
  private TickForward  ATFResolveCharOrderWidget;
  private ResetForward ARFResolveCharOrderWidget;
  private TickForward  AIFResolveChestsUI;
  private TickForward  ATFResolveChestsUI;
  private ResetForward ARFResolveChestsUI;
  private TickForward  AIFResolveCollectionsWindow;
  private TickForward  ATFResolveCollectionsWindow;
  private ResetForward ARFResolveCollectionsWindow;
  private TickForward  AIFResolveDialogWindow;
  private TickForward  ATFResolveDialogWindow;
  private ResetForward ARFResolveDialogWindow;
  private TickForward  AIFResolveExchangeCollection;
  private TickForward  ATFResolveExchangeCollection;
  private ResetForward ARFResolveExchangeCollection;
  private TickForward  AIFResolveLockedBuildingInfoWindow;
  private TickForward  ATFResolveLockedBuildingInfoWindow;
  private ResetForward ARFResolveLockedBuildingInfoWindow;
  private TickForward  AIFResolveMauiChallengeWindow;
  private TickForward  ATFResolveMauiChallengeWindow;
  private ResetForward ARFResolveMauiChallengeWindow;
  private TickForward  AIFResolveNotEnoughResources;
  private TickForward  ATFResolveNotEnoughResources;
  private ResetForward ARFResolveNotEnoughResources;
  private TickForward  AIFResolveOfferWindow;
  private TickForward  ATFResolveOfferWindow;
  private ResetForward ARFResolveOfferWindow;
  private TickForward  AIFResolveOpenChestUI;
  private TickForward  ATFResolveOpenChestUI;
  private ResetForward ARFResolveOpenChestUI;
  private TickForward  AIFResolveStorageWindow;
  private TickForward  ATFResolveStorageWindow;
  private ResetForward ARFResolveStorageWindow;
  private TickForward  AIFResolveTradingWindow;
  private TickForward  ATFResolveTradingWindow;
  private ResetForward ARFResolveTradingWindow;

  #endregion


  #region Callstack Index and Restart Booleans

  /// <summary>
  /// Position of the root selector among its fourteen children, 0 to 13. Tick0 advances it after a
  /// child fails and Reset0 sets it back to 0. For example, if the first two children fail on
  /// successive ticks, idx0 is 2 and the third tick goes to Tick10.
  /// </summary>
  private Int32 idx0;
  /// <summary>
  /// Dirty flags. rst0 is set when the root is ticked, and rst1 to rst14 when the matching child is
  /// ticked. Each Reset method returns at once while its flag is false and clears the flag when
  /// done, so a reset reaches the agent only for parts ticked since the last reset, and resetting
  /// twice in a row does nothing the second time.
  /// </summary>
  private Boolean rst0;
  private Boolean rst1;
  private Boolean rst2;
  private Boolean rst3;
  private Boolean rst4;
  private Boolean rst5;
  private Boolean rst6;
  private Boolean rst7;
  private Boolean rst8;
  private Boolean rst9;
  private Boolean rst10;
  private Boolean rst11;
  private Boolean rst12;
  private Boolean rst13;
  private Boolean rst14;
  /// <summary>
  /// initN is true when child N's next TickAgent call must run the init step. It becomes false
  /// after a Running result and returns to true when the child is reset.
  /// </summary>
  private Boolean init1 = true;
  private Boolean init2 = true;
  private Boolean init3 = true;
  private Boolean init4 = true;
  private Boolean init5 = true;
  private Boolean init6 = true;
  private Boolean init7 = true;
  private Boolean init8 = true;
  private Boolean init9 = true;
  private Boolean init10 = true;
  private Boolean init11 = true;
  /// <summary>
  /// There is no init12, because child 12 is a reference tree that keeps its own progress between
  /// ticks.
  /// </summary>
  private Boolean init13 = true;
  private Boolean init14 = true;

  #endregion


  #region Reference Trees

  /// <summary>
  /// The single instance of the referenced tree, used as child 12. It is created with its
  /// parameterless constructor, keeps its own state between ticks, and is ticked and reset only
  /// through Tick12 and Reset12.
  /// </summary>
  private BTAutomationT8 ref12 = new BTAutomationT8();

  #endregion

  /// <summary>
  /// Main constructor. It initialises the runtime core, binds the action collection, sets the idle
  /// markers that Reset and TickAgent later restore, and hands the agent to the base tree. When
  /// reflectAgent is true, forward delegates are looked up on the agent.
  /// </summary>
  internal BTAutomationT10(IAgent agent, ICollection collection, Boolean reflectAgent) :
    base()
  {
    Core.Init();
    ActiveCollection = collection;
    // These starting values for ActiveContext, LastTicked, LastTickedAction, LastTickedDecorator
    // and ActiveID are the same values that Reset and TickAgent write back, so a change here must
    // be made there as well.
    ActiveContext = 22;
    LastTickedAction = LastTicked = ActiveID = 81;
    LastTickedDecorator = 82;
    // -1 matches none of the component IDs 0 to 14 that Tick0 and the child methods pass to
    // SetActiveComponent, so no child counts as active before the first tick.
    ActiveComponent = -1;
    // TickActive starts false, so a Reset before the first tick runs at once instead of being
    // deferred.
    TickInit = TickActive = false;
    base.Init(agent);

    // The constructor taking a BAAutomation_BLAutomation passes false, because for such an agent
    // TickAgent and ResetAgent already reach the typed Init, Tick and Reset methods directly
    // whenever no forward is set.
    if (reflectAgent) ReflectForwards(agent);
  } 

  /// <summary>
  /// Generic-agent form. It always reflects forwards from the agent, since TickAgent's typed branch
  /// does not apply unless the agent is a BAAutomation_BLAutomation.
  /// </summary>
  internal BTAutomationT10(IAgent agent, ICollection collection) : this(agent, collection, true) {} 

  /// <summary>
  /// Typed-agent form. It skips reflection and relies on the typed fallback in TickAgent and
  /// ResetAgent.
  /// </summary>
  internal BTAutomationT10(BAAutomation_BLAutomation agent, ICollection collection) :
    this((IAgent)agent, collection, false) {} 

  /// <summary>
  /// Minimal constructor. It only initialises the core, with no agent, collection or idle markers;
  /// ref12 is created through the same kind of constructor on BTAutomationT8.
  /// </summary>
  internal BTAutomationT10() : base()
  {
    Core.Init();
  }

  /// <summary>
  /// Reports the action enum whose members the case comments in TickAgent name, one member per
  /// numeric ID.
  /// </summary>
  public override Type LibraryActions
  {
    get { return typeof(BLAutomation.ActionType); }
  }

  /// <summary>
  /// Name shown for this tree; ToString returns the same text.
  /// </summary>
  public override String Name
  {
    get { return "Windows"; }
  } 
  
  public override String ToString()
  {
    return Name;
  }

  /// <summary>
  /// Records which child is running and exposes the reference tree only while child 12 is active.
  /// Every other ID, including 0 for the root, sets ActiveReferenceTree to null, so leaving child
  /// 12 drops the reference.
  /// </summary>
  private void SetActiveComponent(Int32 id)
  {
    ActiveComponent = id;

    switch(id)
    {
      case 12 :
        ActiveReferenceTree = ref12;
        break;
      default :
        ActiveReferenceTree = null;
        break;
    }
  }

  #region Instance- and Address-Tick and -Reset Methods

  /// <summary>
  /// Entry point for one tick. It publishes the agent and data for the length of the call, runs the
  /// root selector, clears them again, and then performs any reset requested during the tick. It
  /// returns the root's Success, Failure or Running.
  /// </summary>
  public override BehaveResult Tick(IAgent agent, Tree sender, Object data)
  {
    // Set before Tick0 so that a Reset arriving during the tick is deferred rather than clearing
    // state the tick is still using.
    TickActive = true;
    ActiveAgent = agent;
    ActiveData = data;
    // Time of this tick, taken from the runtime's Resources clock.
    LastTickTime = Resources.Time;

    BehaveResult result = Tick0(sender);

    // Cleared afterwards, so the agent and data are held only while a tick is in progress.
    ActiveData = null;
    ActiveAgent = null;
    TickActive = false;

    // Runs after TickActive is false, so this call takes the real reset path instead of deferring
    // again.
    if (ResetRequest) Reset(agent, sender, data);

    return result;
  }

  /// <summary>
  /// Resets the whole tree and restores the idle markers. If called while a tick is in progress, it
  /// only raises ResetRequest and returns; Tick then performs the reset after Tick0 has returned.
  /// </summary>
  public override void Reset(IAgent agent, Tree sender, Object data)
  {
    if (TickActive)
    {
      ResetRequest = true;
      return;
    }
    else ResetRequest = false;

    // The agent and data are set only for the length of Reset0, which passes sender on to every
    // child reset and to ref12.
    ActiveAgent = agent;
    ActiveData = data;
    Reset0(sender);
    ActiveData = null;
    ActiveAgent = null;
    // Same idle markers as the constructor, so after a reset the tree reports nothing as last
    // ticked.
    LastTickedAction = LastTicked = 81;
    LastTickedDecorator = 82;
    ActiveContext = 22;
  }

  /// <summary>
  /// Dispatches one action ID for a child. With init true it first runs the init step, and a
  /// Failure there ends the call with Failure without ticking; any other init result is overwritten
  /// by the tick step. Each step uses a registered forward delegate if present, else the typed
  /// BAAutomation_BLAutomation method, else, for the tick step only, the generic agent's Tick. An
  /// unknown ID is logged and returns Failure.
  /// </summary>
  public override BehaveResult TickAgent(Int32 id, Boolean init, Tree sender, String stringParameter,
    Single floatParameter)
  {
    // Success is the default. If init is requested but there is neither a forward nor a typed
    // agent, init counts as passed and the tick step still runs.
    BehaveResult result = BehaveResult.Success;
    // Published for the length of the call so that forwards and agent methods can read which
    // action and parameters are active; all three are cleared at the end.
    ActiveID = id;
    TickInit = init;
    ActiveStringParameter = stringParameter;
    ActiveFloatParameter = floatParameter;

    switch(id)
    {
      // Worked case: on a typed agent with no forwards, a first tick with init true calls
      // InitClickOnLevelupWindowAction and then TickClickOnLevelupWindowAction, whose result is
      // returned. Later ticks pass init false and reach only the tick call. Every other case
      // follows this pattern with its own delegates and methods.
      case 35 : // BLAutomation.ActionType.ClickOnLevelupWindowAction (ActionType)
        if (init)
        {
          if (AIFClickOnLevelupWindow != null)
            result = AIFClickOnLevelupWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitClickOnLevelupWindowAction(sender);

          // Leaving the switch here skips the tick step, and result still holds Failure.
          if (result == BehaveResult.Failure) break;
        }

        // Runs whether init was skipped or returned Success or Running; only the tick result
        // decides what the caller sees.
        if (ATFClickOnLevelupWindow != null)
          result = ATFClickOnLevelupWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickClickOnLevelupWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      case 47 : // BLAutomation.ActionType.LevelupPlayingAction (ActionType)
        if (init)
        {
          if (AIFLevelupPlaying != null)
            result = AIFLevelupPlaying(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitLevelupPlayingAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFLevelupPlaying != null)
          result = ATFLevelupPlaying(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickLevelupPlayingAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick4 sends to sender.TickAgent.
      case 52 : // BLAutomation.ActionType.ProfLevelupResolveAction (ActionType)
        if (init)
        {
          if (AIFProfLevelupResolve != null)
            result = AIFProfLevelupResolve(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitProfLevelupResolveAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFProfLevelupResolve != null)
          result = ATFProfLevelupResolve(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickProfLevelupResolveAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // No child method in this class passes 35, 47 or 53, so those three cases run only when
      // another caller asks this tree for them.
      case 53 : // BLAutomation.ActionType.QuicksaveAction (ActionType)
        if (init)
        {
          if (AIFQuicksave != null)
            result = AIFQuicksave(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitQuicksaveAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFQuicksave != null)
          result = ATFQuicksave(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickQuicksaveAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick9 sends, from slot 12 of the selector.
      case 57 : // BLAutomation.ActionType.ResolveCharOrderWidgetAction (ActionType)
        if (init)
        {
          if (AIFResolveCharOrderWidget != null)
            result = AIFResolveCharOrderWidget(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveCharOrderWidgetAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveCharOrderWidget != null)
          result = ATFResolveCharOrderWidget(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveCharOrderWidgetAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick11 sends, from slot 7 of the selector.
      case 58 : // BLAutomation.ActionType.ResolveChestsUIAction (ActionType)
        if (init)
        {
          if (AIFResolveChestsUI != null)
            result = AIFResolveChestsUI(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveChestsUIAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveChestsUI != null)
          result = ATFResolveChestsUI(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveChestsUIAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick13 sends from the last slot, so its failure ends the selector.
      case 59 : // BLAutomation.ActionType.ResolveCollectionsWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveCollectionsWindow != null)
            result = AIFResolveCollectionsWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveCollectionsWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveCollectionsWindow != null)
          result = ATFResolveCollectionsWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveCollectionsWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick2 sends, from slot 9 of the selector.
      case 60 : // BLAutomation.ActionType.ResolveDialogWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveDialogWindow != null)
            result = AIFResolveDialogWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveDialogWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveDialogWindow != null)
          result = ATFResolveDialogWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveDialogWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick8 sends, from slot 4 of the selector.
      case 61 : // BLAutomation.ActionType.ResolveExchangeCollectionAction (ActionType)
        if (init)
        {
          if (AIFResolveExchangeCollection != null)
            result = AIFResolveExchangeCollection(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveExchangeCollectionAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveExchangeCollection != null)
          result = ATFResolveExchangeCollection(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveExchangeCollectionAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick10 sends, from slot 2 of the selector.
      case 62 : // BLAutomation.ActionType.ResolveLockedBuildingInfoWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveLockedBuildingInfoWindow != null)
            result = AIFResolveLockedBuildingInfoWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveLockedBuildingInfoWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveLockedBuildingInfoWindow != null)
          result = ATFResolveLockedBuildingInfoWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
            TickResolveLockedBuildingInfoWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick14 sends, from slot 10 of the selector.
      case 63 : // BLAutomation.ActionType.ResolveMauiChallengeWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveMauiChallengeWindow != null)
            result = AIFResolveMauiChallengeWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveMauiChallengeWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveMauiChallengeWindow != null)
          result = ATFResolveMauiChallengeWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
            TickResolveMauiChallengeWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick6 sends from slot 0, so it is the first action tried in every fresh run.
      case 64 : // BLAutomation.ActionType.ResolveNotEnoughResourcesAction (ActionType)
        if (init)
        {
          if (AIFResolveNotEnoughResources != null)
            result = AIFResolveNotEnoughResources(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveNotEnoughResourcesAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveNotEnoughResources != null)
          result = ATFResolveNotEnoughResources(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
            TickResolveNotEnoughResourcesAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick1 sends, from slot 8 of the selector.
      case 65 : // BLAutomation.ActionType.ResolveOfferWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveOfferWindow != null)
            result = AIFResolveOfferWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveOfferWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveOfferWindow != null)
          result = ATFResolveOfferWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveOfferWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick3 sends, from slot 6 of the selector.
      case 66 : // BLAutomation.ActionType.ResolveOpenChestUIAction (ActionType)
        if (init)
        {
          if (AIFResolveOpenChestUI != null)
            result = AIFResolveOpenChestUI(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveOpenChestUIAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveOpenChestUI != null)
          result = ATFResolveOpenChestUI(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveOpenChestUIAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick5 sends, from slot 5 of the selector.
      case 67 : // BLAutomation.ActionType.ResolveStorageWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveStorageWindow != null)
            result = AIFResolveStorageWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveStorageWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveStorageWindow != null)
          result = ATFResolveStorageWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveStorageWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // The ID that Tick7 sends, from slot 3 of the selector.
      case 68 : // BLAutomation.ActionType.ResolveTradingWindowAction (ActionType)
        if (init)
        {
          if (AIFResolveTradingWindow != null)
            result = AIFResolveTradingWindow(sender);
          else if (sender.ActiveAgent is BAAutomation_BLAutomation)
            result = ((BAAutomation_BLAutomation)sender.ActiveAgent).
              InitResolveTradingWindowAction(sender);

          if (result == BehaveResult.Failure) break;
        }

        if (ATFResolveTradingWindow != null)
          result = ATFResolveTradingWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          result = ((BAAutomation_BLAutomation)sender.ActiveAgent).TickResolveTradingWindowAction(sender);
        else
          result = sender.ActiveAgent.Tick(sender);

        break;
      // Any ID outside the sixteen handled above is logged and fails, so a mismatched ID in a
      // child method shows up as a logged Failure rather than a silent success.
      default :
        Resources.LogError("Tree evaluation error: Invalid ID: " + id);
        result = BehaveResult.Failure;
        break;
    }

    // Restores the idle values the constructor set, so ActiveID no longer names the finished
    // action once the dispatch is over.
    ActiveID = 81;
    ActiveStringParameter = String.Empty;
    ActiveFloatParameter = 0;

    return result;
  }

  /// <summary>
  /// Reset counterpart of TickAgent. For the given ID it calls the reset forward, else the typed
  /// Reset method, else the generic agent's Reset. It returns nothing, so a reset cannot report
  /// failure, and an unknown ID is only logged.
  /// </summary>
  public override void ResetAgent(Int32 id, Tree sender, String stringParameter, Single floatParameter)
  {
    ActiveID = id;
    ActiveStringParameter = stringParameter;
    ActiveFloatParameter = floatParameter;

    switch(id)
    {
      // There is no init step on this path; the ID and parameters are published and cleared
      // exactly as in TickAgent.
      case 35 : // BLAutomation.ActionType.ClickOnLevelupWindowAction (ActionType)
        if (ARFClickOnLevelupWindow != null)
          ARFClickOnLevelupWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetClickOnLevelupWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 47 : // BLAutomation.ActionType.LevelupPlayingAction (ActionType)
        if (ARFLevelupPlaying != null)
          ARFLevelupPlaying(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetLevelupPlayingAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 52 : // BLAutomation.ActionType.ProfLevelupResolveAction (ActionType)
        if (ARFProfLevelupResolve != null)
          ARFProfLevelupResolve(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetProfLevelupResolveAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 53 : // BLAutomation.ActionType.QuicksaveAction (ActionType)
        if (ARFQuicksave != null)
          ARFQuicksave(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetQuicksaveAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 57 : // BLAutomation.ActionType.ResolveCharOrderWidgetAction (ActionType)
        if (ARFResolveCharOrderWidget != null)
          ARFResolveCharOrderWidget(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveCharOrderWidgetAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 58 : // BLAutomation.ActionType.ResolveChestsUIAction (ActionType)
        if (ARFResolveChestsUI != null)
          ARFResolveChestsUI(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveChestsUIAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 59 : // BLAutomation.ActionType.ResolveCollectionsWindowAction (ActionType)
        if (ARFResolveCollectionsWindow != null)
          ARFResolveCollectionsWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveCollectionsWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 60 : // BLAutomation.ActionType.ResolveDialogWindowAction (ActionType)
        if (ARFResolveDialogWindow != null)
          ARFResolveDialogWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveDialogWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 61 : // BLAutomation.ActionType.ResolveExchangeCollectionAction (ActionType)
        if (ARFResolveExchangeCollection != null)
          ARFResolveExchangeCollection(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveExchangeCollectionAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 62 : // BLAutomation.ActionType.ResolveLockedBuildingInfoWindowAction (ActionType)
        if (ARFResolveLockedBuildingInfoWindow != null)
          ARFResolveLockedBuildingInfoWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveLockedBuildingInfoWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 63 : // BLAutomation.ActionType.ResolveMauiChallengeWindowAction (ActionType)
        if (ARFResolveMauiChallengeWindow != null)
          ARFResolveMauiChallengeWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveMauiChallengeWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 64 : // BLAutomation.ActionType.ResolveNotEnoughResourcesAction (ActionType)
        if (ARFResolveNotEnoughResources != null)
          ARFResolveNotEnoughResources(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveNotEnoughResourcesAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 65 : // BLAutomation.ActionType.ResolveOfferWindowAction (ActionType)
        if (ARFResolveOfferWindow != null)
          ARFResolveOfferWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveOfferWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 66 : // BLAutomation.ActionType.ResolveOpenChestUIAction (ActionType)
        if (ARFResolveOpenChestUI != null)
          ARFResolveOpenChestUI(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveOpenChestUIAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 67 : // BLAutomation.ActionType.ResolveStorageWindowAction (ActionType)
        if (ARFResolveStorageWindow != null)
          ARFResolveStorageWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveStorageWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      case 68 : // BLAutomation.ActionType.ResolveTradingWindowAction (ActionType)
        if (ARFResolveTradingWindow != null)
          ARFResolveTradingWindow(sender);
        else if (sender.ActiveAgent is BAAutomation_BLAutomation)
          ((BAAutomation_BLAutomation)sender.ActiveAgent).
            ResetResolveTradingWindowAction(sender);
        else
          sender.ActiveAgent.Reset(sender);

        break;
      // Logged but otherwise ignored, since a reset has no result to fail.
      default :
        Resources.LogError("Tree evaluation error: Invalid ID: " + id);
        break;
    }

    ActiveID = 81;
    ActiveStringParameter = String.Empty;
    ActiveFloatParameter = 0;
  }

  #endregion


  #region Forward and Reset Method Relays

  /// <summary>
  /// Registers or clears the init forward for one action ID. It returns true when the ID belongs to
  /// this tree, and false otherwise with every field untouched. Passing null restores the fallback
  /// to the typed agent's Init method.
  /// </summary>
  public override Boolean SetInitForward(Int32 id, TickForward forward)
  {
    switch(id)
    {
      case 35 : // BLAutomation.ActionType.ClickOnLevelupWindowAction (ActionType)
        AIFClickOnLevelupWindow = forward;
        break;
      case 47 : // BLAutomation.ActionType.LevelupPlayingAction (ActionType)
        AIFLevelupPlaying = forward;
        break;
      case 52 : // BLAutomation.ActionType.ProfLevelupResolveAction (ActionType)
        AIFProfLevelupResolve = forward;
        break;
      case 53 : // BLAutomation.ActionType.QuicksaveAction (ActionType)
        AIFQuicksave = forward;
        break;
      case 57 : // BLAutomation.ActionType.ResolveCharOrderWidgetAction (ActionType)
        AIFResolveCharOrderWidget = forward;
        break;
      case 58 : // BLAutomation.ActionType.ResolveChestsUIAction (ActionType)
        AIFResolveChestsUI = forward;
        break;
      case 59 : // BLAutomation.ActionType.ResolveCollectionsWindowAction (ActionType)
        AIFResolveCollectionsWindow = forward;
        break;
      case 60 : // BLAutomation.ActionType.ResolveDialogWindowAction (ActionType)
        AIFResolveDialogWindow = forward;
        break;
      case 61 : // BLAutomation.ActionType.ResolveExchangeCollectionAction (ActionType)
        AIFResolveExchangeCollection = forward;
        break;
      case 62 : // BLAutomation.ActionType.ResolveLockedBuildingInfoWindowAction (ActionType)
        AIFResolveLockedBuildingInfoWindow = forward;
        break;
      case 63 : // BLAutomation.ActionType.ResolveMauiChallengeWindowAction (ActionType)
        AIFResolveMauiChallengeWindow = forward;
        break;
      case 64 : // BLAutomation.ActionType.ResolveNotEnoughResourcesAction (ActionType)
        AIFResolveNotEnoughResources = forward;
        break;
      case 65 : // BLAutomation.ActionType.ResolveOfferWindowAction (ActionType)
        AIFResolveOfferWindow = forward;
        break;
      case 66 : // BLAutomation.ActionType.ResolveOpenChestUIAction (ActionType)
        AIFResolveOpenChestUI = forward;
        break;
      case 67 : // BLAutomation.ActionType.ResolveStorageWindowAction (ActionType)
        AIFResolveStorageWindow = forward;
        break;
      case 68 : // BLAutomation.ActionType.ResolveTradingWindowAction (ActionType)
        AIFResolveTradingWindow = forward;
        break;
      default :
        return false;
    }

    return true;
  }

  /// <summary>
  /// Same as SetInitForward, but for the tick step. A registered tick forward takes precedence over
  /// both the typed method and the generic agent's Tick.
  /// </summary>
  public override Boolean SetTickForward(Int32 id, TickForward forward)
  {
    switch(id)
    {
      case 35 : // BLAutomation.ActionType.ClickOnLevelupWindowAction (ActionType)
        ATFClickOnLevelupWindow = forward;
        break;
      case 47 : // BLAutomation.ActionType.LevelupPlayingAction (ActionType)
        ATFLevelupPlaying = forward;
        break;
      case 52 : // BLAutomation.ActionType.ProfLevelupResolveAction (ActionType)
        ATFProfLevelupResolve = forward;
        break;
      case 53 : // BLAutomation.ActionType.QuicksaveAction (ActionType)
        ATFQuicksave = forward;
        break;
      case 57 : // BLAutomation.ActionType.ResolveCharOrderWidgetAction (ActionType)
        ATFResolveCharOrderWidget = forward;
        break;
      case 58 : // BLAutomation.ActionType.ResolveChestsUIAction (ActionType)
        ATFResolveChestsUI = forward;
        break;
      case 59 : // BLAutomation.ActionType.ResolveCollectionsWindowAction (ActionType)
        ATFResolveCollectionsWindow = forward;
        break;
      case 60 : // BLAutomation.ActionType.ResolveDialogWindowAction (ActionType)
        ATFResolveDialogWindow = forward;
        break;
      case 61 : // BLAutomation.ActionType.ResolveExchangeCollectionAction (ActionType)
        ATFResolveExchangeCollection = forward;
        break;
      case 62 : // BLAutomation.ActionType.ResolveLockedBuildingInfoWindowAction (ActionType)
        ATFResolveLockedBuildingInfoWindow = forward;
        break;
      case 63 : // BLAutomation.ActionType.ResolveMauiChallengeWindowAction (ActionType)
        ATFResolveMauiChallengeWindow = forward;
        break;
      case 64 : // BLAutomation.ActionType.ResolveNotEnoughResourcesAction (ActionType)
        ATFResolveNotEnoughResources = forward;
        break;
      case 65 : // BLAutomation.ActionType.ResolveOfferWindowAction (ActionType)
        ATFResolveOfferWindow = forward;
        break;
      case 66 : // BLAutomation.ActionType.ResolveOpenChestUIAction (ActionType)
        ATFResolveOpenChestUI = forward;
        break;
      case 67 : // BLAutomation.ActionType.ResolveStorageWindowAction (ActionType)
        ATFResolveStorageWindow = forward;
        break;
      case 68 : // BLAutomation.ActionType.ResolveTradingWindowAction (ActionType)
        ATFResolveTradingWindow = forward;
        break;
      default :
        return false;
    }

    return true;
  }

  /// <summary>
  /// Same as SetInitForward, but for the reset step that ResetAgent consults.
  /// </summary>
  public override Boolean SetResetForward(Int32 id, ResetForward forward)
  {
    switch(id)
    {
      case 35 : // BLAutomation.ActionType.ClickOnLevelupWindowAction (ActionType)
        ARFClickOnLevelupWindow = forward;
        break;
      case 47 : // BLAutomation.ActionType.LevelupPlayingAction (ActionType)
        ARFLevelupPlaying = forward;
        break;
      case 52 : // BLAutomation.ActionType.ProfLevelupResolveAction (ActionType)
        ARFProfLevelupResolve = forward;
        break;
      case 53 : // BLAutomation.ActionType.QuicksaveAction (ActionType)
        ARFQuicksave = forward;
        break;
      case 57 : // BLAutomation.ActionType.ResolveCharOrderWidgetAction (ActionType)
        ARFResolveCharOrderWidget = forward;
        break;
      case 58 : // BLAutomation.ActionType.ResolveChestsUIAction (ActionType)
        ARFResolveChestsUI = forward;
        break;
      case 59 : // BLAutomation.ActionType.ResolveCollectionsWindowAction (ActionType)
        ARFResolveCollectionsWindow = forward;
        break;
      case 60 : // BLAutomation.ActionType.ResolveDialogWindowAction (ActionType)
        ARFResolveDialogWindow = forward;
        break;
      case 61 : // BLAutomation.ActionType.ResolveExchangeCollectionAction (ActionType)
        ARFResolveExchangeCollection = forward;
        break;
      case 62 : // BLAutomation.ActionType.ResolveLockedBuildingInfoWindowAction (ActionType)
        ARFResolveLockedBuildingInfoWindow = forward;
        break;
      case 63 : // BLAutomation.ActionType.ResolveMauiChallengeWindowAction (ActionType)
        ARFResolveMauiChallengeWindow = forward;
        break;
      case 64 : // BLAutomation.ActionType.ResolveNotEnoughResourcesAction (ActionType)
        ARFResolveNotEnoughResources = forward;
        break;
      case 65 : // BLAutomation.ActionType.ResolveOfferWindowAction (ActionType)
        ARFResolveOfferWindow = forward;
        break;
      case 66 : // BLAutomation.ActionType.ResolveOpenChestUIAction (ActionType)
        ARFResolveOpenChestUI = forward;
        break;
      case 67 : // BLAutomation.ActionType.ResolveStorageWindowAction (ActionType)
        ARFResolveStorageWindow = forward;
        break;
      case 68 : // BLAutomation.ActionType.ResolveTradingWindowAction (ActionType)
        ARFResolveTradingWindow = forward;
        break;
      default :
        return false;
    }

    return true;
  }

  /// <summary>
  /// Binds forwards for all sixteen actions from target by pairing each ID with its action name
  /// through the base-class overload. A null target leaves every current forward unchanged.
  /// </summary>
  public override void ReflectForwards(Object target)
  {
    if (target == null) return;

    // These ID and name pairs must agree with the case labels in TickAgent, ResetAgent and the
    // Set*Forward methods, since each pair describes one action.
    ReflectForwards(target, 35, "ClickOnLevelupWindowAction");
    ReflectForwards(target, 47, "LevelupPlayingAction");
    ReflectForwards(target, 52, "ProfLevelupResolveAction");
    ReflectForwards(target, 53, "QuicksaveAction");
    ReflectForwards(target, 57, "ResolveCharOrderWidgetAction");
    ReflectForwards(target, 58, "ResolveChestsUIAction");
    ReflectForwards(target, 59, "ResolveCollectionsWindowAction");
    ReflectForwards(target, 60, "ResolveDialogWindowAction");
    ReflectForwards(target, 61, "ResolveExchangeCollectionAction");
    ReflectForwards(target, 62, "ResolveLockedBuildingInfoWindowAction");
    ReflectForwards(target, 63, "ResolveMauiChallengeWindowAction");
    ReflectForwards(target, 64, "ResolveNotEnoughResourcesAction");
    ReflectForwards(target, 65, "ResolveOfferWindowAction");
    ReflectForwards(target, 66, "ResolveOpenChestUIAction");
    ReflectForwards(target, 67, "ResolveStorageWindowAction");
    ReflectForwards(target, 68, "ResolveTradingWindowAction");
  }

  #endregion


  #region Instantiated Tree (Callstack)

  /// <summary>
  /// Root selector. Each call ticks only the child at idx0. Success resets the selector and returns
  /// Success. Failure moves idx0 on and returns Running, so the next child is tried on the next
  /// tick, not in this one. Running keeps idx0 so the same child resumes. Example: children 0 and 1
  /// fail, then child 2 runs for two ticks and succeeds; the five ticks return Running, Running,
  /// Running, Running, Success.
  /// </summary>
  private BehaveResult Tick0(Tree sender)
  {
    // Marks the root dirty. Without it Reset0 would return at once and leave idx0 and the children
    // unreset.
    rst0 = true;
    // Component 0 stands for the root itself, and it clears any reference tree left active by
    // child 12.
    SetActiveComponent(0);

    // Order of children: ID 64, the BTAutomationT8 reference tree, then IDs 62, 68, 61, 67, 66,
    // 58, 65, 60, 63, 52, 57 and 59. Reset0 resets them in the same order.
    switch(idx0)
    {
      case 0 : switch(Tick6(sender))
      {
        // When the last child fails, idx0 becomes 14, which ends the run: everything is reset and
        // Failure is returned on that same tick rather than one tick later.
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        // Reset0 also calls the reset of the child that just succeeded, but that child has already
        // cleared its own rst flag, so its agent is not reset twice.
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        // Running, or any other value, keeps idx0, so the same child is ticked again next time.
        default: return BehaveResult.Running;
      }
      // Slot 1 is the reference tree. Its results drive idx0 in the same way as an action's
      // results.
      case 1 : switch(Tick12(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 2 : switch(Tick10(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 3 : switch(Tick7(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 4 : switch(Tick8(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 5 : switch(Tick5(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 6 : switch(Tick3(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 7 : switch(Tick11(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 8 : switch(Tick1(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 9 : switch(Tick2(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 10 : switch(Tick14(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 11 : switch(Tick4(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      case 12 : switch(Tick9(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      // Last child. A Failure here takes idx0 to 14 and ends the selector with Failure.
      case 13 : switch(Tick13(sender))
      {
        case BehaveResult.Failure: idx0++; if (idx0 >= 14) { Reset0(sender); return BehaveResult.Failure; } return BehaveResult.Running;
        case BehaveResult.Success: Reset0(sender); return BehaveResult.Success;
        default: return BehaveResult.Running;
      }
      // Guard for an idx0 outside 0 to 13: the selector is reset to its first child and reports
      // Failure.
      default : Reset0(sender); return BehaveResult.Failure;
    }
  }

  /// <summary>
  /// Puts the selector back at its first child and resets every child in selection order. It is
  /// skipped entirely unless the root was ticked since the last reset, and each child reset is
  /// skipped unless that child was ticked, so only children visited since their last reset reach
  /// ResetAgent or ref12.Reset.
  /// </summary>
  private void Reset0(Tree sender)
  {
    if (!rst0) return;

    idx0 = 0;

    // Each call here checks its own rst flag, so calling the children that were never reached this
    // run costs only a flag test.
    Reset6(sender);
    Reset12(sender);
    Reset10(sender);
    Reset7(sender);
    Reset8(sender);
    Reset5(sender);
    Reset3(sender);
    Reset11(sender);
    Reset1(sender);
    Reset2(sender);
    Reset14(sender);
    Reset4(sender);
    Reset9(sender);
    Reset13(sender);

    // Cleared last, after every child has been reset.
    rst0 = false;
  }

  #endregion


  #region Instantiated Trees (Singletons)

  #region Singleton: ID[65] ResolveOfferWindow

  /// <summary>
  /// Child for action ID 65, at slot 8. It sends the ID through sender.TickAgent with init1 and no
  /// string or float parameter, and records the ID as the last ticked action on sender. Success or
  /// Failure resets the child and is passed up; any other result keeps the child running and turns
  /// off the init step for later ticks.
  /// </summary>
  private BehaveResult Tick1(Tree sender)
  {
    // Set first, so that Reset0 reaches this child's agent even while the action is still running.
    rst1 = true;
    SetActiveComponent(1);

    // The call goes to sender, not to this tree. When this tree is ticked directly, sender is the
    // value passed to Tick, and that tree's TickAgent and forwards handle the ID.
    BehaveResult result = sender.TickAgent(65, init1, sender, String.Empty, 0);
    // Written on sender on every tick, including when the result is Running.
    sender.LastTickedAction = sender.LastTicked = 65;

    switch(result)
    {
      case BehaveResult.Success :
        Reset1(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset1(sender);
        return BehaveResult.Failure;
      // Example: the first call, with init1 true, returns Running, so init1 becomes false and the
      // second call only ticks. When that call returns Success, Reset1 sets init1 back to true for
      // the next run.
      default : 
        init1 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets child 1 once. It makes the next tick run the init step again and tells sender, through
  /// ResetAgent, to reset action 65.
  /// </summary>
  private void Reset1(Tree sender)
  {
    // Nothing to do unless Tick1 ran since the last reset, so ResetAgent is never called for an
    // action that did not start.
    if (!rst1) return;
    init1 = true;
    sender.ResetAgent(65, sender, String.Empty, 0);
    // Cleared after ResetAgent, so a second reset in a row returns early.
    rst1 = false;
  }

  #endregion

  #region Singleton: ID[60] ResolveDialogWindow

  /// <summary>
  /// Child for ID 60 at slot 9, reached only after slot 8 (Tick1, ID 65) has failed. It follows the
  /// same tick and reset pattern as Tick1.
  /// </summary>
  private BehaveResult Tick2(Tree sender)
  {
    rst2 = true;
    SetActiveComponent(2);

    BehaveResult result = sender.TickAgent(60, init2, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 60;

    switch(result)
    {
      case BehaveResult.Success :
        Reset2(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset2(sender);
        return BehaveResult.Failure;
      default : 
        // Because init2 stays false until Reset2, the init step for action 60 runs once per run,
        // however many ticks return Running.
        init2 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset2(Tree sender)
  {
    if (!rst2) return;
    init2 = true;
    sender.ResetAgent(60, sender, String.Empty, 0);
    rst2 = false;
  }

  #endregion

  #region Singleton: ID[66] ResolveOpenChestUI

  /// <summary>
  /// Child for ID 66 at slot 6, reached after Tick5 (ID 67) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick3(Tree sender)
  {
    rst3 = true;
    SetActiveComponent(3);

    BehaveResult result = sender.TickAgent(66, init3, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 66;

    switch(result)
    {
      case BehaveResult.Success :
        Reset3(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset3(sender);
        return BehaveResult.Failure;
      default : 
        init3 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Called from Tick3 when the action ends and from Reset0, where it is seventh in line.
  /// </summary>
  private void Reset3(Tree sender)
  {
    if (!rst3) return;
    init3 = true;
    sender.ResetAgent(66, sender, String.Empty, 0);
    rst3 = false;
  }

  #endregion

  #region Singleton: ID[52] ProfLevelupResolve

  /// <summary>
  /// Child for ID 52 at slot 11, reached after Tick14 (ID 63) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick4(Tree sender)
  {
    rst4 = true;
    SetActiveComponent(4);

    BehaveResult result = sender.TickAgent(52, init4, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 52;

    switch(result)
    {
      case BehaveResult.Success :
        Reset4(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset4(sender);
        return BehaveResult.Failure;
      default : 
        init4 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset4(Tree sender)
  {
    if (!rst4) return;
    init4 = true;
    sender.ResetAgent(52, sender, String.Empty, 0);
    rst4 = false;
  }

  #endregion

  #region Singleton: ID[67] ResolveStorageWindow

  /// <summary>
  /// Child for ID 67 at slot 5, reached after Tick8 (ID 61) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick5(Tree sender)
  {
    rst5 = true;
    SetActiveComponent(5);

    BehaveResult result = sender.TickAgent(67, init5, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 67;

    switch(result)
    {
      case BehaveResult.Success :
        Reset5(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset5(sender);
        return BehaveResult.Failure;
      default : 
        init5 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset5(Tree sender)
  {
    if (!rst5) return;
    init5 = true;
    sender.ResetAgent(67, sender, String.Empty, 0);
    rst5 = false;
  }

  #endregion

  #region Singleton: ID[64] ResolveNotEnoughResources

  /// <summary>
  /// Child for ID 64 at slot 0, so every fresh run of the selector starts with this action. Same
  /// pattern as Tick1.
  /// </summary>
  private BehaveResult Tick6(Tree sender)
  {
    rst6 = true;
    SetActiveComponent(6);

    BehaveResult result = sender.TickAgent(64, init6, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 64;

    switch(result)
    {
      case BehaveResult.Success :
        Reset6(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset6(sender);
        return BehaveResult.Failure;
      default : 
        init6 = false;
        // init6 stays false until Reset6, so the init step for action 64 runs only once while the
        // action keeps returning Running.
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// First reset called by Reset0, matching this child's first place in the selection order.
  /// </summary>
  private void Reset6(Tree sender)
  {
    if (!rst6) return;
    init6 = true;
    sender.ResetAgent(64, sender, String.Empty, 0);
    rst6 = false;
  }

  #endregion

  #region Singleton: ID[68] ResolveTradingWindow

  /// <summary>
  /// Child for ID 68 at slot 3, reached after Tick10 (ID 62) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick7(Tree sender)
  {
    rst7 = true;
    SetActiveComponent(7);

    BehaveResult result = sender.TickAgent(68, init7, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 68;

    switch(result)
    {
      case BehaveResult.Success :
        Reset7(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset7(sender);
        return BehaveResult.Failure;
      default : 
        init7 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset7(Tree sender)
  {
    if (!rst7) return;
    init7 = true;
    sender.ResetAgent(68, sender, String.Empty, 0);
    rst7 = false;
  }

  #endregion

  #region Singleton: ID[61] ResolveExchangeCollection

  /// <summary>
  /// Child for ID 61 at slot 4, reached after Tick7 (ID 68) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick8(Tree sender)
  {
    rst8 = true;
    SetActiveComponent(8);

    BehaveResult result = sender.TickAgent(61, init8, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 61;

    switch(result)
    {
      case BehaveResult.Success :
        Reset8(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset8(sender);
        return BehaveResult.Failure;
      default : 
        init8 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset8(Tree sender)
  {
    if (!rst8) return;
    init8 = true;
    sender.ResetAgent(61, sender, String.Empty, 0);
    rst8 = false;
  }

  #endregion

  #region Singleton: ID[57] ResolveCharOrderWidget

  /// <summary>
  /// Child for ID 57 at slot 12, reached after Tick4 (ID 52) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick9(Tree sender)
  {
    rst9 = true;
    SetActiveComponent(9);

    BehaveResult result = sender.TickAgent(57, init9, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 57;

    switch(result)
    {
      case BehaveResult.Success :
        Reset9(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset9(sender);
        return BehaveResult.Failure;
      default : 
        init9 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset9(Tree sender)
  {
    if (!rst9) return;
    init9 = true;
    sender.ResetAgent(57, sender, String.Empty, 0);
    rst9 = false;
  }

  #endregion

  #region Singleton: ID[62] ResolveLockedBuildingInfoWindow

  /// <summary>
  /// Child for ID 62 at slot 2, reached after the reference tree in slot 1 has failed. Same pattern
  /// as Tick1.
  /// </summary>
  private BehaveResult Tick10(Tree sender)
  {
    rst10 = true;
    SetActiveComponent(10);

    BehaveResult result = sender.TickAgent(62, init10, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 62;

    switch(result)
    {
      case BehaveResult.Success :
        Reset10(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset10(sender);
        return BehaveResult.Failure;
      default : 
        init10 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset10(Tree sender)
  {
    if (!rst10) return;
    init10 = true;
    sender.ResetAgent(62, sender, String.Empty, 0);
    rst10 = false;
  }

  #endregion

  #region Singleton: ID[58] ResolveChestsUI

  /// <summary>
  /// Child for ID 58 at slot 7, reached after Tick3 (ID 66) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick11(Tree sender)
  {
    rst11 = true;
    SetActiveComponent(11);

    BehaveResult result = sender.TickAgent(58, init11, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 58;

    switch(result)
    {
      case BehaveResult.Success :
        Reset11(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset11(sender);
        return BehaveResult.Failure;
      default : 
        init11 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset11(Tree sender)
  {
    if (!rst11) return;
    init11 = true;
    sender.ResetAgent(58, sender, String.Empty, 0);
    rst11 = false;
  }

  #endregion

  #region Reference Tree: RefID[8] BTAutomationT8

  /// <summary>
  /// Child at slot 1 that runs the BTAutomationT8 tree as a subtree. It passes along sender
  /// together with sender's current agent and data, so the referenced tree receives the same
  /// sender. Success and Failure reset it; Running leaves it partway through for the next tick.
  /// </summary>
  private BehaveResult Tick12(Tree sender)
  {
    rst12 = true;
    SetActiveComponent(12);

    switch(ref12.Tick(sender.ActiveAgent, sender, sender.ActiveData))
    {
      case BehaveResult.Success :
        Reset12(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset12(sender);
        return BehaveResult.Failure;
      // No init flag is kept here, because ref12 carries its own progress between ticks.
      default : 
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Resets the referenced tree with sender's agent and data, but only if Tick12 ran since the last
  /// reset.
  /// </summary>
  private void Reset12(Tree sender)
  {
    if (!rst12) return;
    ref12.Reset(sender.ActiveAgent, sender, sender.ActiveData);
    rst12 = false;
  }

  #endregion

  #region Singleton: ID[59] ResolveCollectionsWindow

  /// <summary>
  /// Child for ID 59 at slot 13, the last one tried. Its Failure makes Tick0 report Failure for the
  /// whole selector.
  /// </summary>
  private BehaveResult Tick13(Tree sender)
  {
    rst13 = true;
    SetActiveComponent(13);

    BehaveResult result = sender.TickAgent(59, init13, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 59;

    switch(result)
    {
      case BehaveResult.Success :
        Reset13(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset13(sender);
        return BehaveResult.Failure;
      default : 
        init13 = false;
        return BehaveResult.Running;
    }
  }

  private void Reset13(Tree sender)
  {
    if (!rst13) return;
    init13 = true;
    sender.ResetAgent(59, sender, String.Empty, 0);
    rst13 = false;
  }

  #endregion

  #region Singleton: ID[63] ResolveMauiChallengeWindow

  /// <summary>
  /// Child for ID 63 at slot 10, reached after Tick2 (ID 60) has failed. Same pattern as Tick1.
  /// </summary>
  private BehaveResult Tick14(Tree sender)
  {
    rst14 = true;
    SetActiveComponent(14);

    BehaveResult result = sender.TickAgent(63, init14, sender, String.Empty, 0);
    sender.LastTickedAction = sender.LastTicked = 63;

    switch(result)
    {
      case BehaveResult.Success :
        Reset14(sender);
        return BehaveResult.Success;
      case BehaveResult.Failure :
        Reset14(sender);
        return BehaveResult.Failure;
      default : 
        init14 = false;
        return BehaveResult.Running;
    }
  }

  /// <summary>
  /// Eleventh reset in Reset0's order, matching slot 10 in the selector.
  /// </summary>
  private void Reset14(Tree sender)
  {
    if (!rst14) return;
    init14 = true;
    sender.ResetAgent(63, sender, String.Empty, 0);
    rst14 = false;
  }

  #endregion

  #endregion


  #region Class Utilities and Overrides

  /// <summary>
  /// The sixteen action IDs handled by TickAgent, ResetAgent and the Set*Forward methods, in
  /// ascending order.
  /// </summary>
  private static Int32[] sa = {35, 47, 52, 53, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68};
  #endregion
}
