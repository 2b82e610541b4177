/*
 * These are the leaf condition and action ticks of a behavior tree that plays the game on its own.
 * Each tick returns Success, Failure or Running. Long steps start a coroutine wrapped in a promise
 * and store it in a field. Later ticks return Running while that promise is pending, then clear
 * the field. Selection ticks pop planned actions from automationCycle into fields such as
 * currentBuildAction, canHarvestBuilding, nextOpen and nextAction, and the matching action tick
 * consumes them, so selection must tick first. UI steps call TryResolve on the game's windows with
 * PlayerAutomation.MainAutomation. Quest and trade goals pass through the currentAims queue. Their
 * missing resources become requests for automationCycle.Calculate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using Behave.Runtime;
using CityBuilder.Buildings.Data;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Chests;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe;
using Brineria.Game.UI.uGUI.Windows.TradingTasks;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using Project.Game.UI.uGUI.Windows.HUD;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using Tree = Behave.Runtime.Tree;

namespace Brineria.Game.BehaveAutomation
{
    public partial class SimpleBehaveAutomation : BAAutomation_BLAutomation
    {
         /// <summary>
         /// Holds the running achievement coroutine between ticks. Null or canceled means the next
         /// TickCollectAchievementsAction starts a new one.
         /// </summary>
         Promises.ICancelablePromise achievementResolver;
        /// <summary>
        /// Set by TickSelectBuildingAction and consumed by TickBuildAction.
        /// default(GameBehaviorActionInfo) means no building is selected.
        /// </summary>
        protected GameBehaviorActionInfo currentBuildAction;
        /// <summary>
        /// Shared by TickBuildAction and TickBuildRandomBuildingAction, and canceled by
        /// SetActive(false), so only one BuildActionExecutor runs through it at a time.
        /// </summary>
        ICancelablePromise buildAction;
        /// <summary>
        /// Set by the select-collect ticks, read by TickCanStoreItemAction, and cleared by
        /// TickHarvestAction as soon as harvesting starts.
        /// </summary>
        protected PlayerBuilding canHarvestBuilding;
        protected IPromise harvestingRoutine;
        /// <summary>
        /// Store categories that TickCanBuildRandomBuildingAction collects candidates from.
        /// </summary>
        protected static readonly DynamicArray<ConstructionsWindowTools.Category> AllowedCategories = new DynamicArray<ConstructionsWindowTools.Category>()
        {
            ConstructionsWindowTools.Category.Business,
            ConstructionsWindowTools.Category.Industry,
        };

        /// <summary>
        /// FIFO of trade or job goals. PushAims fills it up to maxConcurrentTrades,
        /// TickShouldRecalculateAimsAction drops its head once unavailable, and
        /// TickAutoclickerLogicAction may rebuild it with a job agent in front.
        /// </summary>
        protected Queue<IAvailableCommerceAgent> currentAims = new Queue<IAvailableCommerceAgent>();
        /// <summary>
        /// Building picked by TickSelectToOpenAction whose icon TickOpenAction clicks.
        /// </summary>
        PlayerBuilding nextOpen;
        public BuildingEntity randomBuildingToBuild;
        /// <summary>
        /// Upper bound PushAims applies to currentAims; with 1, only the first available aim is
        /// queued.
        /// </summary>
        public int maxConcurrentTrades = 1;
        /// <summary>
        /// Seconds computed by TickCalculateTimeToSpeedupAction and consumed, then zeroed, by
        /// TickSpeedupAction.
        /// </summary>
        private int waitTime;
        /// <summary>
        /// Contract-start action popped by TickSelectVTStartContractAction and consumed by
        /// TickPlantAction.
        /// </summary>
        protected GameBehaviorActionInfo nextAction;
        /// <summary>
        /// Promise of the StartContract coroutine. TickSelectVTStartContractAction also reads it,
        /// so it will not pop a new action while a start is running.
        /// </summary>
        IPromise contractStarter;
        protected IPromise productStorageResizerReference;
        protected IPromise rawStorageResizerReference;
        /// <summary>
        /// Expand building found by TickFindTerritoryToUnlockAction and focused by
        /// TerritoryUnlocking; TickUnlockTerritoryAction clears it after the unlock finishes.
        /// </summary>
        IPlacingBuilding territoryExpandBuilding;
        IPromise territoryExpandingProcess;
        /// <summary>
        /// Chance per tick that TickShouldCollectWorldDecorAction succeeds; 0.1 means roughly one
        /// tick in ten.
        /// </summary>
        public static float decorCollectionActionProbability = 0.1f;

        /// <summary>
        /// Reads the number shown on the HUD achievements counter and succeeds only when the
        /// counter object is active and that number is above zero; for example an active widget
        /// showing "3" gives Success.
        /// </summary>
        public override BehaveResult TickHasAchievementAction(Tree sender)
        {
            var contexWidget = WindowService.ContextWidgetHUD;
            HUDAchievementsWidget achievementsWidget = contexWidget.View._.AchievementsButton;
            ButtonLinks widget = achievementsWidget.CountWidget;
            int val;
            // TryParse leaves val at 0 when the text is not a number, so empty or non-numeric text
            // counts as no achievements.
            int.TryParse(widget.Value.Text, out val);
            if(widget.GameObject.GetActive() && val > 0)
            {
                return BehaveResult.Success;
            }
            else
            {
                return BehaveResult.Failure;
            }
        }

        /// <summary>
        /// Works in three phases across ticks: start AchivementResolver and return Running, keep
        /// returning Running while it is pending, then clear the field and return Failure.
        /// </summary>
        public override BehaveResult TickCollectAchievementsAction(Tree sender)
        {
            // A canceled promise is treated like a missing one, so a canceled run is simply
            // restarted.
            if(achievementResolver == null || achievementResolver.IsCanceled)
            {
                achievementResolver = AchivementResolver().AsCancelable();
                return BehaveResult.Running;
            }

            // while resolving
            if(achievementResolver.IsPending())
                return BehaveResult.Running;

            // Clearing the field lets the next tick start a fresh resolver; completion is reported
            // as Failure, not Success.
            achievementResolver = null;
            return BehaveResult.Failure;
        }

        /// <summary>
        /// Opens the achievements window, then resolves it once per frame until it is hidden. If it
        /// never hides, the coroutine keeps running and TickCollectAchievementsAction keeps
        /// returning Running.
        /// </summary>
        private IEnumerator AchivementResolver()
        {
            var uGuihudWindow = WindowService.ContextWidgetHUD;
            HUDAchievementsWidget hudAchievementsWidget = uGuihudWindow.View._.AchievementsButton;
            WindowService.AchievementsUI.Focus(false);

            // start animation
            yield return null;

            // The frame yielded after Focus gives the window a frame to begin showing before
            // Visible is polled.
            while(WindowService.AchievementsUI.Visible)
            {
                WindowService.AchievementsUI.TryResolve(PlayerAutomation.MainAutomation, out _);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// No check is made; building is always reported as possible.
        /// </summary>
        public override BehaveResult TickCanBuildAction(Tree sender)
        {
            return BehaveResult.Success;
        }

        /// <summary>
        /// Pops the next planned build into currentBuildAction; Failure only when automationCycle
        /// has no build actions left.
        /// </summary>
        public override BehaveResult TickSelectBuildingAction(Tree sender)
        {
            if (automationCycle.buildActions.size > 0)
            {
                currentBuildAction = automationCycle.buildActions.Pop();
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Failure when nothing is selected. The first tick starts BuildActionExecutor, and later
        /// ticks return Running while it is pending. Once it ends, the tick clears the selection
        /// and promise and returns Failure.
        /// </summary>
        public override BehaveResult TickBuildAction(Tree sender)
        {
            // default(GameBehaviorActionInfo) is the empty-selection marker, the same value
            // written back after a build.
            if (currentBuildAction.Equals(default(GameBehaviorActionInfo)))
                return BehaveResult.Failure;

            if (buildAction == null)
            {
                buildAction = BuildActionExecutor(currentBuildAction.buildingEntity).AsCancelable();
                return BehaveResult.Running;
            }

            if (buildAction.IsPending())
                return BehaveResult.Running;

            // Reset after the build completes or stops early, so the next TickSelectBuildingAction
            // can start a new build.
            currentBuildAction = default(GameBehaviorActionInfo);
            buildAction.TryCancel();
            buildAction = null;
            return BehaveResult.Failure;
        }
        /// <summary>
        /// Drives building through the UI. It puts a FakeTaskEntity with a Build objective for this
        /// building ID into IntentService.Task, opens the store and waits until it is shown. It
        /// then resolves and executes the store's action, waiting for it when it is promise-based.
        /// If a construction is then active, it waits for placement, resolves the move context
        /// window and waits for that window to close.
        /// </summary>
        protected IEnumerator BuildActionExecutor(BuildingEntity buildingEntity)
        {
            IntentService.Task = new FakeTaskEntity(ConstructionObjective.Build(buildingEntity.ID), 1);

            IConstructionsWindow window = WindowService.StoreUI;
            window.Focus(true);

            uGUIWindow shopAsUgui = window as uGUIWindow;

            // There is no timeout here. The coroutine waits as long as the store is hidden or
            // still animating its visibility.
            while (shopAsUgui.Visible == false || shopAsUgui.IsVisibilityTransition)
            {
                yield return null;
            }

            shopAsUgui.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction unitAction);
            PromiseUnitAction promiseUnitAction = unitAction as PromiseUnitAction;
            unitAction.Execute(PlayerAutomation.MainAutomation);

            // Only a PromiseUnitAction is awaited; any other action type lets the coroutine go on
            // in the same frame.
            if (promiseUnitAction != null)
                yield return promiseUnitAction.AsPromise();

            // start build process
            if (BuildService.Active.Construction == null)
                yield break;

            // wait uGUI window destruction
            while (shopAsUgui.Visible || shopAsUgui.IsVisibilityTransition)
            {
                // Reaching this loop means a construction became active after the store step.
                // Without one, the coroutine has already ended and nothing is placed.
                yield return null;
            }

            // wait placing building animation
            while (BuildService.Active.Construction.InteractionsBlocked)
            {
                // Polls the active construction until it stops blocking interactions.
                yield return null;
            }

            uGUIMoveContextWindow moveContextWindow = WindowService.MoveContextWindow;
            // The move window gets at most 5 seconds to appear; after that the code resolves it
            // anyway.
            IPromise waitPromise = Promises.PromiseHelpers.Delay(5F);
            while (waitPromise.IsPending() && (moveContextWindow.Visible == false || moveContextWindow.IsVisibilityTransition))
            {
                yield return null;
            }

            // The static flag is set just before the move window is resolved, so it is already set
            // when the resolved action runs. Nothing in this class resets it.
            StartBuildingCommand.RejectNextBuilding = true;

            // Same resolve, execute and await-if-promise sequence as the store step, now on the
            // move window.
            moveContextWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
            promiseUnitAction = action as PromiseUnitAction;
            action.Execute(PlayerAutomation.MainAutomation);

            if (promiseUnitAction != null)
                yield return promiseUnitAction.AsPromise();

            // The coroutine, and with it buildAction, stays pending until the move window has
            // fully closed.
            while (moveContextWindow.IsVisibilityTransition || moveContextWindow.Visible)
            {
                yield return null;
            }

            UnityEngine.Debug.Log("finished build action");
        }

        #region CollectAction
        /// <summary>
        /// Keeps the current selection while its building still has a contract. Otherwise it pops
        /// the next planned collect action. Failure when the queue is empty or the popped building
        /// has no contract.
        /// </summary>
        public override BehaveResult TickSelectVTCollectContractAction(Tree sender)
        {
            if (canHarvestBuilding != null && canHarvestBuilding.Contract != null)
            {
                return BehaveResult.Success;
            }

            if (this.automationCycle.contractCollectActions.size > 0)
            {
                var action = this.automationCycle.contractCollectActions.Pop();
                canHarvestBuilding = action.playerBuilding;
                // The popped building remains in canHarvestBuilding even on this Failure, so
                // TickHarvestAction can still pick it up.
                if (canHarvestBuilding.Contract == null)
                    return BehaveResult.Failure;

                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Takes the first building, in dictionary enumeration order, whose contract is complete
        /// and has a job entity. Buildings already in the planned collect or start queues are
        /// skipped.
        /// </summary>
        public override BehaveResult TickSelectRandomCollectContractAction(Tree sender)
        {
            foreach (KeyValuePair<int, PlayerBuilding> building in GameService.ActivePlayer.City.Entity.buildings)
            {
                PlayerBuilding playerBuilding = building.Value;

                if (BuildingInVillageTradeActions(playerBuilding))
                    continue;

                if (!playerBuilding.HasContract())
                    continue;

                PlayerContract playerContract = playerBuilding.Contract;
                if (!playerContract.IsComplete())
                    continue;

                JobEntity jobEntity = playerContract.JobEntity;
                if (jobEntity == null)
                    continue;

                canHarvestBuilding = playerBuilding;
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Failure only when nothing is running and nothing is selected. Otherwise it starts
        /// Harvesting, returns Running while it is pending, and returns Success when it ends.
        /// </summary>
        public override BehaveResult TickHarvestAction(Tree sender)
        {
            if (harvestingRoutine == null)
            {
                if (canHarvestBuilding == null)
                    return BehaveResult.Failure;

                harvestingRoutine = Harvesting(canHarvestBuilding).AsPromise();
                // Cleared as soon as harvesting starts, so TickCanStoreItemAction fails and a
                // select tick may choose another building while this one is harvested.
                canHarvestBuilding = null;
                return BehaveResult.Running;
            }

            if (harvestingRoutine.IsPending())
                return BehaveResult.Running;

            harvestingRoutine = null;
            return BehaveResult.Success;
        }
        

        /// <summary>
        /// Focuses the camera on the building and waits for the camera motion and the craft
        /// window's visibility animation. It then waits up to 5 more seconds for the camera to
        /// settle. Finally it either clicks the building icon to collect or resolves the first item
        /// view in the craft window.
        /// </summary>
        protected IEnumerator Harvesting(PlayerBuilding harvestBuilding)
        {
            IPlacingBuilding placingBuilding = harvestBuilding.GetPlacingBuilding();
            if (placingBuilding == null)
                yield break;

            // place before contract window opened
            placingBuilding.BuildingIconManager.Focuser.Focus();

            // focus can be delayed (for some reasons) so we have to wait it too
            yield return CameraControl.Mono.WaitForMotionComplete();

            var craftWindow = WindowRegistry.Mono.GetWindow<CraftContextWindow>();

            yield return craftWindow.AnimateVisibilityPromise;
            craftWindow.SetDirty();

            IPromise promise = Promises.PromiseHelpers.Delay(5F);
            // Stops waiting once camera movement per frame is 0.1 or less, or after 5 seconds,
            // whichever comes first. The window is marked dirty every frame meanwhile.
            while (CameraControl.Mono.movementDelta.magnitude > 0.1f && promise.IsPending())
            {
                craftWindow.SetDirty();
                yield return null;
            }

            // Collecting by icon click is tried first. The fallback resolves the first inventory
            // item view and does nothing when there are no views.
            if (placingBuilding.BuildingIconManager.CanCollectContractOnClick())
            {
                placingBuilding.BuildingIconManager.OnUIClick();
            }
            else
            {
                var view = craftWindow._.Inventory._.DataGroup.itemViews.FirstOrDefault();
                if (view != null)
                    view.Resolve(null);
            }
        }

        #endregion

        #region ProcessAnalyzeAction

        /// <summary>
        /// Asks the selected contract's CanDeposit with false. Any result of zero or more gives
        /// Success; only a negative result gives Failure.
        /// </summary>
        public override BehaveResult TickCanStoreItemAction(Tree sender)
        {
            if(canHarvestBuilding == null || canHarvestBuilding.Contract == null)
                return BehaveResult.Failure;

            int limit = canHarvestBuilding.Contract.CanDeposit(GameService.ActivePlayer, false);
            if (limit >= 0)
            {
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }
        #endregion

        #region LevelupAction

        /// <summary>
        /// Also polled by Ticker after every tree tick, outside the tree.
        /// </summary>
        public override BehaveResult TickLevelupPlayingAction(Tree sender)
        {
            return WindowService.LevelupUI.Visible ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// The window is resolved once and the result is ignored; the tick always succeeds.
        /// </summary>
        public override BehaveResult TickClickOnLevelupWindowAction(Tree sender)
        {
            WindowService.LevelupUI.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
            return BehaveResult.Success;
        }

        public override BehaveResult TickQuicksaveAction(Tree sender)
        {
            OnAfterLevelup();
            return BehaveResult.Success;
        }

        /// <summary>
        /// Serializes the current player save to XML and converts it to bytes. It writes them to
        /// GameSaveService.DirectoryPath as an ".xml" file named with a level prefix. At level 12
        /// the prefix is "quicksave_levelup_12".
        /// </summary>
        public static void OnAfterLevelup()
        {
            PlayerSave save = GameService.Active.PlayerService.Save;
            string xml = GameService.Active.SaveService.PlayerSaveToXml(save);
            byte[] bytes = GameSaveService.TextToBytes(xml);
            int level = save.player.Level;
            var e = new GameSaveService.SaveFileInfo();
            e.prefix = string.Concat("quicksave_", "levelup_", level);
            e.fileType = ".xml";
            e.version = save.Version;
            int status = GameSaveService.WriteSaveToFile(GameSaveService.DirectoryPath, e, bytes, false);
            GameSaveService.SaveFileInfo quickSaveInfoXml = GameSaveService.GetQuickSaveInfoXml(save.Version);
        }
        #endregion

        #region OpenAction
        /// <summary>
        /// Only checks that planned open actions remain; TickSelectToOpenAction pops them.
        /// </summary>
        public override BehaveResult TickNeedToOpenAction(Tree sender)
        {
            return automationCycle.openActions.size > 0 ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// The popped action is consumed even when its building is null and the tick fails.
        /// </summary>
        public override BehaveResult TickSelectToOpenAction(Tree sender)
        {
            if (automationCycle.openActions.size > 0)
            {
                var action = automationCycle.openActions.Pop();
                nextOpen = action.playerBuilding;
                if (nextOpen != null)
                    return BehaveResult.Success;

                return BehaveResult.Failure;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Clicks the building icon in the same tick and clears nextOpen, without waiting. When the
        /// building has no placing object, nextOpen stays set.
        /// </summary>
        public override BehaveResult TickOpenAction(Tree sender)
        {
            if (nextOpen == null)
                return BehaveResult.Failure;

            IPlacingBuilding placingBuilding = nextOpen.GetPlacingBuilding();
            if(placingBuilding == null)
                return BehaveResult.Failure;

            placingBuilding.BuildingIconManager.OnUIClick();
            nextOpen = null;
            return BehaveResult.Success;
        }
        #endregion

        /// <summary>
        /// Collects store items from the Business and Industry categories into a pooled array. It
        /// picks one at random among those allowed and affordable, and returns the array to the
        /// pool. Failure when the pick is null.
        /// </summary>
        public override BehaveResult TickCanBuildRandomBuildingAction(Tree sender)
        {
            var runtimeStruct = DynamicArray<BuildingEntity>.Lazy.Get();
            for (int i = 0; i < AllowedCategories.size; i++)
            {
                var category = AllowedCategories.array[i];
                StoreViewModel.GetItemsByCategory(category, runtimeStruct);
            }

            randomBuildingToBuild = runtimeStruct.Where((x) => AutomationTools.AllowedToBuild(x) && AutomationTools.HaveResourcesToBuild(x)).GetRandom();
            // Only the picked entity is kept in randomBuildingToBuild, so the pooled array can go
            // back before the result is checked.
            DynamicArray<BuildingEntity>.Lazy.Return(ref runtimeStruct);

            if (randomBuildingToBuild == null)
                return BehaveResult.Failure;

            return BehaveResult.Success;
        }

        /// <summary>
        /// Same three phases as TickBuildAction, for the randomly picked building; it also ends
        /// with Failure and clears the target.
        /// </summary>
        public override BehaveResult TickBuildRandomBuildingAction(Tree sender)
        {
            if (randomBuildingToBuild == null)
                return BehaveResult.Failure;

            if (buildAction == null)
            {
                buildAction = BuildActionExecutor(randomBuildingToBuild).AsCancelable();
                return BehaveResult.Running;
            }

            if (buildAction.IsPending())
                return BehaveResult.Running;

            randomBuildingToBuild = null;
            buildAction.TryCancel();
            buildAction = null;
            return BehaveResult.Failure;
        }

        #region SpeedupTaskAction

        /// <summary>
        /// Takes the largest timeLeft among planned wait actions and then clears that list. For
        /// times of 30, 120 and 45 this gives 120. Failure when the result is zero or less.
        /// </summary>
        public override BehaveResult TickCalculateTimeToSpeedupAction(Tree sender)
        {
            this.waitTime = this.automationCycle.waitActions.GetMax(x => x.timeLeft);
            this.automationCycle.waitActions.Clear();

            if (this.waitTime <= 0)
                return BehaveResult.Failure;

            return BehaveResult.Success;
        }

        /// <summary>
        /// Moves the game clock offset forward by waitTime seconds, so 120 skips two minutes.
        /// Zeroing it means a repeated tick adds nothing.
        /// </summary>
        public override BehaveResult TickSpeedupAction(Tree sender)
        {
            GameTime.AccumulateOffset(TimeSpan.FromSeconds(waitTime));
            waitTime = 0;
            return BehaveResult.Success;
        }
        #endregion

        #region Plants

        public override BehaveResult TickTestStartContractAction(Tree sender)
        {
            return BehaveResult.Success;
        }
        
        #region SelectAction
        /// <summary>
        /// Returns Running while a start is in progress, so nextAction cannot be overwritten
        /// mid-start. Otherwise it pops the next planned contract start; Failure when none remain.
        /// </summary>
        public override BehaveResult TickSelectVTStartContractAction(Tree sender)
        {
            if (contractStarter != null && contractStarter.IsPending())
                return BehaveResult.Running;

            if (automationCycle.contractStartActions.size > 0)
            {
                nextAction = automationCycle.contractStartActions.Pop();
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }
        #endregion

        #region PlantAction
        /// <summary>
        /// Starts StartContract for the selected action and returns Running until it ends, then
        /// Success. Failure when nothing is selected and nothing is running.
        /// </summary>
        public override BehaveResult TickPlantAction(Tree sender)
        {
            if (contractStarter == null)
            {
                if (nextAction.Equals(default(GameBehaviorActionInfo)))
                    return BehaveResult.Failure;

                contractStarter = StartContract(nextAction).AsPromise();
                // Cleared at start so a later tick cannot start the same action again.
                nextAction = default(GameBehaviorActionInfo);
                return BehaveResult.Running;
            }

            if (contractStarter.IsPending())
                return BehaveResult.Running;

            contractStarter = null;
            return BehaveResult.Success;
        }
        #endregion

        /// <summary>
        /// Logs the action, the number of planned starts left and the job price, one entry per
        /// line. It then focuses the building and waits for the craft window. Finally it resolves
        /// the item view whose item is this job entity, doing nothing when no view matches.
        /// </summary>
        protected IEnumerator StartContract(GameBehaviorActionInfo gameBehaviorAction)
        {
            StringBuilder debugStr = new StringBuilder();
            debugStr.Append("Starting contract for ");
            debugStr.Append(gameBehaviorAction.ToString());
            debugStr.AppendLine("contract starts left " + this.automationCycle.contractStartActions.Count);
            debugStr.AppendLine("### PRICE ###");
            foreach (var gameEntityCount in gameBehaviorAction.jobEntity.price)
            {
                debugStr.AppendLine(gameEntityCount.ToString());
            }

            Debug.Log(debugStr.ToString());

            // place before contract window opened
            gameBehaviorAction.playerBuilding.GetPlacingBuilding().BuildingIconManager.Focuser.Focus();

            CraftContextWindow craftContextWindow = WindowService.CraftWindow;
            // to prevent reject because working UI is transing state
            yield return craftContextWindow.AnimateVisibilityPromise;

            // After the visibility animation, the window gets up to 6 more seconds to report
            // itself visible before the item lookup runs regardless.
            IPromise promise = Promises.PromiseHelpers.Delay(6F);
            while (craftContextWindow.Visible == false && promise.IsPending())
            {
                yield return null;
            }

            // The view is matched by comparing its item with the job entity using ==.
            var view = craftContextWindow._.Inventory._.DataGroup.itemViews
                .FirstOrDefault(x => x.item == gameBehaviorAction.jobEntity);

            if (view != null)
                view.Resolve(null);
            yield break;
        }
         #endregion

        /// <summary>
        /// True when the building already appears in the planned collect or contract-start queues.
        /// Both selection and job filling skip such buildings so that one building is not planned
        /// twice.
        /// </summary>
        protected bool BuildingInVillageTradeActions(PlayerBuilding playerBuilding)
        {
            for (int i = 0; i < automationCycle.contractCollectActions.size; i++)
            {
                GameBehaviorActionInfo actionInfo = automationCycle.contractCollectActions.array[i];
                if (actionInfo.playerBuilding == playerBuilding)
                    return true;
            }

            for (int i = 0; i < automationCycle.contractStartActions.size; i++)
            {
                GameBehaviorActionInfo actionInfo = automationCycle.contractStartActions.array[i];
                if (actionInfo.playerBuilding == playerBuilding)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// For each building not already planned, asks AutomationTools for an action for every job
        /// ID of its building entity and keeps only StartContract actions. A building with three
        /// jobs can add up to three entries.
        /// </summary>
        public void FillAllJobs(DynamicArray<GameBehaviorActionInfo> plantStructs)
        {
            foreach (var building in GameService.ActivePlayer.City.Entity.buildings)
            {
                PlayerBuilding playerBuilding = building.Value;

                if (BuildingInVillageTradeActions(playerBuilding))
                    continue;

                var buildingEntity = playerBuilding.GetBuilding();
                DynamicArray<int> jobsEntityID = buildingEntity.jobs;

                for (int i = 0; i < jobsEntityID.size; i++)
                {
                    int jobID = jobsEntityID[i];
                    JobEntity playerJobEntity = GameData.Jobs.GetByID(jobID);
                    GameBehaviorActionInfo butStruct;
                    AutomationTools tools = new AutomationTools();
                    bool success = tools.GetGameAction(playerJobEntity, playerBuilding, out butStruct);

                    if (success && butStruct.type == GameBehaviorActionType.StartContract)
                    {
                        plantStructs.Add(butStruct);
                    }
                }
            }
        }

        #region AutoStorages
        /// <summary>
        /// Return condition can we resize storage or not
        /// </summary>
        private bool canResizeProductStorage
        {
            get { return GameService.ActivePlayerService.CanResizeStorage(StorageType.product); }
        }

        /// <summary>
        /// Return condition can we resize storage or not
        /// </summary>
        private bool canResizeResourceStorage
        {
            get { return GameService.ActivePlayerService.CanResizeStorage(StorageType.resources); }
        }

        /// <summary>
        /// Condition tick that only checks whether the product storage can be resized now.
        /// </summary>
        public override BehaveResult TickCanResizProductStorageAction(Tree sender)
        {
            return (canResizeProductStorage) ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// Failure once canResizeProductStorage is false. While it is true, each tick either waits
        /// on the running resizer or starts a new one, and returns Running.
        /// </summary>
        public override BehaveResult TickResizeProductStorageAction(Tree sender)
        {
            if (!canResizeProductStorage)
                return BehaveResult.Failure;

            // resizing in progress, so pending that operation
            if (productStorageResizerReference.IsPending())
                return BehaveResult.Running;

            // call resizer
            if (!productStorageResizerReference.IsPending())
            {
                productStorageResizerReference = ProductStorageReizer().AsPromise();
                return BehaveResult.Running;
            }

            productStorageResizerReference = null;
            return BehaveResult.Success;
        }

        public override BehaveResult TickCanResizeResourceStorageAction(Tree sender)
        {
            return (canResizeResourceStorage) ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// Same flow as TickResizeProductStorageAction, for the raw resource storage and its own
        /// promise field.
        /// </summary>
        public override BehaveResult TickResizeResourceStorageAction(Tree sender)
        {
            if (!canResizeResourceStorage)
                return BehaveResult.Failure;

            // resizing in progress, so pending that operation
            if (rawStorageResizerReference.IsPending())
                return BehaveResult.Running;

            // call resizer
            if (!rawStorageResizerReference.IsPending())
            {
                rawStorageResizerReference = RawStorageReizer().AsPromise();
                return BehaveResult.Running;
            }

            rawStorageResizerReference = null;
            return BehaveResult.Success;
        }

        /// <summary>
        /// Focuses the product storage building and waits 1 second of Unity scaled time. It then
        /// waits up to 3 more seconds for the inventory window, resolves it and awaits the resolved
        /// action as a promise.
        /// </summary>
        private IEnumerator ProductStorageReizer()
        {

            IPlacingBuilding placingBuilding = BuildingManager.GetProductStorage();
            placingBuilding.Focuser().Focus();

            uGUIInventoryWindow uGUIExpandStorageWindow = WindowService.InventoryWindow;
            yield return new WaitForSeconds(1);

            IPromise promise = Promises.PromiseHelpers.Delay(3F);
            while (!uGUIExpandStorageWindow.Visible && promise.IsPending())
            {
                yield return null;
            }

            uGUIExpandStorageWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
            yield return action.AsPromise();
        }

        /// <summary>
        /// Same steps as ProductStorageReizer, started from the raw storage building.
        /// </summary>
        private IEnumerator RawStorageReizer()
        {
            IPlacingBuilding placingBuilding = BuildingManager.GetRawStorage();
            placingBuilding.Focuser().Focus();
            uGUIInventoryWindow uGUIExpandStorageWindow = WindowService.InventoryWindow;
            yield return new WaitForSeconds(1);

            IPromise promise = Promises.PromiseHelpers.Delay(3F);
            while (!uGUIExpandStorageWindow.Visible && promise.IsPending())
            {
                yield return null;
            }

            uGUIExpandStorageWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
            yield return action.AsPromise();
        }
        #endregion

        #region TerritoryUnlock

        /// <summary>
        /// Walks the default city's territories and skips unlocked ones. The first territory that
        /// can be unlocked and has an expand building is stored in territoryExpandBuilding and
        /// gives Success. Failure when the city, its map or its territories are missing, or no
        /// territory qualifies.
        /// </summary>
        public override BehaveResult TickFindTerritoryToUnlockAction(Tree sender)
        {
            PlayerCity city = GameService.ActivePlayer.country.GetDefaultCity();
            IPlacingBuilding expandBuilding = null;

            if (city != null && city.Map != null && city.Map.Territories != null)
            {
                var territoryIdentifiers = city.Map.Territories.Keys;
                foreach (int id in territoryIdentifiers)
                {
                    bool isUnlocked = city.IsTerritoryUnlocked(id);

                    if (isUnlocked)
                        continue;

                    DynamicArray<GameEntityCount> requestList = DynamicArray<GameEntityCount>.Lazy.Get();
                    MapTerritory territory = city.Map.GetTerritory(id);

                    // CanUnlockTerritory also fills requestList; this tick uses only the bool
                    // result.
                    bool canUnlock = city.CanUnlockTerritory(territory.TerritoryEntity, requestList);
                    if (canUnlock)
                    {
                        // The field is written for every unlockable territory, so a territory with
                        // no expand building writes null here and the search goes on.
                        territoryExpandBuilding = expandBuilding = territory.GetTerritoryExpand(false);
                        if (expandBuilding != null)
                            break;

                        DynamicArray<GameEntityCount>.Lazy.Return(ref requestList);
                    }
                }
            }

            if (expandBuilding != null)
                return BehaveResult.Success;

            return BehaveResult.Failure;
        }

        /// <summary>
        /// For each locked territory that cannot be unlocked and reports requested entities, those
        /// requests are pushed into automationCycle, calculated and cleared, one territory at a
        /// time. The tick always returns Failure, whatever was planned.
        /// </summary>
        public override BehaveResult TickCalculateTerritoryLackingResourcesAction(Tree sender)
        {
            PlayerCity city = GameService.ActivePlayer.country.GetDefaultCity();
            if (city != null && city.Map != null && city.Map.Territories != null)
            {
                var territoryIdentifiers = city.Map.Territories.Keys;
                foreach (int id in territoryIdentifiers)
                {
                    bool isUnlocked = city.IsTerritoryUnlocked(id);

                    if (isUnlocked)
                        continue;

                    DynamicArray<GameEntityCount> requestList = DynamicArray<GameEntityCount>.Lazy.Get();
                    MapTerritory territory = city.Map.GetTerritory(id);
                    bool canUnlock = city.CanUnlockTerritory(territory.TerritoryEntity, requestList);

                    if (!canUnlock && requestList.Count > 0)
                    {
                        automationCycle.PushRequests(requestList);
                        automationCycle.Calculate();
                        automationCycle.ClearRequests();
                    }
                    else
                    {
                        DynamicArray<GameEntityCount>.Lazy.Return(ref requestList);
                    }
                }
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Failure when there is no expand building or it is disposed. Otherwise it runs
        /// TerritoryUnlocking, returning Running while it is pending.
        /// </summary>
        public override BehaveResult TickUnlockTerritoryAction(Tree sender)
        {
            bool notExists = territoryExpandBuilding == null || territoryExpandBuilding.IsDisposed;
            if (notExists)
            {
                return BehaveResult.Failure;
            }
            else
            {
                if (territoryExpandingProcess == null)
                {
                    territoryExpandingProcess = TerritoryUnlocking().AsPromise();
                    return BehaveResult.Running;
                }
                else
                {
                    if (territoryExpandingProcess.IsPending())
                        return BehaveResult.Running;

                    // Both fields are cleared after the unlock coroutine ends, and the tick
                    // reports Failure, as the build ticks do.
                    territoryExpandingProcess = null;
                    territoryExpandBuilding = null;
                    return BehaveResult.Failure;
                }
            }
        }

        /// <summary>
        /// Focuses the expand building and waits three frames for the locked-territory window. It
        /// then calls TryResolve on that window once and waits one more frame.
        /// </summary>
        private IEnumerator TerritoryUnlocking()
        {
            UIConstructionFocus focuser = territoryExpandBuilding.Focuser();
            focuser.Focus();

            LockedTerritoryWindow lockedTerritoryWindow = WindowService.LockedTerritoryWindow;

            yield return null;

            yield return null;

            yield return null;

            lockedTerritoryWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);

            yield return null;
        }
        #endregion

        #region TradeActions

        /// <summary>
        /// Success as soon as one active village trade gives a CanWithdraw result of zero or more.
        /// </summary>
        public override BehaveResult TickAnyFulfilledTradesAction(Tree sender)
        {
            DynamicArray<PlayerTrade> activeVillageTrades = GameService.ActivePlayer.Trades.ActiveVillageTrades;
            for (int i = 0; i < activeVillageTrades.size; i++)
            {
                PlayerTrade trade = activeVillageTrades.array[i];
                int limit = trade.CanWithdraw(GameService.ActivePlayer);
                if (limit >= 0)
                {
                    return BehaveResult.Success;
                }
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Opens the trade tasks UI and takes the first available task whose CanWithdraw is zero or
        /// more. It selects that task in the view and confirms it through the model. Failure when
        /// the view is missing or no task qualifies.
        /// </summary>
        public override BehaveResult TickFihishFulfilledTradeAction(Tree sender)
        {
            VillageTradesUI ui = WindowService.TradeTasksUI;
            ui.Open();
            if (ui.View == null)
                return BehaveResult.Failure;

            for (int i = 0; i < ui.model.AvailableTasks.Count; i++)
            {
                PlayerTrade trade = ui.model.AvailableTasks[i];
                int limit = trade.CanWithdraw(GameService.ActivePlayer);
                if (limit >= 0)
                {
                    ui.View.SelectTask(trade, true);
                    ui.model.ConfirmTrade(trade);
                    return BehaveResult.Success;
                }
            }
            return BehaveResult.Failure;
        }

        #endregion

        #region QuestAreaActions

        public override BehaveResult TickHasActionsAction(Tree sender)
        {
            bool hasActions = HasActions();
            return hasActions ? BehaveResult.Success : BehaveResult.Failure;

        }

        /// <summary>
        /// Builds a DefaultAvailableCommerceAgent, with a copy of the job's price, for each quest
        /// job that is not a crop job and that the player cannot pay for now. PushAims filters
        /// these into currentAims. Success counts agents built, not queued, so a full queue still
        /// gives Success.
        /// </summary>
        public override BehaveResult TickDefineQuestAimsAction(Tree sender)
        {
            var availableCommerceAgents = DynamicArray<IAvailableCommerceAgent>.Lazy.Get();
            foreach (var jobEntity in GetQuestJobEntities())
            {
                var res = jobEntity.IsCropJob || GameService.ActivePlayer.CanWithdraw(jobEntity.price);
                if (!res)
                {
                    var impl = new DefaultAvailableCommerceAgent();
                    impl.context = jobEntity;
                    impl.price.AddRange(jobEntity.price);
                    impl.Available = true;
                    availableCommerceAgents.Add(impl);
                }
            }

            PushAims(availableCommerceAgents);
            int result = availableCommerceAgents.Count;
            DynamicArray<IAvailableCommerceAgent>.Lazy.Return(ref availableCommerceAgents);
            return result > 0 ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// Offers all active village trades as aims. They are shuffled, then sorted so quest trades
        /// come first. The copy is cast to IEnumerable&lt;IAvailableCommerceAgent&gt; because
        /// PlayerTrade is used as an agent here.
        /// </summary>
        public override BehaveResult TickDefineTradeAimsAction(Tree sender)
        {
            DynamicArray<IAvailableCommerceAgent> result = DynamicArray<IAvailableCommerceAgent>.Lazy.Get();
            DynamicArray<Trades.PlayerTrade> villageTrades = DynamicArray<Trades.PlayerTrade>.Lazy.Get();
            villageTrades.AddRange(GameService.ActivePlayer.Trades.ActiveVillageTrades);
            villageTrades.Shuffle();
            villageTrades.Sort(PlayerQuestTradeComparer.Default);

            result.AddRange((IEnumerable<IAvailableCommerceAgent>)villageTrades);
            DynamicArray<Trades.PlayerTrade>.Lazy.Return(ref villageTrades);

            PushAims(result);
            int resultCount = result.Count;
            DynamicArray<IAvailableCommerceAgent>.Lazy.Return(ref result);
            return resultCount > 0 ? BehaveResult.Success : BehaveResult.Failure;
        }

        /// <summary>
        /// Failure with no aims. Otherwise it plans every quest job that can start now, either free
        /// per FieldToolManager or affordable. For each aim that cannot be withdrawn, it collects
        /// the missing resources and plans them as requests. Success only if automationCycle then
        /// holds solutions.
        /// </summary>
        public override BehaveResult TickCreateActionsAction(Tree sender)
        {
            var isEmpty = currentAims.IsNullOrEmpty();
            if (isEmpty)
            {
                return BehaveResult.Failure;
            }
            else
            {
                foreach (var jobEntity in GetQuestJobEntities())
                {
                    var res = FieldToolManager.AllowStartJobWithoutPaying(jobEntity) || GameService.ActivePlayer.CanWithdraw(jobEntity.price);
                    if (res)
                    {
                        automationCycle.PushJob(jobEntity);
                    }
                }

                DynamicArray<DynamicArray<GameEntityCount>> requestsLists = DynamicArray<DynamicArray<GameEntityCount>>.Lazy.Get();

                foreach (var agent in currentAims)
                {
                    DynamicArray<GameEntityCount> playerTradeRequest = new DynamicArray<GameEntityCount>();
                    // A negative limit means the aim cannot be met yet; playerTradeRequest, filled
                    // by CanWithdraw, is then the input for GetMissedResources.
                    int limit = agent.CanWithdraw(GameService.ActivePlayer, playerTradeRequest);
                    DynamicArray<GameEntityCount> missed = DynamicArray<GameEntityCount>.Lazy.Get();

                    // if we could not reach aim,
                    // request missed resources.
                    if (limit < 0)
                    {
                        GameService.ActivePlayerService.GetMissedResources(playerTradeRequest, missed);
                        requestsLists.Add(missed);
                    }
                    else
                    {
                        DynamicArray<GameEntityCount>.Lazy.Return(missed);
                    }

                }

                int requestCount = requestsLists.size;
                for (int i = 0; i < requestCount; i++)
                {
                    DynamicArray<GameEntityCount> request = requestsLists.array[i];
                    // ClearRequests after each Calculate means every calculation sees only one
                    // aim's missing resources.
                    automationCycle.PushRequests(request);
                    automationCycle.Calculate();
                    automationCycle.ClearRequests();
                }

                DynamicArray<DynamicArray<GameEntityCount>>.Lazy.Return(ref requestsLists);

                if (!HasActions())
                    return BehaveResult.Failure;


                return BehaveResult.Success;
            }
        }

        /// <summary>
        /// Success, meaning aims should be recalculated, when the queue is empty or its head is no
        /// longer available. Such a head is dequeued, one per tick. Failure while the head is still
        /// valid.
        /// </summary>
        public override BehaveResult TickShouldRecalculateAimsAction(Tree sender)
        {
            var isEmpty = currentAims.IsNullOrEmpty();
            if (isEmpty)
            {
                return BehaveResult.Success;
            }
            else
            {
                IAvailableCommerceAgent aim = currentAims.Peek();
                var available = AimAvailable(aim);
                if (!available)
                {
                    currentAims.Dequeue();
                    return BehaveResult.Success;
                }
                else
                {
                    return BehaveResult.Failure;
                }
            }
        }

        #region Utils

        /// <summary>
        /// Enqueues aims in array order while the queue is below maxConcurrentTrades, skipping aims
        /// already queued or unavailable. With a cap of 1 and an empty queue, only the first
        /// available aim enters.
        /// </summary>
        private void PushAims(DynamicArray<IAvailableCommerceAgent> availableCommerceAgents)
        {
            for (int i = 0; i < availableCommerceAgents.size; i++)
            {
                IAvailableCommerceAgent aim = availableCommerceAgents.array[i];
                if ((currentAims.Count < maxConcurrentTrades) && !currentAims.Contains(aim) && AimAvailable(aim))
                {
                    currentAims.Enqueue(aim);
                }
            }
        }

        protected bool HasActions()
        {
            return automationCycle.solutions.Count > 0;
        }

        /// <summary>
        /// False when the agent's Available flag is off. A PlayerTrade stays available while it is
        /// among the active village trades. A DefaultAvailableCommerceAgent stays available while
        /// its job is still a quest job. Any other agent type gives false.
        /// </summary>
        protected bool AimAvailable(IAvailableCommerceAgent currentPlayerTrade)
        {
            if (!currentPlayerTrade.Available)
                return false;

            if (currentPlayerTrade is PlayerTrade)
            {
                PlayerTrade trade = currentPlayerTrade as PlayerTrade;
                return GameService.ActivePlayer.Trades.ActiveVillageTrades.Contains(trade);
            }

            DynamicArray<JobEntity> teskTradesJobs = DynamicArray<JobEntity>.Lazy.Get();
            teskTradesJobs.AddRange(GetQuestJobEntities());

            if (currentPlayerTrade is DefaultAvailableCommerceAgent)
            {
                DefaultAvailableCommerceAgent jobTrade = currentPlayerTrade as DefaultAvailableCommerceAgent;
                JobEntity job = jobTrade.context as JobEntity;
                if (teskTradesJobs.Contains(job))
                    return true;
            }

            DynamicArray<JobEntity>.Lazy.Return(ref teskTradesJobs);

            return false;
        }
        #endregion

        #endregion

        #region PopupActions

        /// <summary>
        /// Resolves the offer window and returns Running rather than Success, so the node keeps
        /// resolving each tick until the window is hidden and the tick fails.
        /// </summary>
        public override BehaveResult TickResolveOfferWindowAction(Tree sender)
        {
            bool visible = WindowService.OfferWindow.Visible;

            if (!visible)
                return BehaveResult.Failure;

            WindowService.OfferWindow.TryResolve(PlayerAutomation.MainAutomation, out _);

            return BehaveResult.Running;
        }

        /// <summary>
        /// Like the popup ticks that follow: Failure while the window is hidden, otherwise one
        /// TryResolve and Success.
        /// </summary>
        public override BehaveResult TickResolveDialogWindowAction(Tree sender)
        {
            bool visible = WindowService.DialogUI.Visible;

            if (!visible)
                return BehaveResult.Failure;

            WindowService.DialogUI.TryResolve(PlayerAutomation.MainAutomation, out _);

            return BehaveResult.Success;
        }

        public override BehaveResult TickResolveOpenChestUIAction(Tree sender)
        {
            RewardsSplash uIRewardsSplash = WindowService.RewardsSplash;

            if (!uIRewardsSplash.Visible)
                return BehaveResult.Failure;

            uIRewardsSplash.TryResolve(PlayerAutomation.MainAutomation, out _);

            return BehaveResult.Success;
        }

        public override BehaveResult TickResolveChestsUIAction(Tree sender)
        {
            ChestsUI chestsUI = WindowService.ChestsUI;

            if (!chestsUI.Visible)
                return BehaveResult.Failure;

            chestsUI.TryResolve(PlayerAutomation.MainAutomation, out _);
            return BehaveResult.Success;
        }


        /// <summary>
        /// A reputation levelup window that is enabled is resolved first. Otherwise the HUD
        /// CharLevelup button is clicked, but only if the HUD is visible, the button is active, it
        /// lies on screen and it is not fully transparent.
        /// </summary>
        public override BehaveResult TickProfLevelupResolveAction(Tree sender)
        {
            var contextWidget = WindowService.ContextWidgetHUD;
            ReputationLevelupUI ul = WindowService.ReputationLevelupUI;

            var repLevel = contextWidget.CharLevelup;
            // The button's screen rectangle is tested for overlap with (0, 0, Screen.width,
            // Screen.height). On a 1920x1080 screen, a rectangle starting at x 2000 does not
            // overlap, so it counts as off screen.
            var repLevelRect = repLevel.RectTransform.GetScreenRect(true);
            int sw = Screen.width;
            int sh = Screen.height;
            var screenRect = new Rect(0, 0, sw, sh);

            bool isVisible = screenRect.Overlaps(repLevelRect);                // check intersect with screen rect

            if (ul.enabled)
            {
                ul.TryResolve(PlayerAutomation.MainAutomation, out _);
                return BehaveResult.Success;
            }

            // The true argument includes inactive children in the CanvasGroup search; an alpha of
            // exactly 0 counts as hidden.
            var canvasGrp = repLevel.gameObject.GetComponentInChildren<CanvasGroup>(true);
            bool hasAlphaTransparency = canvasGrp.alpha > 0;    // check alpha transparency

            if (contextWidget.Visible && repLevel.isActiveAndEnabled && isVisible && hasAlphaTransparency)
            {
                var actionResolver = new ConcreteButtonClick().UseButton(repLevel.GameObject);
                actionResolver.Execute(PlayerAutomation.MainAutomation);

                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }


        public override BehaveResult TickResolveStorageWindowAction(Tree sender)
        {
            uGUIInventoryWindow storageWindow = WindowService.InventoryWindow;
            if (storageWindow.Visible)
            {
                bool tryResolve = storageWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);

                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        #endregion

        public override BehaveResult TickResolveNotEnoughResourcesAction(Tree sender)
        {
            uGUINotEnoughResourcesWindow notEnoughResourcesWind = WindowService.NotEnoughResourcesWindow;
            if (notEnoughResourcesWind.Visible)
            {
                notEnoughResourcesWind.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Resolves the canoe trading window when it is visible. Otherwise, if an active quest
        /// needs it, the tick focuses the trade port and returns Running, focusing again on each
        /// tick until the window appears.
        /// </summary>
        public override BehaveResult TickResolveTradingWindowAction(Tree sender)
        {
            TradingCanoeUI tradingCanoeUi = WindowService.TradingCanoeUI;
            if (tradingCanoeUi.Visible)
            {
                tradingCanoeUi.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
                return BehaveResult.Success;
            }
            else
            {
                bool needToShow = QuestNeedsCanoeTradingWindow();
                if (needToShow)
                {
                    IPlacingBuilding placingBuilding = BuildingManager.GetTradePort();
                    if (placingBuilding != null && placingBuilding.Focuser() != null)
                    {
                        placingBuilding.Focuser().Focus();
                        return BehaveResult.Running;
                    }

                    return BehaveResult.Failure;
                }

                return BehaveResult.Failure;
            }
        }

        /// <summary>
        /// Always fails, so this action never resolves anything.
        /// </summary>
        public override BehaveResult TickResolveExchangeCollectionAction(Tree sender)
        {
            return BehaveResult.Failure;
        }

        #region QuestTradingWindow
        /// <summary>
        /// Check active quests for the tutorial quest, objectives of which are about opening trading window.
        /// </summary>
        /// <returns>Does active quest with specified objectives exist or not.</returns>
        private bool QuestNeedsCanoeTradingWindow()
        {
            var quests = GameService.ActivePlayer.Quests.Active;
            for (int i = 0; i < quests.Count; i++)
            {
                var quest = quests[i];
                var staticQuestEntity = quest as StaticQuestEntity;
                if (staticQuestEntity == null)
                    continue;

                // Only the first UIObjective task of each static quest is checked, and the quest
                // counts only when its value equals 5.
                var uiObjectiveEntity = staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is UIObjective);
                if (uiObjectiveEntity == null)
                    continue;

                var jobObjective = uiObjectiveEntity.Objective as UIObjective;
                if (jobObjective == null)
                continue;

                if (jobObjective.value == 5)
                    return true;
            }

            return false;
        }
        #endregion QuestTradingWindow

        /// <summary>
        /// Resolves the char order widget only when the first CanvasGroup under it, inactive ones
        /// included, has alpha above 0.
        /// </summary>
        public override BehaveResult TickResolveCharOrderWidgetAction(Tree sender)
        {
            CharOrderWidget charOrderWidget = WindowService.ContextWidgetHUD.CharOrder;

            var canvasGrp = charOrderWidget.GameObject.GetComponentInChildren<CanvasGroup>(true);
            bool hasAlphaVisibility = canvasGrp.alpha > 0;

            if (hasAlphaVisibility)
            {                
                charOrderWidget.Resolve(PlayerAutomation.MainAutomation);
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Gated by the window's own IsAutomationAvailable check rather than by Visible.
        /// </summary>
        public override BehaveResult TickResolveLockedBuildingInfoWindowAction(Tree sender)
        {
            LockedBuildingInfoWindow lockedBuildingInfoWindow = WindowService.LockedBuildingInfoWindow;
            if (lockedBuildingInfoWindow.IsAutomationAvailable())
            {
                lockedBuildingInfoWindow.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        public override BehaveResult TickResolveCollectionsWindowAction(Tree sender)
        {
            TuiCollectionsUI collectionsUI = WindowService.TuiCollectionsUi;
            if (collectionsUI.Visible)
            {
                collectionsUI.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
                return BehaveResult.Success;
            }

            return BehaveResult.Failure;
        }

        public override BehaveResult TickResolveMauiChallengeWindowAction(Tree sender)
        {
            MauiChallengeUI mauiChallengeUi = WindowService.MauiChallengeUI;

            if (!mauiChallengeUi.IsAutomationAvailable())
                return BehaveResult.Failure;

            mauiChallengeUi.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
            return BehaveResult.Success;
        }

        #region CollectWorldDecors
        /// <summary>
        /// UnityEngine.Random.value lies in 0..1; a draw of 0.05 against the default 0.1 succeeds,
        /// while 0.3 fails.
        /// </summary>
        public override BehaveResult TickShouldCollectWorldDecorAction(Tree sender)
        {
            float rand = UnityEngine.Random.value;
            var res = (rand < decorCollectionActionProbability) ? BehaveResult.Success : BehaveResult.Failure;

            return res;
        }

        /// <summary>
        /// Success while the decor manager holds at least one runtime job.
        /// </summary>
        public override BehaveResult TickHasWorldDecorAction(Tree sender)
        {
            var res = DecorManager.Mono.runtimeJobs;

            if(res.size <= 0)
                return BehaveResult.Failure;

            return BehaveResult.Success;
        }

        /// <summary>
        /// Focuses the decor of the first runtime job and clicks it. The result then comes from the
        /// base implementation.
        /// </summary>
        public override BehaveResult TickCollectWorldDecorAction(Tree sender)
        {
            DynamicArray<RuntimeJob> res = DecorManager.Mono.runtimeJobs;

            if (res.size == 0)
                return BehaveResult.Failure;

            RuntimeJob first = res.array[0];

            TaskService.FocusDecorAssist(first.decor);

            first.decor.ClickOnDecor(null);

            return base.TickCollectWorldDecorAction(sender);
        }
        #endregion
    }

}
