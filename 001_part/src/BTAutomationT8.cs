/*
 * Runs a fixed behaviour tree named LevelUp that plays three actions in order: id 47
 * (LevelupPlayingAction), then 35 (ClickOnLevelupWindowAction), then 53 (QuicksaveAction). Tick
 * enters Tick1, a sequence whose position idx1 persists between ticks and advances by at most one
 * child per tick. Tick0, Tick2 and Tick3 are leaves that dispatch their action through
 * sender.TickAgent, which uses a registered forward delegate, else the typed agent's methods, else
 * the agent's generic Tick. Reset clears the sequence position and, through the per-node rstN
 * flags, resets only the leaves entered since the last reset.
 */
using System;
using System.Collections.Generic;

using Behave.Runtime;

#pragma warning disable 0219, 0162

public class BTAutomationT8 : Behave.Runtime.Tree {
  /// <summary>
  /// Forward delegates for each action: the AIF ones run on an action's first tick, the ATF ones on
  /// every tick and the ARF ones on reset. A null entry falls back to the agent.
  /// </summary>
  private Behave.Runtime.TickForward     AIFClickOnLevelupWindow;
  private Behave.Runtime.TickForward     ATFClickOnLevelupWindow;
  private Behave.Runtime.ResetForward    ARFClickOnLevelupWindow;
  private Behave.Runtime.TickForward     AIFLevelupPlaying;
  private Behave.Runtime.TickForward     ATFLevelupPlaying;
  private Behave.Runtime.ResetForward    ARFLevelupPlaying;
  private Behave.Runtime.TickForward     AIFQuicksave;
  private Behave.Runtime.TickForward     ATFQuicksave;
  private Behave.Runtime.ResetForward    ARFQuicksave;
  private bool rst0;
  /// <summary>
  /// Index of the sequence child to tick next: 0 for action 47, 1 for action 35 and 2 for action
  /// 53. Reset1 puts it back to 0.
  /// </summary>
  private int idx1;
  /// <summary>
  /// Each rst flag is set when its TickN runs and cleared by its ResetN, so resets reach the agent
  /// only for nodes entered since the last reset.
  /// </summary>
  private bool rst1;
  private bool rst2;
  private bool rst3;

  /// <summary>
  /// Sets the same idle ids that Reset restores, with no active component and no tick in progress,
  /// before Init sees the agent. With reflectAgent set, the agent is handed to ReflectForwards.
  /// </summary>
  internal BTAutomationT8(IAgent agent, ICollection collection, bool reflectAgent) {
    init0 = true;
    init2 = true;
    init3 = true;
    Core.Init();
    ActiveCollection = collection;
    ActiveContext = 22;
    int aid;
    aid = 81;
    LastTickedAction = aid;
    aid = aid;
    LastTicked = aid;
    ActiveID = aid;
    LastTickedDecorator = 82;
    ActiveComponent = -1;
    bool _actItm_;
    _actItm_ = false;
    TickInit = _actItm_;
    TickActive = _actItm_;
    Init(agent);
    if (reflectAgent) ReflectForwards(agent);
  }
  
  internal BTAutomationT8(IAgent agent, ICollection collection) : this(agent, collection, true) {}
  
  /// <summary>
  /// The typed agent skips reflection, because TickAgent and ResetAgent call its methods directly
  /// when no forward is set.
  /// </summary>
  internal BTAutomationT8(BAAutomation_BLAutomation agent, ICollection collection) : this(agent, collection, false) {}
  
  /// <summary>
  /// True means the matching action's init hook runs on its next tick. The flag is false only while
  /// that action reports Running.
  /// </summary>
  private bool init0 = true;
  private bool init2 = true;
  private bool init3 = true;
  
  /// <summary>
  /// Only calls Core.Init; no idle ids, collection or agent are set.
  /// </summary>
  internal BTAutomationT8() {
    Core.Init();
  }
  private static int[] sa = new int[]{35,47,53};
  
  public override Type LibraryActions {
    get {
      return typeof(BLAutomation.ActionType);
    }
  }
  
  public override string Name {
    get {
      return "LevelUp";
    }
  }
  
  public override string ToString() {
    return Name;
  }
  
  private void SetActiveComponent(int id) {
    ActiveComponent = id;
    int cid;
    cid = id;
    ActiveReferenceTree = null;
  }
  
  /// <summary>
  /// Enters the sequence at Tick1; Tick0 is only reached as its first child. A Reset requested
  /// while TickActive is true is replayed here after the tick ends.
  /// </summary>
  public override BehaveResult Tick(IAgent agent, Tree sender, object data) {
    TickActive = true;
    ActiveAgent = agent;
    ActiveData = data;
    LastTickTime = Resources.Time;
    BehaveResult result;
    result = Tick1(sender);
    ActiveData = null;
    ActiveAgent = null;
    TickActive = false;
    if (ResetRequest) {
      Reset(agent, sender, data);
    }
    return result;
  }
  
