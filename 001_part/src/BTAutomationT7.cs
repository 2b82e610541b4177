/*
 * Runs a fixed behaviour tree named OpenBuildings against an agent, using three actions with ids
 * 49, 50 and 71, labelled NeedToOpenAction, OpenAction and SelectToOpenAction. Tick enters Tick0,
 * which ticks action 49 first on every call and, only once it succeeds, goes on to Tick1, which
 * ticks action 50 and then action 71. Each TickN/ResetN pair owns one node: rstN records that the
 * node was entered since its last reset, and initN decides whether the action's init hook runs on
 * its next tick. Actions run through sender.TickAgent and sender.ResetAgent, which use a
 * registered forward delegate if one is set, else the typed agent's methods, else the agent's
 * generic Tick or Reset.
 */
using System;
using System.Collections.Generic;

using Behave.Runtime;

#pragma warning disable 0219, 0162

public class BTAutomationT7 : Behave.Runtime.Tree {
  /// <summary>
  /// Forward delegates for each action: the AIF ones run on an action's first tick, the ATF ones on
  /// every tick and the ARF ones on reset. A null entry makes TickAgent and ResetAgent fall back to
  /// the agent.
  /// </summary>
  private Behave.Runtime.TickForward     AIFNeedToOpen;
  private Behave.Runtime.TickForward     ATFNeedToOpen;
  private Behave.Runtime.ResetForward    ARFNeedToOpen;
  private Behave.Runtime.TickForward     AIFOpen;
  private Behave.Runtime.TickForward     ATFOpen;
  private Behave.Runtime.ResetForward    ARFOpen;
  private Behave.Runtime.TickForward     AIFSelectToOpen;
  private Behave.Runtime.TickForward     ATFSelectToOpen;
  private Behave.Runtime.ResetForward    ARFSelectToOpen;
  /// <summary>
  /// Each flag is set when the matching TickN runs and cleared by ResetN. A ResetN therefore only
  /// reaches the agent for a node entered since its last reset, and repeated resets do nothing.
  /// </summary>
  private bool rst0;
  private bool rst1;
  private bool rst2;
  private bool rst3;
  private bool rst4;

