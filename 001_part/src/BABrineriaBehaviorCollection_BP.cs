/*
 * Supplies default implementations for every action of the trees built on this agent;
 * InstantiateTree accepts this type for the DefautlNPCBehavior and Agent_Interruptible_BP trees.
 * Each action has an Init, a Tick and a Reset hook, and all of them are virtual. Init hooks
 * succeed at once. Tick hooks pass through to the shared Tick, and Reset hooks pass through to the
 * shared Reset. A subclass can override only Tick and Reset to give every action one behaviour,
 * then override single hooks where an action needs its own. With nothing overridden, every action
 * succeeds on its first tick and keeps no state.
 */
using Behave.Runtime;
/// <summary>
/// It is abstract, so it is only used through a subclass. Tick and Reset below form the generic
/// pair a tree falls back to when it has no action-specific route.
/// </summary>
public abstract class BABrineriaBehaviorCollection_BP : Behave.Runtime.IAgent
{
  /// <summary>
  /// This is the catch-all result for every Tick*Action hook that is not overridden. Returning
  /// Success here makes each such action finish on the same tick it starts.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult Tick(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// This is the catch-all cleanup for every Reset*Action hook. It is empty, so actions left on
  /// their defaults have nothing to undo.
  /// </summary>
  public virtual void Reset(Behave.Runtime.Tree sender)
  {
  }
  /// <summary>
  /// Init hooks do not go through Tick. They return Success on their own, so overriding Tick
  /// changes what actions report when ticked but not what their Init step reports.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitContinueIdlingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// The same sender is passed through unchanged, so a shared Tick override can read the calling
  /// tree's state from it to tell actions apart.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult TickContinueIdlingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  /// <summary>
  /// Reset hooks return nothing, so a subclass cannot signal a failed cleanup through them.
  /// </summary>
  public virtual void ResetContinueIdlingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFindJobWaypointAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFindJobWaypointAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFindJobWaypointAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFinishIdleAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFinishIdleAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFinishIdleAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitGlobalBlockAllowsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickGlobalBlockAllowsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetGlobalBlockAllowsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitGoingToNextAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickGoingToNextAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetGoingToNextAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// HasNoPath follows the same defaults as every other action here: Init Success, then Tick's
  /// result, then Reset. An unoverridden subclass therefore reports Success for it on its first
  /// tick.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitHasNoPathAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickHasNoPathAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetHasNoPathAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitIdleForcedAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickIdleForcedAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetIdleForcedAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitIdleNoInterruptAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickIdleNoInterruptAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetIdleNoInterruptAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitInIdleAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickInIdleAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetInIdleAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitIsTravelingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickIsTravelingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetIsTravelingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Condition-style actions such as this speed check get the same defaults. Unless Tick or this
  /// hook is overridden, the check passes on every tick.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitMovementSpeedCheckAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickMovementSpeedCheckAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetMovementSpeedCheckAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitNavigateAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickNavigateAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetNavigateAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitPathfindAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickPathfindAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetPathfindAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitPathfindingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickPathfindingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetPathfindingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitPreparePathAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickPreparePathAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetPreparePathAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSetNavigationAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSetNavigationAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSetNavigationAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSetPathAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSetPathAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSetPathAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitShouldDoJobAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickShouldDoJobAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetShouldDoJobAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitShouldIdleAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickShouldIdleAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetShouldIdleAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Overriding TickSimulationDeltaNotExceededAction alone leaves its Init and Reset on the
  /// defaults. Init still succeeds immediately and Reset still calls the shared Reset.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitSimulationDeltaNotExceededAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSimulationDeltaNotExceededAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSimulationDeltaNotExceededAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSpeedAllowsMovementAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSpeedAllowsMovementAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSpeedAllowsMovementAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitStartIdleAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickStartIdleAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetStartIdleAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitStartJobAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickStartJobAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetStartJobAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// This is the last action pair in the class. Like the others, its Tick and Reset forward to the
  /// shared pair, so the shared overrides cover it too.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitWanderingNoInterruptionAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickWanderingNoInterruptionAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetWanderingNoInterruptionAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
}