  /// <summary>
  /// Called mid-tick, it only records the request. Otherwise it resets the sequence through Reset1
  /// and restores the idle ids.
  /// </summary>
  public override void Reset(IAgent agent, Tree sender, object data) {
    if (TickActive) {
      ResetRequest = true;
      return;
    }
    ResetRequest = false;
    ActiveAgent = agent;
    ActiveData = data;
    Reset1(sender);
    ActiveData = null;
    ActiveAgent = null;
    int aid;
    aid = 81;
    LastTickedAction = aid;
    LastTicked = aid;
    LastTickedDecorator = 82;
    ActiveContext = 22;
  }
  
  /// <summary>
  /// Dispatches one action by id. A Failure from the init hook skips the tick hook. With no init
  /// forward and no typed agent, init is skipped and result stays Success. Unknown ids are logged
  /// and fail. Afterwards the idle id is restored and the parameters are cleared.
  /// </summary>
  public override BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter) {
    BehaveResult result;
    result = BehaveResult.Success;
    ActiveID = id;
    TickInit = init;
    ActiveStringParameter = stringParameter;
    ActiveFloatParameter = floatParameter;
    int cid;
    cid = id;
    switch (cid) {
      case 35:
        if (init) {
          if (AIFClickOnLevelupWindow != null) {
            result = AIFClickOnLevelupWindow(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitClickOnLevelupWindowAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFClickOnLevelupWindow != null) {
          result = ATFClickOnLevelupWindow(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickClickOnLevelupWindowAction(sender);
        } else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 47:
        if (init) {
          if (AIFLevelupPlaying != null) {
            result = AIFLevelupPlaying(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitLevelupPlayingAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFLevelupPlaying != null) {
          result = ATFLevelupPlaying(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickLevelupPlayingAction(sender);
        } else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 53:
        if (init) {
          if (AIFQuicksave != null) {
            result = AIFQuicksave(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitQuicksaveAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFQuicksave != null) {
          result = ATFQuicksave(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickQuicksaveAction(sender);
        } else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      default:
        Resources.LogError("Tree evaluation error: Invalid ID: " + id);
        result = BehaveResult.Failure;
        break;
    }
    ActiveID = 81;
    ActiveStringParameter = string.Empty;
    ActiveFloatParameter = 0f;
    return result;
  }
  
  /// <summary>
  /// Mirrors TickAgent for resets; an unknown id falls through without logging.
  /// </summary>
  public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter) {
    ActiveID = id;
    ActiveStringParameter = stringParameter;
    ActiveFloatParameter = floatParameter;
    int cid;
    cid = id;
    switch (cid) {
      case 35:
        if (ARFClickOnLevelupWindow != null) {
          ARFClickOnLevelupWindow(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetClickOnLevelupWindowAction(sender);
        } else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 47:
        if (ARFLevelupPlaying != null) {
          ARFLevelupPlaying(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetLevelupPlayingAction(sender);
        } else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 53:
        if (ARFQuicksave != null) {
          ARFQuicksave(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetQuicksaveAction(sender);
        } else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
    }
    ActiveID = 81;
    ActiveStringParameter = string.Empty;
    ActiveFloatParameter = 0f;
  }
  
  /// <summary>
  /// Stores the init forward for an action, or clears it with null, and returns false for ids this
  /// tree does not use.
  /// </summary>
  public override bool SetInitForward(int id, Behave.Runtime.TickForward forward) {
    int cid;
    cid = id;
    switch (cid) {
      case 35: // ClickOnLevelupWindowAction
        AIFClickOnLevelupWindow = forward;
        break;
      case 47: // LevelupPlayingAction
        AIFLevelupPlaying = forward;
        break;
      case 53: // QuicksaveAction
        AIFQuicksave = forward;
        break;
      default:
        return false;
      }
    return true;
  }
  
  /// <summary>
  /// Same contract as SetInitForward, for the per-tick forwards.
  /// </summary>
  public override bool SetTickForward(int id, Behave.Runtime.TickForward forward) {
    int cid;
    cid = id;
    switch (cid) {
      case 35: // ClickOnLevelupWindowAction
        ATFClickOnLevelupWindow = forward;
        break;
      case 47: // LevelupPlayingAction
        ATFLevelupPlaying = forward;
        break;
      case 53: // QuicksaveAction
        ATFQuicksave = forward;
        break;
      default:
        return false;
      }
    return true;
  }
  
  /// <summary>
  /// Same contract as SetInitForward, for the reset forwards.
  /// </summary>
  public override bool SetResetForward(int id, Behave.Runtime.ResetForward forward) {
    int cid;
    cid = id;
    switch (cid) {
      case 35: // ClickOnLevelupWindowAction
        ARFClickOnLevelupWindow = forward;
        break;
      case 47: // LevelupPlayingAction
        ARFLevelupPlaying = forward;
        break;
      case 53: // QuicksaveAction
        ARFQuicksave = forward;
        break;
      default:
        return false;
      }
    return true;
  }
  
  /// <summary>
  /// Hands each action id and its name to the base overload; a null target is skipped.
  /// </summary>
  public override void ReflectForwards(object target) {
    if (target != null) {
      ReflectForwards(target, 35, "ClickOnLevelupWindowAction");
      ReflectForwards(target, 47, "LevelupPlayingAction");
      ReflectForwards(target, 53, "QuicksaveAction");
    }
}
  
  /// <summary>
  /// Leaf for action 47, the first sequence child. A finished action is reset at once, so its next
  /// run starts with init again.
  /// </summary>
  private BehaveResult Tick0(Tree sender) {
    rst0 = true;
    SetActiveComponent(0);
    BehaveResult result;
    result = sender.TickAgent(47, init0, sender, string.Empty, 0f);
    sender.LastTickedAction = 47;
    sender.LastTicked = 47;
    init0 = result != BehaveResult.Running;
    switch (result) {
      case BehaveResult.Success:
      {
        Reset0(sender);
        return BehaveResult.Success;  
      }
      case BehaveResult.Failure:
      {
        Reset0(sender);
        return BehaveResult.Failure;  
      }
      default:
      {
        return BehaveResult.Running;  
      }
    }
  }
  
  /// <summary>
  /// Skips the agent reset unless this leaf ran since its last reset.
  /// </summary>
  private void Reset0(Tree sender) {
    if (!rst0) return;
    init0 = true;
    sender.ResetAgent(47, sender, string.Empty, 0f);
    rst0 = false;
  }
  
  /// <summary>
  /// Ticks only the child at idx1. A success moves idx1 on and reports Running, so the next child
  /// waits for the next tick; after the third success the sequence resets and succeeds. For
  /// example, 47 Success gives idx1 1 and Running, 35 Running keeps 1, 35 Success gives 2, and 53
  /// Success gives 3 and Success. A full run therefore takes at least three ticks, and any Failure
  /// resets to 0 and fails.
  /// </summary>
  private BehaveResult Tick1(Tree sender) {
    rst1 = true;
    SetActiveComponent(1);
    BehaveResult result;
    switch (idx1) {
      case 0: {
        result = Tick0(sender);  
        break;
      }
      case 1: {
        result = Tick2(sender);  
        break;
      }
      case 2: {
        result = Tick3(sender);  
        break;
      }
      // An idx1 outside 0 to 2 resets the sequence and counts as success.
      default: {
        Reset1(sender);
        return BehaveResult.Success;  
      }
    }
    switch (result) {
      case BehaveResult.Success:
      {
        int ___d;
         // Increments idx1 before comparing it with the child count of 3.
         if (3 <= (___d = (idx1 = idx1 + 1))) {
          Reset1(sender);
          return BehaveResult.Success;  
        }
        return BehaveResult.Running;  
      }
      case BehaveResult.Running:
      {
        return BehaveResult.Running;  
      }
      default:
      {
        Reset1(sender);
        return result;  
      }
    }
  }
  
  /// <summary>
  /// Setting idx1 to 0 makes the next Tick restart with action 47. The leaf resets only reach the
  /// agent for leaves that ran.
  /// </summary>
  private void Reset1(Tree sender) {
    if (!rst1) return;
    idx1 = 0;
    Reset0(sender);
    Reset2(sender);
    Reset3(sender);
    rst1 = false;
  }
  
  /// <summary>
  /// Same leaf pattern for action 35, the second child.
  /// </summary>
  private BehaveResult Tick2(Tree sender) {
    rst2 = true;
    SetActiveComponent(2);
    BehaveResult result;
    result = sender.TickAgent(35, init2, sender, string.Empty, 0f);
    sender.LastTickedAction = 35;
    sender.LastTicked = 35;
    init2 = result != BehaveResult.Running;
    switch (result) {
      case BehaveResult.Success:
      {
        Reset2(sender);
        return BehaveResult.Success;  
      }
      case BehaveResult.Failure:
      {
        Reset2(sender);
        return BehaveResult.Failure;  
      }
      default:
      {
        return BehaveResult.Running;  
      }
    }
  }
  
  /// <summary>
  /// Sets init2 so the next run of action 35 re-initialises.
  /// </summary>
  private void Reset2(Tree sender) {
    if (!rst2) return;
    init2 = true;
    sender.ResetAgent(35, sender, string.Empty, 0f);
    rst2 = false;
  }
  
  /// <summary>
  /// Same leaf pattern for action 53, the last child, whose success completes the sequence.
  /// </summary>
  private BehaveResult Tick3(Tree sender) {
    rst3 = true;
    SetActiveComponent(3);
    BehaveResult result;
    result = sender.TickAgent(53, init3, sender, string.Empty, 0f);
    sender.LastTickedAction = 53;
    sender.LastTicked = 53;
    init3 = result != BehaveResult.Running;
    switch (result) {
      case BehaveResult.Success:
      {
        Reset3(sender);
        return BehaveResult.Success;  
      }
      case BehaveResult.Failure:
      {
        Reset3(sender);
        return BehaveResult.Failure;  
      }
      default:
      {
        return BehaveResult.Running;  
      }
    }
  }
  
  /// <summary>
  /// Sets init3 so the next run of action 53 re-initialises.
  /// </summary>
  private void Reset3(Tree sender) {
    if (!rst3) return;
    init3 = true;
    sender.ResetAgent(53, sender, string.Empty, 0f);
    rst3 = false;
  }
}
