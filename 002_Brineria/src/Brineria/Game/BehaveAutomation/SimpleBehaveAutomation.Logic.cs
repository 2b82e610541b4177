/*
 * Runs the automation as a lazily created singleton. SetActive(true) builds the behavior tree
 * once, resets it and starts the Ticker coroutine. Each frame, Ticker skips work while paused,
 * stops the run when the level goals from Initialize's config are met, ticks the tree and handles
 * a visible levelup window. TickAutoclickerLogicAction filters the active quests to those the
 * automation should work on and switches the main player automation on or off when that answer
 * changes. The tap ticks resolve the focused building or the first available decor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Behave.Runtime;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.Game.UI.uGUI.Windows.TradingTasks;
using Promises;
using Project.Game.BehaveAutomation.Configs;
using Project.Game.UI.uGUI.Windows.HUD;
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
        /// Planned actions shared with the action ticks; SetActive(false) and
        /// TickResetAutomationAction reset it.
        /// </summary>
        public AutomationCycle automationCycle;
        private RoutineBehaveResult resolveOfferWindow;
        private Tree behaviorTree;
        /// <summary>
        /// Promise of the running Ticker; SetActive(false) cancels and clears it.
        /// </summary>
        private ICancelablePromise cancelablePromise;
        protected static IBuildingManager buildingManager;

        public SimpleBehaveAutomation()
        {
            this.automationCycle = new AutomationCycle();
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static SimpleBehaveAutomation Mono
        {
            get { return mono ?? (mono = new SimpleBehaveAutomation()); }
        }

        protected static SimpleBehaveAutomation mono;

        #region Activate Action
        public bool AutomationActive { get; protected set; }

        public AutomationConfig Config { get; protected set; }

        public bool IsPaused { get; set; }

        public event Action Finished;

        /// <summary>
        /// Player level when Initialize ran; the baseline for StopAfterLevelIncrement.
        /// </summary>
        private int startLevel;

        /// <summary>
        /// Must run before a run that should stop on its own. Without a Config, RunCompleted stays
        /// false and the run ends only through SetActive(false).
        /// </summary>
        public void Initialize(AutomationConfig config)
        {
            Config = config;
            startLevel = GameService.ActivePlayer.Level;
        }

        /// <summary>
        /// The run ends at the config's MaxLevel, or once StopAfterLevelIncrement levels were
        /// gained and the player is at least at StopAfterLevelIncrementMinLevel.
        /// </summary>
        private bool RunCompleted()
        {
            if (Config == null)
                return false;

            int level = GameService.ActivePlayer.Level;
            if (Config.MaxLevel != null && level >= Config.MaxLevel.Value)
                return true;

            // With startLevel 10, StopAfterLevelIncrement 3 and StopAfterLevelIncrementMinLevel
            // 15, level 13 gains 3 levels but is below 15, so the run continues; it stops at 15. A
            // MaxLevel of 20 stops at 20 regardless.
            return Config.StopAfterLevelIncrement != null
                && level - startLevel >= Config.StopAfterLevelIncrement.Value
                && (Config.StopAfterLevelIncrementMinLevel == null || level >= Config.StopAfterLevelIncrementMinLevel.Value);
        }

        public static IBuildingManager BuildingManagerReference
        {
            // Looked up from Services on first use and cached in the static field.
            get { return buildingManager ?? (buildingManager = Services.Get<IBuildingManager>(null)); }
        }

        /// <summary>
        /// true creates the tree once, using the Simple tree with NewCollection1, resets it and
        /// starts Ticker. false resets automationCycle, cancels Ticker and any build, and switches
        /// the main player automation off.
        /// </summary>
        public void SetActive(bool state)
        {
            if (state)
            {
                Debug.Log("STARTING BEHAVE AUTOMATION");

                if (behaviorTree == null)
                {
                    behaviorTree = BLAutomation.InstantiateTree(BLAutomation.TreeType.Simple, this);
                    behaviorTree.ActiveCollection = BLAutomation.InstantiateCollection(BLAutomation.CollectionType.NewCollection1);
                }

                // Runs on every start, also when the tree is reused from an earlier run.
                behaviorTree.Reset();

                cancelablePromise = Ticker().AsCancelable();
                AutomationActive = true;
            }
            else
            {
                Debug.Log("STOPPING BEHAVE AUTOMATION");

                automationCycle.Reset();

                cancelablePromise.TryCancel();
                buildAction.TryCancel();

                buildAction = null;
                cancelablePromise = null;
                AutomationActive = false;
                PlayerAutomation.MainAutomationSetActive(false);
            }
        }

        protected IEnumerator Ticker()
        {
            while (true)
            {
                // While paused, the completion check and tree ticks are skipped, but the coroutine
                // stays alive.
                if (IsPaused)
                {
                    yield return null;
                    continue;
                }

                // Checked before the tree ticks. SetActive(false) cancels this coroutine's
                // promise, then Finished is raised and the loop ends.
                if (RunCompleted())
                {
                    SetActive(false);
                    if (Finished != null)
                        Finished();
                    yield break;
                }

                // evaluate tick of tree
                if (behaviorTree != null)
                    behaviorTree.Tick();

                // check if levelup has finished
                if ( TickLevelupPlayingAction(behaviorTree) == BehaveResult.Success && behaviorTree != null)
                {
                    // After every tree tick, a visible levelup window is resolved here and the
                    // tree reset, whichever branch the tree was in.
                    TickClickOnLevelupWindowAction(behaviorTree);
                    behaviorTree.Reset();
                }

                yield return null;
            }
        }
        #endregion

        #region LogicActions

        /// <summary>
        /// Last answer of TickAutoclickerLogicAction, kept so MainAutomationSetActive is called
        /// only when the answer changes.
        /// </summary>
        public bool LocalHasQuests { get; protected set; }
        /// <summary>
        /// Success while at least one active quest passes the filter below. The filter can also
        /// change currentAims: it can add a job agent or mark one unavailable.
        /// </summary>
        public override BehaveResult TickAutoclickerLogicAction(Tree sender)
        {
            List <IQuestEntity> activeQuests = GameService.ActivePlayer.Quests.Active;
            // only the True quests left
            var res = activeQuests.Where(it =>
            {
                // Only StaticQuestEntity quests can pass.
                StaticQuestEntity staticQuestEntity = it as StaticQuestEntity;
                if(staticQuestEntity == null)
                    return false;

                if (TagUtility.HasTag(staticQuestEntity, GameTags.VILLAGE_TRADE_QUESTLINE_HACK))
                    return false;

                // Quests without tasks are dropped, except during the primary tutorial.
                if (staticQuestEntity.LazyStaticQuestTasks.IsNullOrEmpty() && !GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                    return false;

                var isAdditional = staticQuestEntity.IsAdditionalQuest;
                if (isAdditional)
                    return false;

                // Only the first ChallengeObjective task is looked at; its Complete action
                // excludes the quest.
                var challengeObjectiveEntity = staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is ChallengeObjective);
                if (challengeObjectiveEntity != null)
                {
                    var challengeObjective = challengeObjectiveEntity.Objective as ChallengeObjective;
                    switch (challengeObjective.Action)
                    {
                        case ChallengeAction.Complete:
                            return false;
                    }
                }

                var jobObjectiveEntity = staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is JobObjective);
                if (jobObjectiveEntity != null)
                {
                    // in case of it's tutorial we can't detect quest objective correctly, so anyway we have to do this quests
                    if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                        return true;

                    var jobObjective = jobObjectiveEntity.Objective as JobObjective;
                    if (jobObjective != null)
                    {
                        GameEntity gameEntity = jobObjective.Entity;
                        JobEntity jobEntity = gameEntity.AsJob();

                        // For Complete, a job that is not a crop job and cannot be paid now
                        // excludes the quest. If no aim exists for it yet, one is added at the
                        // front of currentAims. A job that can be paid keeps the quest, and any
                        // existing aim for it is marked unavailable.
                        switch (jobObjective.Action)
                        {
                            case JobAction.Complete:
                                {
                                    if (jobEntity != null)
                                    {

                                        var agent = currentAims.FirstOrDefault(x =>
                                        {
                                            var t = x as DefaultAvailableCommerceAgent;
                                            if (t == null)
                                                return false;

                                            if (t.context != jobEntity)
                                                return false;

                                            return true;
                                        });

                                        var allowStartWithoutPaying = jobEntity.IsCropJob || GameService.ActivePlayer.CanWithdraw(jobEntity.price);
                                        if (!allowStartWithoutPaying)
                                        {
                                            if (agent != null)
                                                return false;
                                            
                                            // force add production job to production list
                                            var containerMus = DynamicArray<IAvailableCommerceAgent>.Lazy.Get();
                                            var agentImpl = new DefaultAvailableCommerceAgent();
                                            agentImpl.context = jobEntity;
                                            agentImpl.price.AddRange(jobEntity.price);
                                            containerMus.Add(agentImpl);
                                            containerMus.AddRange((IEnumerable<IAvailableCommerceAgent>)currentAims);
                                            // The queue is rebuilt with the new agent first and
                                            // maxConcurrentTrades is not applied. With a cap of 1
                                            // and one queued aim, the queue now holds 2.
                                            currentAims = new Queue<IAvailableCommerceAgent>(containerMus);
                                            DynamicArray<IAvailableCommerceAgent>.Lazy.Return(ref containerMus);

                                            return false;
                                        }

                                        if (agent != null)
                                        {
                                            if (agent is DefaultAvailableCommerceAgent changedAgent)
                                            {
                                                // With Available false, AimAvailable rejects this
                                                // agent, so TickShouldRecalculateAimsAction will
                                                // dequeue it.
                                                changedAgent.Available = false;
                                            }
                                        }

                                        // nothing to do at all, already all resolved
                                        return true;
                                    }
                                    break;
                                }
                            // For Start, a job whose price cannot be paid now excludes the quest.
                            // A null job entity falls through to the later checks.
                            case JobAction.Start:
                                {
                                    if (jobEntity != null)
                                    {
                                        var canWithdraw = GameService.ActivePlayer.CanWithdraw(jobEntity.price);
                                        if (!canWithdraw)
                                        {

                                            return false;
                                        }
                                    }
                                       
                                    break;
                                }
                        }
                    }
                }

                var uiObjectiveEntity =
                    staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is UIObjective);
                if (uiObjectiveEntity != null)
                {
                    if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                        return true;

                    var jobObjective = uiObjectiveEntity.Objective as UIObjective;
                    if (jobObjective != null)
                    {
                        // OpenCharTradeWindow decides by whether the char order widget is
                        // available. The other listed actions go on to the value check. An
                        // unlisted action throws ArgumentOutOfRangeException out of the filter
                        // while Count() enumerates it.
                        switch (jobObjective.Action)
                        {
                            case UIAction.OpenWindow:
                                break;
                            case UIAction.ClickOnBuilding:
                                break;
                            case UIAction.OpenVisitTraderWindow:
                                break;
                            case UIAction.OpenTraderBoardWindow:
                                break;
                            case UIAction.OpenCharTradeWindow:
                                {
                                    var contextWidget = WindowService.ContextWidgetHUD;
                                    if (contextWidget.CharOrder.IsAvailable)
                                        return true;

                                    return false;
                                }
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // patch quest system to avoid locking
                        if (jobObjective.value == 5)
                        {
                            return false;
                        }
                    }
                }

                var inventoryObjectiveEntity =
                    staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is InventoryObjective);
                if (inventoryObjectiveEntity != null)
                {
                    var jobObjective = inventoryObjectiveEntity.Objective as InventoryObjective;
                    if (jobObjective != null)
                    {
                        // Of the listed inventory actions, only ExchangeCollection excludes the
                        // quest.
                        switch (jobObjective.Action)
                        {
                            case InventoryAction.OpenStore:
                                break;
                            case InventoryAction.ResourceStorage:
                                break;
                            case InventoryAction.ProductStorage:
                                break;
                            case InventoryAction.ResizeProductStorage:
                                break;
                            case InventoryAction.ResizeRawStorage:
                                break;
                            case InventoryAction.CollectionUI:
                                break;
                            case InventoryAction.TaskUI:
                                break;
                            case InventoryAction.CookBook:
                                break;
                            case InventoryAction.ExchangeCollection:
                                return false;
                        }
                    }
                }

                var cityObjectiveEntity =
                    staticQuestEntity.LazyStaticQuestTasks.FirstOrDefault(x => x.Objective is CityObjective);
                if (cityObjectiveEntity != null)
                {
                    var cityObjective = cityObjectiveEntity.Objective as CityObjective;
                    if (cityObjective != null)
                    {
                        switch (cityObjective.Action)
                        {
                            // OpenMap excludes the quest; other city actions pass.
                            case CityAction.OpenMap:
                                return false;
                        }
                    }
                }

                return true;
            });

            // Where is lazy, so the filter, with its changes to currentAims, runs here inside
            // Count().
            var hasQuests = res.Count() > 0;
            if (hasQuests)
            {
                if (LocalHasQuests)
                    return BehaveResult.Success;

                LocalHasQuests = true;

                // force change... lol
                PlayerAutomation.MainAutomationSetActive(true);
                return BehaveResult.Success;
            }
            else
            {
                if (!LocalHasQuests)
                    return BehaveResult.Failure;

                LocalHasQuests = false;
                PlayerAutomation.MainAutomationSetActive(false);
                return BehaveResult.Failure;
            }
        }

        /// <summary>
        /// Clears all planned actions in automationCycle and always succeeds.
        /// </summary>
        public override BehaveResult TickResetAutomationAction(Tree sender)
        {
            automationCycle.Reset();
            return BehaveResult.Success;
        }

        /// <summary>
        /// Resolves the first placed building that has a running flow focused by a
        /// FlowFocusToBuildingAssist and is a PlacingBuilding. Failure when none matches.
        /// </summary>
        public override BehaveResult TickTapOnFocusedBuildingAction(Tree sender)
        {
            foreach (var building in BuildingManagerReference.PlacedBuildings)
            {
                var runtime = building as CityBuilder.Buildings.Data.PlacingBuilding;
                var isFocused = building.HasRunningFlow() && building.FlowFocusObject is FlowFocusToBuildingAssist;
                if (isFocused && runtime != null)
                {
                    runtime.Resolve(PlayerAutomation.MainAutomation);
                    return BehaveResult.Success;
                }
            }

            return BehaveResult.Failure;
        }

        /// <summary>
        /// Resolves the first runtime decor job whose decor exists and is available; Failure when
        /// there is none.
        /// </summary>
        public override BehaveResult TickTapOnFocusedDecorAction(Tree sender)
        {
            for (int i = 0; i < DecorManager.Mono.runtimeJobs.size; i++)
            {
                var item = DecorManager.Mono.runtimeJobs.array[i];
                Decor decor = item.decor;
                if (decor != null && decor.IsAvailable)
                {
                    decor.TryResolve(PlayerAutomation.MainAutomation, out IUnitAction action);
                    return BehaveResult.Success;
                }
            }

            return BehaveResult.Failure;
        }
        #endregion
    }
}
