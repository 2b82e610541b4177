/*
 * Supplies default implementations for the fishing tree: eight actions, each with virtual Init,
 * Tick and Reset hooks. Init hooks succeed at once, and Tick and Reset hooks pass through to one
 * shared Tick and Reset. It has the same shape as the BP agent but does not derive from it, so
 * InstantiateTree picks the tree set from the static type of the agent argument.
 */
using Behave.Runtime;
/// <summary>
/// It has no inheritance link to the BP agent, so one object cannot serve both tree sets through
/// these bases. The fishing tree is only built for this type.
/// </summary>
public abstract class BABrineriaBehaviorCollection_Fishing : Behave.Runtime.IAgent
{
  /// <summary>
  /// Returning Success here makes any Tick*Action hook that is not overridden finish immediately.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult Tick(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// This is the shared cleanup behind every Reset*Action hook. It is empty, so unoverridden
  /// actions keep no state.
  /// </summary>
  public virtual void Reset(Behave.Runtime.Tree sender)
  {
  }
  /// <summary>
  /// Each Init hook succeeds on its own without calling Tick, so a Tick override does not affect
  /// Init results.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitBlockSpotAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickBlockSpotAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetBlockSpotAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitCalculatePathAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCalculatePathAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCalculatePathAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFindSpotAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFindSpotAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFindSpotAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFinishFishingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFinishFishingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFinishFishingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFishAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// TickFishAction gets its result from the shared Tick unless it is overridden, so a subclass
  /// that overrides only Tick controls fishing and every other action together.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult TickFishAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFishAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitMoveAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickMoveAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetMoveAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitStartFishingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickStartFishingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetStartFishingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitStartMovementAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickStartMovementAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetStartMovementAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
}
