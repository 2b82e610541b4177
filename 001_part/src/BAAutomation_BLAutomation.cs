/*
 * Provides a base agent for a behaviour tree in which every action node gets an Init, a Tick and a
 * Reset hook, all virtual so a subclass can replace any of them. With nothing overridden, every
 * Init returns Success at once, every action Tick forwards to the shared Tick, which also returns
 * Success, and every action Reset forwards to the shared Reset, which does nothing. Overriding the
 * shared Tick or Reset therefore changes every action that has no override of its own, while
 * overriding one named hook changes only that action. The class is abstract, so it can only be
 * used through a subclass.
 */
using Behave.Runtime;
public abstract class BAAutomation_BLAutomation : Behave.Runtime.IAgent
{
  /// <summary>
  /// Holds 14 tree types, from VillageTrades to Simple, in the order written. Because the field is
  /// private static, the array is built once for the type and shared by every instance, and
  /// subclasses cannot reach it directly.
  /// </summary>
  private static BLAutomation.TreeType[] st = new BLAutomation.TreeType[]{BLAutomation.TreeType.VillageTrades, BLAutomation.TreeType.VTActions, BLAutomation.TreeType.Windows, BLAutomation.TreeType.WorldDecorCollection, BLAutomation.TreeType.Storage, BLAutomation.TreeType.TerritoryUnlock, BLAutomation.TreeType.CollectContract, BLAutomation.TreeType.StartContract, BLAutomation.TreeType.Build, BLAutomation.TreeType.OpenBuildings, BLAutomation.TreeType.ShouldCollectContracts, BLAutomation.TreeType.ShouldStartContract, BLAutomation.TreeType.LevelUp, BLAutomation.TreeType.Simple};
  /// <summary>
  /// Shared fallback for every Tick...Action hook below. It returns Success without looking at
  /// sender, so an agent with no overrides makes each action succeed on its first tick. If a
  /// subclass overrides only this method to return Failure, TickHarvestAction and every other
  /// forwarding Tick hook also return Failure, unless that hook has its own override.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult Tick(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// Shared fallback for every Reset...Action hook. Its empty body means the default reset keeps no
  /// state and has no side effect. An override placed here runs for each action whose own Reset
  /// hook still forwards to this method.
  /// </summary>
  public virtual void Reset(Behave.Runtime.Tree sender)
  {
  }
  /// <summary>
  /// This Init and every other Init below return Success directly and never call the shared Tick.
  /// Overriding Tick therefore leaves initialisation results unchanged, and an action that needs
  /// setup must override its own Init.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitAnyFulfilledTradesAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  /// <summary>
  /// Each Tick hook passes sender through unchanged. A shared Tick override can tell which tree is
  /// calling, but not which action, because the action name is not passed. Behaviour that differs
  /// per action has to go in the named hook.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult TickAnyFulfilledTradesAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  /// <summary>
  /// Each Reset hook forwards to the shared Reset in the same way. A subclass that overrides a
  /// named Reset without calling base skips the shared Reset for that action only.
  /// </summary>
  public virtual void ResetAnyFulfilledTradesAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Like every default hook here, this ignores sender, so a null tree causes no failure in the
  /// default code. An override that dereferences sender needs a non-null tree.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitAutoclickerLogicAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickAutoclickerLogicAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetAutoclickerLogicAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// A full default cycle for an action is Init, then Tick, then Reset. These yield Success,
  /// Success and nothing, so with the defaults an action never reports anything other than Success.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitBuildAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickBuildAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  /// <summary>
  /// Calling this directly, outside a tree, has no effect with the defaults, because the shared
  /// Reset is empty. The same holds for every forwarding Reset hook.
  /// </summary>
  public virtual void ResetBuildAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Apart from the static table, the class declares no fields. Any value that a calculation-named
  /// action such as this one produces must be stored by the subclass.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCalculateTerritoryLackingResourcesAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCalculateTerritoryLackingResourcesAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCalculateTerritoryLackingResourcesAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// This hook and SpeedupAction further down are independent. No default code passes a computed
  /// time from one to the other, so that link has to be written in the subclass.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCalculateTimeToSpeedupAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCalculateTimeToSpeedupAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCalculateTimeToSpeedupAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Check-style names such as CanBuild use the same BehaveResult signature as the other actions.
  /// By default the check therefore passes every time until a subclass overrides its Tick.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCanBuildAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCanBuildAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCanBuildAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitCanBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCanBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCanBuildRandomBuildingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// If only this check is overridden and ResizeResourceStorageAction below is left alone, the
  /// resize itself still returns Success without doing anything.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCanResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCanResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCanResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// An override must use this exact name, CanResizProductStorage, to replace the hook. A method
  /// whose name matches ResizeProductStorage below would be a different member and would leave this
  /// default in place.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCanResizProductStorageAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCanResizProductStorageAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCanResizProductStorageAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitCanStoreItemAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCanStoreItemAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCanStoreItemAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// The window-clicking hooks get no special handling here. They fall back to the shared Tick
  /// exactly like the data-only actions, so the default agent never touches any UI.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitClickOnLevelupWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickClickOnLevelupWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetClickOnLevelupWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitCollectAchievementsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCollectAchievementsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCollectAchievementsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// No default code links CreateActionsAction to HasActionsAction further down. Any rule that
  /// HasActions reflects what CreateActions produced belongs in the subclass.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitCreateActionsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickCreateActionsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetCreateActionsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitDefineQuestAimsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickDefineQuestAimsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetDefineQuestAimsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitDefineTradeAimsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickDefineTradeAimsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetDefineTradeAimsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// The hook names are built as Init, Tick or Reset plus the action name plus Action. An override
  /// only takes effect when its name and its Behave.Runtime.Tree parameter match exactly.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitFihishFulfilledTradeAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFihishFulfilledTradeAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFihishFulfilledTradeAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitFindTerritoryToUnlockAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickFindTerritoryToUnlockAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetFindTerritoryToUnlockAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// HarvestAction and PlantAction below share no state in this class. Their defaults succeed
  /// regardless of order, so any dependency between planting and harvesting lives outside these
  /// hooks.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitHarvestAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickHarvestAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetHarvestAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Because the default result is Success, HasAchievement reports that an achievement exists
  /// unless it is overridden. CollectAchievementsAction above then succeeds without collecting
  /// anything.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitHasAchievementAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickHasAchievementAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetHasAchievementAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitHasActionsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickHasActionsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetHasActionsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitHasWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickHasWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetHasWorldDecorAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// The level-up hooks, ClickOnLevelupWindow, LevelupPlaying and ProfLevelupResolve, each follow
  /// the same forwarding defaults. Overriding one of them leaves the other two unchanged.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitLevelupPlayingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickLevelupPlayingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetLevelupPlayingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitNeedsToBuildAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickNeedsToBuildAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetNeedsToBuildAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// NeedToOpenAction, SelectToOpenAction and OpenAction are three separate hooks with identical
  /// defaults. Overriding only OpenAction still leaves the check and the selection succeeding
  /// unconditionally.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitNeedToOpenAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickNeedToOpenAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetNeedToOpenAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitOpenAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickOpenAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetOpenAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitPlantAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickPlantAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetPlantAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitProfLevelupResolveAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickProfLevelupResolveAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetProfLevelupResolveAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// With the defaults, Quicksave reports Success without saving anything. A tree that relies on a
  /// save happening needs this Tick to be overridden.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitQuicksaveAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickQuicksaveAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetQuicksaveAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// ResetAutomation is an ordinary action hook. Its Init returns Success and does not reset the
  /// other actions.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitResetAutomationAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResetAutomationAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  /// <summary>
  /// ResetResetAutomationAction is the Reset hook of the ResetAutomation action, named by the same
  /// Reset prefix rule as every other hook. It forwards to the shared Reset only.
  /// </summary>
  public virtual void ResetResetAutomationAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResizeProductStorageAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResizeProductStorageAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResizeProductStorageAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResizeResourceStorageAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// From here, the Resolve hooks for widgets, windows and UI share the same defaults. An unhandled
  /// one succeeds on each tick without reading sender.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitResolveCharOrderWidgetAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveCharOrderWidgetAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveCharOrderWidgetAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveChestsUIAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveChestsUIAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveChestsUIAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveCollectionsWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveCollectionsWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveCollectionsWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveDialogWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveDialogWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveDialogWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveExchangeCollectionAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveExchangeCollectionAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveExchangeCollectionAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveLockedBuildingInfoWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveLockedBuildingInfoWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveLockedBuildingInfoWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Overriding Tick for one Resolve hook does not change how the other Resolve hooks answer. Each
  /// one keeps forwarding to the shared Tick until it is replaced separately.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitResolveMauiChallengeWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveMauiChallengeWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveMauiChallengeWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveNotEnoughResourcesAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveNotEnoughResourcesAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveNotEnoughResourcesAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveOfferWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveOfferWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveOfferWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveOpenChestUIAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveOpenChestUIAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveOpenChestUIAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveStorageWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveStorageWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveStorageWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitResolveTradingWindowAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickResolveTradingWindowAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetResolveTradingWindowAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// Select hooks return Success by default without choosing anything. No selection is recorded in
  /// this class, so any chosen building or contract must be held by the subclass.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitSelectBuildingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSelectBuildingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSelectBuildingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSelectRandomCollectContractAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSelectRandomCollectContractAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSelectRandomCollectContractAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSelectToOpenAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSelectToOpenAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSelectToOpenAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// The VT collect and VT start contract selections are distinct hooks from
  /// SelectRandomCollectContract above. Each must be overridden on its own to change its result.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitSelectVTCollectContractAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSelectVTCollectContractAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSelectVTCollectContractAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSelectVTStartContractAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSelectVTStartContractAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSelectVTStartContractAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitShouldCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickShouldCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetShouldCollectWorldDecorAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// ShouldRecalculateAims defaults to Success, so unless it is overridden the check always passes.
  /// DefineQuestAims and DefineTradeAims above likewise succeed by default.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitShouldRecalculateAimsAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickShouldRecalculateAimsAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetShouldRecalculateAimsAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitSpeedupAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickSpeedupAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetSpeedupAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// The two tap hooks, for a focused building and for a focused decor, use identical defaults.
  /// Neither one checks whether anything is actually focused.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitTapOnFocusedBuildingAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickTapOnFocusedBuildingAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetTapOnFocusedBuildingAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  public virtual Behave.Runtime.BehaveResult InitTapOnFocusedDecorAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickTapOnFocusedDecorAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetTapOnFocusedDecorAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// TestStartContract follows the same pattern as the other actions and has no separate test-only
  /// behaviour in this class.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitTestStartContractAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickTestStartContractAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetTestStartContractAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
  /// <summary>
  /// UnlockTerritory is the last hook pair. A new action should get a matching Init, Tick and Reset
  /// triple that forwards in the same way, so that overrides of the shared Tick and Reset also
  /// cover it.
  /// </summary>
  public virtual Behave.Runtime.BehaveResult InitUnlockTerritoryAction(Behave.Runtime.Tree sender)
  {
    return BehaveResult.Success;
  }
  public virtual Behave.Runtime.BehaveResult TickUnlockTerritoryAction(Behave.Runtime.Tree sender)
  {
    return Tick(sender);
  }
  public virtual void ResetUnlockTerritoryAction(Behave.Runtime.Tree sender)
  {
    Reset(sender);
  }
}