  /// <summary>
  /// Puts the tree in its idle state before Init sees the agent: the same action, decorator and
  /// context ids that Reset restores, no active component, and no tick in progress. With
  /// reflectAgent set, the agent is handed to ReflectForwards, which looks up forwards by action
  /// name.
  /// </summary>
  internal BTAutomationT7(IAgent agent, ICollection collection, bool reflectAgent) {
    init2 = true;
    init3 = true;
    init4 = true;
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
  
  /// <summary>
  /// Plain IAgent callers get forwards reflected from the agent.
  /// </summary>
  internal BTAutomationT7(IAgent agent, ICollection collection) : this(agent, collection, true) {}
  
  /// <summary>
  /// The typed agent skips reflection. With no forwards set, TickAgent and ResetAgent already call
  /// its Init, Tick and Reset methods directly through a type test.
  /// </summary>
  internal BTAutomationT7(BAAutomation_BLAutomation agent, ICollection collection) : this(agent, collection, false) {}
  
  /// <summary>
  /// True means the matching action's init hook runs on its next tick. The flag is cleared while
  /// that action reports Running, so a continued action is not re-initialised, and set again when
  /// the action finishes or is reset.
  /// </summary>
  private bool init2 = true;
  private bool init3 = true;
  private bool init4 = true;
  
  /// <summary>
  /// Only calls Core.Init; unlike the other constructors it sets no idle ids, collection or agent.
  /// </summary>
  internal BTAutomationT7() {
    Core.Init();
  }
  private static int[] sa = new int[]{49,50,71};
  
  public override Type LibraryActions {
    get {
      return typeof(BLAutomation.ActionType);
    }
  }
  
  public override string Name {
    get {
      return "OpenBuildings";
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
  /// TickActive stays true for the whole evaluation so that a Reset requested from inside an action
  /// is deferred. That request is carried out after the agent and data are cleared, and the tree's
  /// result is still returned.
  /// </summary>
  public override BehaveResult Tick(IAgent agent, Tree sender, object data) {
    TickActive = true;
    ActiveAgent = agent;
    ActiveData = data;
    LastTickTime = Resources.Time;
    BehaveResult result;
    result = Tick0(sender);
    ActiveData = null;
    ActiveAgent = null;
    TickActive = false;
    if (ResetRequest) {
      Reset(agent, sender, data);
    }
    return result;
  }
  
  /// <summary>
  /// When called during a tick, it only records the request for Tick to replay afterwards. This
  /// keeps the node flags from being cleared while Tick0 is still walking them.
  /// </summary>
  public override void Reset(IAgent agent, Tree sender, object data) {
    if (TickActive) {
      ResetRequest = true;
      return;
    }
    ResetRequest = false;
    ActiveAgent = agent;
    ActiveData = data;
    // Reset0 cascades to every node entered since the last reset.
    Reset0(sender);
    ActiveData = null;
    ActiveAgent = null;
    // Restores the same idle ids the constructor sets.
    int aid;
    aid = 81;
    LastTickedAction = aid;
    LastTicked = aid;
    LastTickedDecorator = 82;
    ActiveContext = 22;
  }
  
  /// <summary>
  /// Dispatches one action by id. When init is true the init hook runs first; a Failure from it
  /// skips the tick hook and is returned, and any other init result is overwritten by the tick
  /// result. If there is neither an init forward nor a typed agent, init is skipped and result
  /// stays Success. Unknown ids are logged and fail.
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
      case 49:
        if (init) {
          if (AIFNeedToOpen != null) {
            result = AIFNeedToOpen(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitNeedToOpenAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFNeedToOpen != null) {
          result = ATFNeedToOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickNeedToOpenAction(sender);
        } else {
          // Any other agent gets its generic Tick; the init step has no such fallback.
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 50:
        if (init) {
          if (AIFOpen != null) {
            result = AIFOpen(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitOpenAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFOpen != null) {
          result = ATFOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickOpenAction(sender);
        } else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      case 71:
        if (init) {
          if (AIFSelectToOpen != null) {
            result = AIFSelectToOpen(sender);
          } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
            result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).InitSelectToOpenAction(sender);
          }
          if (result == BehaveResult.Failure) break;
        }
        if (ATFSelectToOpen != null) {
          result = ATFSelectToOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          result = ((BAAutomation_BLAutomation)(sender.ActiveAgent)).TickSelectToOpenAction(sender);
        } else {
          result = sender.ActiveAgent.Tick(sender);
        }
        break;
      default:
        Resources.LogError("Tree evaluation error: Invalid ID: " + id);
        result = BehaveResult.Failure;
        break;
    }
    // Restores the idle id and clears the parameters so they do not carry over into the next
    // dispatch.
    ActiveID = 81;
    ActiveStringParameter = string.Empty;
    ActiveFloatParameter = 0f;
    return result;
  }
  
  /// <summary>
  /// Mirrors TickAgent for resets, except that an unknown id is ignored here instead of logged.
  /// </summary>
  public override void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter) {
    ActiveID = id;
    ActiveStringParameter = stringParameter;
    ActiveFloatParameter = floatParameter;
    int cid;
    cid = id;
    switch (cid) {
      case 49:
        if (ARFNeedToOpen != null) {
          ARFNeedToOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetNeedToOpenAction(sender);
        } else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 50:
        if (ARFOpen != null) {
          ARFOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetOpenAction(sender);
        } else {
          sender.ActiveAgent.Reset(sender);
        }
        break;
      case 71:
        if (ARFSelectToOpen != null) {
          ARFSelectToOpen(sender);
        } else if (sender.ActiveAgent is BAAutomation_BLAutomation) {
          ((BAAutomation_BLAutomation)(sender.ActiveAgent)).ResetSelectToOpenAction(sender);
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
  /// Stores the init forward for one action, or clears it when given null. For an id this tree does
  /// not use it stores nothing and returns false.
  /// </summary>
  public override bool SetInitForward(int id, Behave.Runtime.TickForward forward) {
    int cid;
    cid = id;
    switch (cid) {
      case 49: // NeedToOpenAction
        AIFNeedToOpen = forward;
        break;
      case 50: // OpenAction
        AIFOpen = forward;
        break;
      case 71: // SelectToOpenAction
        AIFSelectToOpen = forward;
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
      case 49: // NeedToOpenAction
        ATFNeedToOpen = forward;
        break;
      case 50: // OpenAction
        ATFOpen = forward;
        break;
      case 71: // SelectToOpenAction
        ATFSelectToOpen = forward;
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
      case 49: // NeedToOpenAction
        ARFNeedToOpen = forward;
        break;
      case 50: // OpenAction
        ARFOpen = forward;
        break;
      case 71: // SelectToOpenAction
        ARFSelectToOpen = forward;
        break;
      default:
        return false;
      }
    return true;
  }
  
  /// <summary>
  /// Hands each of the three action ids and its name to the base overload; a null target is
  /// skipped.
  /// </summary>
  public override void ReflectForwards(object target) {
    if (target != null) {
      ReflectForwards(target, 49, "NeedToOpenAction");
      ReflectForwards(target, 50, "OpenAction");
      ReflectForwards(target, 71, "SelectToOpenAction");
    }
}
  
  /// <summary>
  /// Guard-then-body node. Action 49 is ticked on every call, even after it has succeeded before,
  /// so the body under Tick1 only advances while action 49 keeps succeeding. Failure resets the
  /// whole subtree and fails, Running waits, and Success runs Tick1 in the same tick and returns
  /// its result.
  /// </summary>
  private BehaveResult Tick0(Tree sender) {
    rst0 = true;
    SetActiveComponent(0);
    switch (Tick4(sender)) {
      case BehaveResult.Failure:
      {
        Reset0(sender);
        return BehaveResult.Failure;  
      }
      case BehaveResult.Running:
      {
        return BehaveResult.Running;  
      }
      default:
      {
        return Tick1(sender);  
      }
    }
  }
  
  /// <summary>
  /// Resets the body before action 49, and only if Tick0 ran since the last reset.
  /// </summary>
  private void Reset0(Tree sender) {
    if (!rst0) return;
    Reset1(sender);
    Reset4(sender);
    rst0 = false;
  }
  
  /// <summary>
  /// Ticks action 50 and, once it finishes with either Success or Failure, ticks action 71 in the
  /// same call. If 71 succeeds, the node resets and still reports Running, so the tree keeps going.
  /// If 71 fails, the node resets and reports action 50's own result: 50 Failure then 71 Success
  /// gives Running, while 50 Success then 71 Failure gives Success.
  /// </summary>
  private BehaveResult Tick1(Tree sender) {
    rst1 = true;
    SetActiveComponent(1);
    BehaveResult result;
    result = Tick2(sender);
    switch (result) {
      case BehaveResult.Success:
      case BehaveResult.Failure:
      {
        // Action 50 is reset once it finishes, so the next pass starts it with init again.
        Reset2(sender);  
        break;
      }
      default:
      {
        return result;  
      }
    }
    switch (Tick3(sender)) {
      case BehaveResult.Success:
      {
        Reset1(sender);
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
  
  private void Reset1(Tree sender) {
    if (!rst1) return;
    Reset2(sender);
    Reset3(sender);
    rst1 = false;
  }
  
  /// <summary>
  /// Leaf for action 50, dispatched through the sender tree so that the sender's forwards apply.
  /// init2 stays false only while the action runs, and a finished action is reset at once, so every
  /// fresh run starts with init.
  /// </summary>
  private BehaveResult Tick2(Tree sender) {
    rst2 = true;
    SetActiveComponent(2);
    BehaveResult result;
    result = sender.TickAgent(50, init2, sender, string.Empty, 0f);
    // Recorded on the sender after the call, so it is set even when the action fails.
    sender.LastTickedAction = 50;
    sender.LastTicked = 50;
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
  /// Only calls ResetAgent if the leaf ran since its last reset, and sets init2 so the next tick
  /// re-initialises the action.
  /// </summary>
  private void Reset2(Tree sender) {
    if (!rst2) return;
    init2 = true;
    sender.ResetAgent(50, sender, string.Empty, 0f);
    rst2 = false;
  }
  
  /// <summary>
  /// Same leaf pattern for action 71, reached only after action 50 has finished in the same tick.
  /// </summary>
  private BehaveResult Tick3(Tree sender) {
    rst3 = true;
    SetActiveComponent(3);
    BehaveResult result;
    result = sender.TickAgent(71, init3, sender, string.Empty, 0f);
    sender.LastTickedAction = 71;
    sender.LastTicked = 71;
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
  
  private void Reset3(Tree sender) {
    if (!rst3) return;
    init3 = true;
    sender.ResetAgent(71, sender, string.Empty, 0f);
    rst3 = false;
  }
  
  /// <summary>
  /// Same leaf pattern for action 49, the guard that Tick0 ticks first.
  /// </summary>
  private BehaveResult Tick4(Tree sender) {
    rst4 = true;
    SetActiveComponent(4);
    BehaveResult result;
    result = sender.TickAgent(49, init4, sender, string.Empty, 0f);
    sender.LastTickedAction = 49;
    sender.LastTicked = 49;
    init4 = result != BehaveResult.Running;
    switch (result) {
      case BehaveResult.Success:
      {
        Reset4(sender);
        return BehaveResult.Success;  
      }
      case BehaveResult.Failure:
      {
        Reset4(sender);
        return BehaveResult.Failure;  
      }
      default:
      {
        return BehaveResult.Running;  
      }
    }
  }
  
  private void Reset4(Tree sender) {
    if (!rst4) return;
    init4 = true;
    sender.ResetAgent(49, sender, string.Empty, 0f);
    rst4 = false;
  }
}
