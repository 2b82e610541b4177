/*
 * Turns quest starts, quest tasks and item requirements into in-game help: the camera moves to a
 * building, decor or NPC, a fallback window opens, or a flow is started. QuestAssist gets the
 * world ready for a quest, then plays its OnStart triggers one after another through a coroutine
 * and hands control back to QuestService. TaskAssist tests the task's objective against each known
 * objective type and sends it to a helper for that type and action. Helpers return integer codes:
 * 0 means help started, positive values mean partial or already-shown help, and negative values
 * mean nothing could be done. Several callers try candidates until one returns a non-negative
 * code. The static promise tracks the camera motion or build step of the latest assist.
 */
namespace Brineria.Game {
    using System;
    using System.Collections;
    using System.Linq;
    using CityBuilder.Buildings.Data;
    using CityBuilder.Managers;
    using DG.Tweening;
    using Brineria.Collections;
    using Brineria.Game.AI;
    using Brineria.Game.AI.Managers;
    using Brineria.Game.AI.Runtime;
    using Brineria.Game.Config;
    using Brineria.Game.Jobs;
    using Brineria.Game.Trades;
    using Brineria.Game.UI;
    using Brineria.Game.UI.uGUI.Windows;
    using Brineria.Game.UI.uGUI.Windows.Collections;
    using Brineria.Game.UI.uGUI.Windows.Store;
    using Brineria.Game.UI.uGUI.Windows.Trading;
    using Brineria.Game.UI.uGUI.Windows.Trading.Canoe;
    using Brineria.Game.UI.uGUI.Windows.TradingTasks;
    using Brineria.Game.UI.uGUI.Windows.Dialogs;
    using Brineria.Game.UI.uGUI.Windows.Trading.World;
    using Brineria.Game.Waypoints;
    using Brineria.MVCS;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using Project.Game.UI.uGUI.Windows.HUD.CharWidgets;
    using Promises;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Data;
    using BRARIMEX.Data.Runtime;
    using BRARIMEX.Extensions;
    using BRARIMEX.ServiceLocation;
    using ServiceLocation = BRARIMEX.ServiceLocation;
    using UnityEngine;

    /// <summary>
    /// Every member is static, so the class is used without an instance, and the promise field is
    /// the only state it keeps between calls.
    /// </summary>
    public class TaskService {
        /// <summary>
        /// The generic failure code, -1. Other codes are built from it: UNABLE_TO_GET_ITEM - 1
        /// gives -2 when a runtime professional is missing, and UNABLE_TO_GET_ITEM + 2 gives 1 at
        /// the end of JobAssist.
        /// </summary>
        public const int UNABLE_TO_GET_ITEM = -1;

        /// <summary>
        /// Starts out rejected, so AsyncTask reports nothing pending until an assist stores a
        /// camera-motion promise (FocusDecorAssist, ProfessionalHiringAssist) or a resolved one
        /// (BuildConstructionAssist).
        /// </summary>
        protected static IPromise promise = Defer.Reject();

        /// <summary>
        /// Shortcut to the active player. City, staff, quest, challenge and tutorial lookups below
        /// go through it, and most helpers dereference it without a null check.
        /// </summary>
        public static Player Player {
            get { return GameService.ActivePlayer; }
        }

        /// <summary>
        /// Read-only view of the promise left by the latest assist, so callers can chain work after
        /// the camera has stopped moving.
        /// </summary>
        public static IPromise AsyncTask {
            get { return promise;  }
        }

        /// <summary>
        /// Entry point from quest data. Null returns -1. A quest that is no longer flagged new
        /// returns -2. The flag is cleared before assisting, so a second call for the same quest
        /// returns -2 and does not replay its start triggers.
        /// </summary>
        public static int QuestAssist(QuestData quest)
        {
            if (quest == null) {
                return UNABLE_TO_GET_ITEM;
            }

            if (!quest.IsNew) {
                return -2;
            }
            quest.IsNew = false;
            
            return QuestAssist(quest.QuestEntity, quest);
        }

        /// <summary>
        /// Gets the world ready for a quest's start, then either plays its OnStart triggers or,
        /// when it has none, focuses the assistant NPC of a trade quest line. Returns 0 when
        /// triggers were started or the NPC was focused, otherwise -1. onComplete replaces the
        /// default follow-up: with no triggers it runs at once, before returning; with triggers it
        /// runs once the trigger coroutine ends.
        /// </summary>
        public static int QuestAssist(IQuestEntity questEntity, QuestData quest = null,
                                      Action onComplete = null) {
            // Collecting triggers requires the quest entity to implement IHaveEventTriggers; only
            // OnStart triggers are gathered into the pooled buffer.
            IHaveEventTriggers hasTriggers = questEntity as IHaveEventTriggers;
            DynamicArray<EventTrigger> triggers = DynamicArray<EventTrigger>.Lazy.Get();
            hasTriggers.GetEventTriggers(TriggerType.OnStart, triggers);
            // Clears the task that IntentService holds as the current assist target before the
            // quest's own start sequence begins.
            IntentService.Task = null;
            
            // An NPC is resolved only when the quest names an assistant. It is used further down,
            // and only for trade quest lines that have no triggers.
            Brineria.Game.AI.Runtime.RuntimeNpc npc = questEntity.Assist != null
                                                       ? QuestService.GetQuestNpcAssistant(questEntity.Assist)
                                                       : null;

            var staticQuestEntity = questEntity as StaticQuestEntity;
            if (staticQuestEntity != null) {

                SunComponent sun = SunComponent.Instance;
                // timeOfDay is combined with the city's local time by bitwise AND, so a result of
                // 0 means the current time is not among the times the quest allows, and the city
                // must switch to one of them.
                if ((staticQuestEntity.timeOfDay & Player.City.LocalTimeOfDay) == 0) {
                    PlayerCity playerCity = Player.City;
                    // SwitchTimeOfDay reports whether the time really changed; the sun is touched
                    // only in that case.
                    var changed = playerCity.SwitchTimeOfDay(staticQuestEntity.timeOfDay);
                    if (changed) {
                        // INSTANT_NIGHT quests set the sun to the new local time at once, while
                        // other quests tween it over 3 time units. In both cases the sun's
                        // timeSpeed is then set to 0, so time stays frozen.
                        if (staticQuestEntity.HasTag(GameTags.INSTANT_NIGHT)) {
                            if (sun != null) {
                                sun.Now = playerCity.LocalTime;
                            }
                        }
                        else {
                            // The tween's promise is created but not stored or waited on, so the
                            // quest starts while the sun is still moving.
                            SunComponent.TweenTime(3, playerCity.LocalTime).AsPromise();
                        }

                        if (sun != null) {
                            SunComponent.Instance.timeSpeed = 0;
                        }
                    }
                }
                else if (sun != null) {
                    // When the current time already fits the quest, a quest allowing TimeOfDay.Any
                    // lets the sun run at its stored speed again, and a time-restricted quest
                    // freezes it.
                    if (staticQuestEntity.timeOfDay == TimeOfDay.Any) {
                        sun.RestoreTimeSpeed();
                    }
                    else {
                        sun.timeSpeed = 0;
                    }
                }
            }
            
            int result = UNABLE_TO_GET_ITEM;
            // With no OnStart triggers, the only help possible is showing a trade quest line's
            // assistant NPC. result stays -1 unless that NPC has a view after the spawn attempt.
            if (triggers.IsNullOrEmpty()) {
                if (npc != null && staticQuestEntity != null &&
                    staticQuestEntity.IsTradeQuestLine) {
                    // Tries to create the NPC's view so it can be focused. The quest is attached
                    // to the NPC whether or not that works, but focusing happens only when
                    // peopleView is set afterwards.
                    npc.TrySilentSpawnView();
                    npc.SetQuest(questEntity);
                    PeopleView peopleView = npc.peopleView;
                    
                    if (peopleView != null) {
                        npc.Focuser.Focus();
                        result = 0;
                    }
                }
                if (onComplete != null) {
                    onComplete();
                }
                return result;
            }
            // From here the result is 0 no matter how the triggers later turn out.
            result = 0;
            // The tutorial preparation runs before the trigger coroutine is started.
            FirstTaskPreludie(questEntity, quest);
            // The trigger coroutine is wrapped in a promise. Always fires once the coroutine ends,
            // which happens after every trigger has called back.
            IPromise promise = ProcessTriggers(triggers).AsPromise();
            if (onComplete != null) {
                promise.Always(onComplete);
            }
            else {
                // Default follow-up: after the last trigger, QuestService moves on to assisting
                // the next quest.
                promise.Always(() => { QuestService.NextQuestAssist(); });
            }
            return result;
        }

        /// <summary>
        /// Used only in the primary tutorial and only when quest data exists. For each incomplete
        /// task of the quest, a Complete objective on a reproducible job forces the contracts of
        /// matching buildings, and an OpenVisitTraderWindow objective forces that trader to its
        /// location in the player's city.
        /// </summary>
        private static void FirstTaskPreludie(IQuestEntity questEntity, QuestData quest) {
            if (!Player.Tutorial.IsPrimaryTutorial()) {
                return;
            }
            if (quest == null) {
                return;
            }

            foreach (IQuestTaskEntity questTask in questEntity.Tasks) {
                var task = quest.GetTask(questTask, true);
                if (task == null || task.IsComplete) {
                    continue;
                }
                var jobObjective = questTask.Objective as JobObjective;
                if (jobObjective != null) {
                    switch (jobObjective.Action) {
                    case JobAction.Complete:
                        var entity = jobObjective.Entity;

                        JobEntity job;
                        // GetJobBuildings is called with collect and force set, so it calls
                        // ForceContract on every building whose contract is this job. The
                        // collected building list is only a by-product and goes straight back to
                        // the pool.
                        if (entity.AsJob(out job) && job.IsReproducible()) {
                            var availableBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();
                            GetJobBuildings(job, true, availableBuildings, true);
                            DynamicArray<PlayerBuilding>.Lazy.Return(ref availableBuildings);
                        }
                        break;
                    default:
                        break;
                    }
                }
                var uIObjective = questTask.Objective as UIObjective;
                if (uIObjective != null) {
                    switch (uIObjective.Action) {
                    case UIAction.OpenVisitTraderWindow:
                        // The objective entity's ID is looked up through GetByKey2 of the trader
                        // table. A trader the player does not have is skipped.
                        var trader = Player.Traders.GetTrader(
                            GameData.Traders.GetByKey2(uIObjective.Entity.ID));
                        if (trader != null) {
                            TradersManager.Mono.TraderVisitLocationForce(
                                trader, trader.GetTraderLocation(Player.City.ID));
                        }
                        break;
                    default:
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine that plays triggers strictly in order. Each trigger gets a callback that
        /// clears a local flag, the loop yields frames until that happens, and then it waits one
        /// more frame before the next trigger. Null entries are skipped, and a null or empty list
        /// ends the coroutine at once.
        /// </summary>
        public static IEnumerator ProcessTriggers(DynamicArray<EventTrigger> triggers) {
            if (triggers.IsNullOrEmpty()) {
                yield break;
            }
            for (var i = 0; i < triggers.size; i++)
            {
	            var trigger = triggers.array[i];
	            if (trigger == null) {
	                continue;
	            }
	            var wait = true;
	            // The callback can run synchronously, for a null dialog or an unknown action. In
	            // that case wait is already false and the while loop never yields.
	            ProcessTrigger(trigger, () => { wait = false; });
	            while (wait) {
	                yield return null;
	            }
	            // This extra frame separates consecutive triggers even when the previous one
	            // finished synchronously.
	            yield return null;
	        }
        }

        /// <summary>
        /// Runs one trigger and returns its start code. Null triggers and unknown actions call
        /// onComplete at once and return -1. Dialogs call it when the dialog window closes.
        /// Cutscenes pass it to FlowManager.StartFlow and return that call's code.
        /// </summary>
        public static int ProcessTrigger(EventTrigger trigger, Action onComplete) {
            if (trigger == null) {
                if (onComplete != null) {
                    onComplete();
                }
                return UNABLE_TO_GET_ITEM;
            }
            switch (trigger.action) {
                case EventTriggerAction.Dialog:
                    DialogEntity entity = GameData.Dialogs.GetByID(trigger.refID);
                    // A missing dialog is only logged here. ShowDialog then gets null, which makes
                    // it call the completion callback at once and return -1, so the trigger
                    // sequence does not stall.
                    if (entity == null) {
                        Debug.LogError("Dialog is null. Dialog ID:" + trigger.refID);
                    }
                    return ShowDialog(entity, 
                               () => { 
                                   if (onComplete != null) {
                                        onComplete();
                                   }
                                   else {
                                       QuestService.NextQuestAssistDelayed(true);
                                   }
                               },
                               trigger.type == TriggerType.OnComplete ? -10000 : 0);
                case EventTriggerAction.CutScene:
                    return FlowManager.Mono.StartFlow(trigger.refID, onComplete);
                default:
                    if (onComplete != null) {
                        onComplete();
                    }
                    Debug.LogError("unknown trigger action " + trigger.action);
                    return UNABLE_TO_GET_ITEM; 
            }
        }
        
        /// <summary>
        /// Queues the dialog in the window system rather than showing it at once. When the queue
        /// reaches the entry, it focuses and starts the dialog and subscribes to its close event.
        /// On close, the queue entry is completed first and then onComplete runs. Returns 0 once
        /// queued. A null dialog is logged, calls onComplete at once and returns -1.
        /// </summary>
        public static int ShowDialog(DialogEntity dialogEntity, Action onComplete, int dialogPriority = 0) {
            if (dialogEntity == null) {
                Debug.LogError("Dialog is null! It' very very bad");
                if (onComplete != null) {
                    onComplete();
                }
                return UNABLE_TO_GET_ITEM;
            }
            // In the primary tutorial the UI focus is cleared as soon as the dialog is queued.
            // Otherwise it is cleared only when the queued entry actually runs.
            if (GameService.IsPrimaryTutorial()) {
                FocusService.Mono.UI.Blur();
            }
            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
            {
                Priority = dialogPriority,
                Context = WindowService.DialogUI,
                Func = qObj =>
                       {
                           if (!GameService.IsPrimaryTutorial()) {
                               FocusService.Mono.UI.Blur();
                           }
                           DialogUI dialogUi = WindowService.DialogUI;
                           dialogUi.Focus();
                           dialogUi.StartDialog(dialogEntity);
                           dialogUi.Events.AddEvent(uGUIObject.EVENT_CLOSE,
                                                    ((uGUIObject dialog) =>
                                                     {
                                                         // Completing qObj releases the window queue entry
                                                         // before the caller's continuation runs.
                                                         qObj.Complete();
                                                         if (onComplete != null) {
                                                             onComplete();
                                                         }
                                                     }),
                                                    EventList.Extra.YOLO); 
                       }
            });
            return 0;
        }
        
        /// <summary>
        /// Task-data entry point. Null returns -1. Otherwise the owning quest, if any, is marked as
        /// no longer new, and the task's entity is assisted with the data attached, so helpers can
        /// subtract the steps already done.
        /// </summary>
        public static int TaskAssist(TaskData task) {
            if (task == null) {
                return UNABLE_TO_GET_ITEM;
            }
            if (task.Quest != null) {
                task.Quest.IsNew = false;
            }
            return TaskAssist(task.TaskEntity, task);
        }
        
        /// <summary>
        /// Central dispatcher. It cancels the previous assist promise, stores the task as the
        /// current intent, refreshes the quest hint, then tests the objective against construction,
        /// creature, city, inventory, job, challenge and UI objective types in that order. A
        /// handled action returns its helper's code. An unhandled action is logged and the search
        /// goes on to the next type, ending in -100.
        /// </summary>
        public static int TaskAssist(IQuestTaskEntity taskEntity, TaskData task = null) {
            (promise as Deferred).TryReject();
            // Replaced by a rejected promise, so AsyncTask reports nothing pending unless a helper
            // below stores a new one.
            promise = Defer.Reject();

            IQuestTaskEntity tempTask = null;
            var staticQuest = taskEntity.QuestEntity as StaticQuestEntity;
            // Tasks of additional quests are not stored as the intent; IntentService.Task becomes
            // null for them.
            if (staticQuest == null || !staticQuest.IsAdditionalQuest) {
                tempTask = taskEntity;
            }
            IntentService.Task = tempTask;
            // The hint is refreshed after the intent changes, so it reflects the task that was
            // just stored.
            QuestService.UpdateQuestHint();
            
            var constractionObjective = taskEntity.Objective as ConstructionObjective;
            if (constractionObjective != null) {
                switch (constractionObjective.Action) {
                    // Build, Upgrade and the two contract actions return 0 whatever their helper
                    // achieved, because those helpers return nothing.
                    case ConstractionAction.Build:
                        BuildConstructionAssist(taskEntity, constractionObjective);
                        return 0;
                    case ConstractionAction.Open:
                        return HireProfAndOpenConstruction(taskEntity,
                                                           constractionObjective);
                    case ConstractionAction.Upgrade:
                        UpgradeConstructionAssist(taskEntity, constractionObjective);
                        return 0;
                    // Launching a contract and collecting its reward share one helper, which opens
                    // the building or starts a contract-launch flow on it.
                    case ConstractionAction.LaunchContract:
                    case ConstractionAction.CollectContractReward:
                        CollectContractRewardAssist(taskEntity, constractionObjective);
                        return 0;
                    case ConstractionAction.LaunchTradeContract:
                        return LaunchTradeContractAssist(taskEntity, constractionObjective);

                    case ConstractionAction.CleanUp:
                    case ConstractionAction.CleanUpTree:
                    case ConstractionAction.BuildFactory:
                    case ConstractionAction.BuildByCategory:
                    default:
                        Debug.LogError("No assist for " + constractionObjective.Action);
                        break;
                }
            }

            var creatureObjective = taskEntity.Objective as CreatureObjective;
            if (creatureObjective != null) {
                switch (creatureObjective.Action) {
                    // Each creature action has its own helper; CollectXP only focuses the village
                    // trade building, or opens the trade tasks window when that building is not
                    // placed.
                    case CreatureAction.Talk:
                        return TalkToAssist(taskEntity, creatureObjective, task);
                    case CreatureAction.Work:
                        return UseProfessionalAssis(taskEntity, creatureObjective);
                    case CreatureAction.ProfLevelUp:
                        return LevelUpCreatureAssist(taskEntity, creatureObjective);
                    case CreatureAction.CollectXP:
                        return FocusVillageTradeBuilding();
                    default:
                        Debug.LogError("No assist for " + creatureObjective.Action);
                        break;
                }
            }
            var cityObjective = taskEntity.Objective as CityObjective;
            if (cityObjective != null) {
                switch (cityObjective.Action) {
                    // City actions map to territory, travel, visit-completion and time-control
                    // helpers; VisitPlayer and CompleteVisitPlayer fall through to the log.
                    case CityAction.OpenTerritory:
                        return OpenTerritoryAssist(taskEntity, cityObjective);
                    case CityAction.VisitIsland:
                        return StartVisitAssist(taskEntity, cityObjective);
                    case CityAction.CompleteVisitIsland:
                        return CompleteVisitAssist(taskEntity, cityObjective);
                    case CityAction.SwitchTime:
                        return SwitchTimeAssist(taskEntity, cityObjective);
                    case CityAction.VisitPlayer:
                    case CityAction.CompleteVisitPlayer:
                    default:
                        Debug.LogError("No assist for " + cityObjective.Action);
                        break;
                }
            }
            var inventoryObjective = taskEntity.Objective as InventoryObjective;
            if (inventoryObjective != null) {
                switch (inventoryObjective.Action) {
                    // DepositItem gathers the item through production jobs, and WithdrawItem looks
                    // up jobs in Spend mode. The other inventory actions mostly focus a particular
                    // building.
                    case InventoryAction.DepositItem:
                        return CollectItemAssist(taskEntity, inventoryObjective, task);
                    case InventoryAction.WithdrawItem:
                        return SpendItemAssist(taskEntity, inventoryObjective, task);
                    case InventoryAction.SaleEntity:
                        return TradeItemAssist(taskEntity, inventoryObjective);
                    case InventoryAction.LaunchChest:
                        return LaunchChestAssist(taskEntity, inventoryObjective);
                    case InventoryAction.OpenChest:
                        return OpenChestAssist(taskEntity, inventoryObjective);
                    case InventoryAction.CollectChestReward:
                        return CollectChestRewardAssist(taskEntity, inventoryObjective);
                    case InventoryAction.ExchangeCollection:
                        return ExchangeCollectionAssist(taskEntity, inventoryObjective);
                    case InventoryAction.ProduceCrop:
                        return ProduceCropAssist(taskEntity, inventoryObjective, task);
                    case InventoryAction.ProduceItem:
                        return ProduceResourceAssist(
                            taskEntity, inventoryObjective, task);
                    case InventoryAction.OpenMauiChest:
                        return FocusChestsAltarBuilding();
                    case InventoryAction.UpgradeStorage:
                        // The objective entity's ID is passed on as the storage type whose
                        // building or inventory window should be focused.
                        return FocusStorageBuilding(inventoryObjective.Entity.ID);
                    case InventoryAction.CollectWorldTradeItem:
                        return FocusWorldTradeBuilding();
                    case InventoryAction.DepositRecipe:
                        return FocusBazaarBuilding();
                    default:
                        Debug.LogError("No assist for " + inventoryObjective.Action);
                        break;
                }
            }
            var jobObjective = taskEntity.Objective as JobObjective;
            if (jobObjective != null) {
                switch (jobObjective.Action) {
                    // Start and Complete share JobAssist, which turns them into LaunchContract and
                    // CollectContractReward.
                    case JobAction.Start:
                        return JobAssist(taskEntity, jobObjective, task);
                    case JobAction.Complete:
                        return JobAssist(taskEntity, jobObjective, task);
                    case JobAction.CompleteTrade:
                    case JobAction.CompleteVillageTrade:
                        return CompleteVillageTradeAssist(taskEntity, jobObjective);
                    case JobAction.CompleteVisitTradeAtHome:
                        return CompleteHomeTradeWithTravelerAssist(taskEntity, jobObjective);
                    case JobAction.CompleteWorldDecor:
                        return CompleteWorldDecor(taskEntity, jobObjective, task);
                    case JobAction.CompleteWorldTrade:
                    case JobAction.CollectItemFromTree:
                    default:
                        Debug.LogError("No assist for " + jobObjective.Action);
                        break;
                }
            }
            var challengeObjective = taskEntity.Objective as ChallengeObjective;
            if (challengeObjective != null) {
                switch (challengeObjective.Action) {
                    case ChallengeAction.Complete:
                        return CompleteMauiChallengeAssist(taskEntity, challengeObjective);
                    case ChallengeAction.CollectReward:
                        return CollectMauiChallengeRewardAssist(taskEntity,
                                                               challengeObjective);
                    default:
                        Debug.LogError("No assist for " + challengeObjective.Action);
                        break;
                }
            }
            var uiObjective = taskEntity.Objective as UIObjective;
            if (uiObjective != null) {
                switch (uiObjective.Action) {
                    case UIAction.OpenWindow:
                        // uiObjective.value is cast to a byte before it becomes a layout type.
                        var layoutType = (ConstructionInfoLayout.LayoutType) (byte) uiObjective.value;
                        // The placing is looked up before the layout switch. For Achievements it
                        // goes unused, because the HUD widget is assisted instead.
                        IPlacingBuilding placing = BuildingManager.GetUnlockedPlacing(layoutType);
                        switch (layoutType) {
                            case ConstructionInfoLayout.LayoutType.Achievements:
                                WindowService.ContextWidgetHUD.AssistAchievements();
                                return 0;
                            case ConstructionInfoLayout.LayoutType.MauiChallenge:
                                // For the challenge layout, a positive extra force-activates the
                                // challenge of that quest, and the building focus below still runs
                                // afterwards.
                                if (uiObjective.extra > 0) {
                                    ChallengeManager.Mono.ForceActivateMauiChallengeByQuest(uiObjective.extra);
                                }
                                break;
                        }
                        return placing != null
                                   ? AssistBuildingFocus(placing)
                                   : UNABLE_TO_GET_ITEM;
                    case UIAction.ClickOnBuilding:
                        BuildingEntity buildingEntity = uiObjective.Entity.AsConstruction();
                        if (buildingEntity != null) {
                            var buildingPlacing = BuildingManager.GetFirstPlacing(
                                buildingEntity);
                            // -2 means the objective is a valid building type with no placed
                            // instance; the -1 below means the objective entity is not a
                            // construction at all.
                            return buildingPlacing != null ? 
                                       AssistBuildingFocus(buildingPlacing) :
                                       -2;
                        }
                        return UNABLE_TO_GET_ITEM;

                    case UIAction.OpenVisitTraderWindow:
                        return AssistOpenVisitTraderWindow(taskEntity, uiObjective, task);

                    case UIAction.OpenTraderBoardWindow:
                        return AssistOpenTraderWindow(taskEntity, uiObjective, task);

                    case UIAction.OpenCharTradeWindow:
                        return AssistOpenCharTradeWindow(taskEntity, uiObjective, task);

                    default:
                        Debug.LogError("No assist for " + uiObjective.Action);
                        break;
                }
            }
            // -100 is returned when no objective type matched or every matching switch reached an
            // unhandled action.
            return -100;
        }

        /// <summary>
        /// Ignores its arguments, focuses the time control window and returns 0.
        /// </summary>
        private static int SwitchTimeAssist(IQuestTaskEntity taskEntity, CityObjective cityObjective) {
            WindowService.TimeControlUI.Focus();
            return 0;
        }
        
        /// <summary>
        /// A positive extra first force-activates that quest's challenge. The challenge building is
        /// then focused only when the challenge is not active or has no task progress yet. An
        /// active challenge with progress, or no challenge at all, returns 1 without moving the
        /// camera.
        /// </summary>
        private static int CompleteMauiChallengeAssist(IQuestTaskEntity task, ChallengeObjective objective) {
            if (objective.extra > 0) {
                ChallengeManager.Mono.ForceActivateMauiChallengeByQuest(objective.extra);
            }
            var challenge = Player.Challenges.MauiChallenge;
            if (challenge != null) {
                if (challenge.Status != ChallengeStatus.Active ||
                    challenge.ActiveTasksProgress <= 0F) {
                    return FocusMauiChallengeBuilding();
                }
            }
            return 1;
        }
        
        private static int CollectMauiChallengeRewardAssist(IQuestTaskEntity task,
                                                            ChallengeObjective objective) {
            return FocusMauiChallengeBuilding();
        }
        
        /// <summary>
        /// Picks the pet or regular collections window from the collection's PET_COLLECTION tag,
        /// stores the objective entity on that window as its assist target, and then focuses the
        /// matching unlocked building. When no such building exists, it opens the window instead.
        /// </summary>
        private static int ExchangeCollectionAssist(IQuestTaskEntity task,
                                                    InventoryObjective objective) {
            var isPetCollection = GameData.Collections
                .GetByID(objective.Entity.ID)
                .HasTag(GameTags.PET_COLLECTION);

            var collectionUI = isPetCollection
                               ? WindowService.PetCollectionsUi
                               : WindowService.TuiCollectionsUi;
            // Set before focusing, so the window has its target whether it is opened directly or
            // through the building.
            collectionUI.assistCollection = objective.Entity;

            var layoutType = isPetCollection
                             ? ConstructionInfoLayout.LayoutType.PetCollections
                             : ConstructionInfoLayout.LayoutType.Collections;

            IPlacingBuilding placing = BuildingManager.GetUnlockedPlacing(layoutType);
            return FocusOrOpenWindow(placing, collectionUI);
        }

        private static int CollectChestRewardAssist(IQuestTaskEntity task, InventoryObjective objective) {
            return FocusChestsAltarBuilding();
        }
        
        private static int OpenChestAssist(IQuestTaskEntity task, InventoryObjective objective) {
            return FocusChestsAltarBuilding();
        }

        private static int LaunchChestAssist(IQuestTaskEntity task, InventoryObjective objective) {
            return FocusChestsAltarBuilding();
        }
        
        /// <summary>
        /// Forces village trades to be revalidated first, so GetActiveVillageTrade sees current
        /// data. The trade is then highlighted in the trade tasks window and the village trade
        /// building is focused. With no job or no active trade, 1 is returned even when the
        /// building focus succeeded; otherwise the focus code is passed through.
        /// </summary>
        private static int CompleteVillageTradeAssist(IQuestTaskEntity task,
                                                      JobObjective objective)
        {
            var job = objective.Entity.As<JobEntity>();
            PlayerTrade trade = null;
            if (job != null)
            {
                TradeManager.Mono.ForceValidateVillageTradesNowInstantNoAlloc();
                trade = Player.Trades.GetActiveVillageTrade(job.ID);
                if (trade != null)
                {
                    WindowService.TradeTasksUI.AssistItem(trade);
                }
                else
                {
                    Debug.LogError("can't find assist-able trade " + job.ID);
                }
            }
            var villageTradeBuildingResult = FocusVillageTradeBuilding();
            return trade == null ? 1 : villageTradeBuildingResult;
        }

        /// <summary>
        /// Finds the staff professional whose ID matches the objective entity, spawns its view if
        /// needed and focuses it. Returns 0, or -1 when the player has no such professional.
        /// </summary>
        private static int AssistOpenTraderWindow(
            IQuestTaskEntity task, 
            UIObjective objective,
            TaskData taskData)
        {
            PlayerProf playerProf = GameService
                .ActivePlayer
                .Staff
                .GetProf(objective.Entity.ID);
                
            if (playerProf != null)
            {
                var runtimeNpc = NpcManager.Mono.GetProfessional(playerProf);
                    
                runtimeNpc.TrySilentSpawnView();
                runtimeNpc.Focuser.Focus();
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// The objective's entity must be an item entity; its ID keys the trader, and extra is
        /// passed on as the task id.
        /// </summary>
        private static int AssistOpenVisitTraderWindow(
            IQuestTaskEntity task, 
            UIObjective objective,
            TaskData taskData)
        {
            var itemEntity = objective.Entity.As<ItemEntity>();

            if (itemEntity == null) {
                return UNABLE_TO_GET_ITEM;
            }

            return FocusOnVisitTrader(itemEntity, objective.extra);
        }

        /// <summary>
        /// Completing a home trade with a traveller is assisted exactly like opening the
        /// visit-trader window: item entity as trader key, extra as task id.
        /// </summary>
        private static int CompleteHomeTradeWithTravelerAssist(
            IQuestTaskEntity task,
            JobObjective objective)
        {
            var itemEntity = objective.Entity.As<ItemEntity>();

            if (itemEntity == null)
            {
                return UNABLE_TO_GET_ITEM;
            }

            return FocusOnVisitTrader(itemEntity, objective.extra);
        }

        /// <summary>
        /// Forces the trader to its location in the player's city, may attach a new PlayerTrade to
        /// the first trade there, and then focuses the trader's NPC. Returns -2 when the player has
        /// no such trader, 0 when the NPC has a view to focus, and 1 otherwise.
        /// </summary>
        private static int FocusOnVisitTrader(ItemEntity itemEntity, int taskId = 0) {
            var traderEntity = GameData.Traders.GetByKey2(itemEntity.ID);
            var trader = Player.Traders.GetTrader(traderEntity);

            if (trader == null) {
                return -2;
            }
            
            var traderLocation = trader.GetTraderLocation(Player.City.ID);
            TradersManager.Mono.TraderVisitLocationForce(trader, traderLocation);
            
            // Only a positive taskId matters. The job is looked up at 10000 + taskId, and the
            // first trade is given a new PlayerTrade only when that job exists and the trader is
            // present at the location right now.
            if (taskId > 0) {
                var traderLocationPr = trader.GetTraderLocation(traderLocation.Entity);
                var job = GameData.Jobs.GetByID(10000 + taskId);

                if (job != null && traderLocationPr.PresentHereNow) {
                    PlayerTraderTrade playerTraderTrade = traderLocationPr.Trades.Get(0);
                    if (playerTraderTrade != null) {
                        playerTraderTrade.PlayerTrade = new PlayerTrade();
                    }
                }
            }

            var playerProf = trader.Prof;
            var runtimeNpc = NpcManager.Mono.GetProfessional(playerProf);

            runtimeNpc.TrySilentSpawnView();
            if (runtimeNpc.HasView) {
                runtimeNpc.Focuser.Focus(true);
                return 0;
            }
            return 1;
        }
        
        private static int StartVisitAssist(IQuestTaskEntity task, CityObjective cityObjective) {
            return FocusTravelBuilding();
        }
        
        /// <summary>
        /// There is nothing to focus when a visit is being completed. The HUD is repainted when it
        /// is a uGUIElement, and 0 is returned in every case.
        /// </summary>
        private static int CompleteVisitAssist(IQuestTaskEntity task, CityObjective cityObjective) {
            var uiElement = WindowService.HUDWindow as uGUIElement;
            if (uiElement != null) {
                uiElement.Repaint();
            }
            return 0;
        }
        
        /// <summary>
        /// Focuses the trade port, or opens the canoe window when no port is placed, and passes on
        /// a negative focus code. Returns 1 without a canoe window. When the port holds a contract,
        /// a complete one has its money collected first, while an unfinished one returns 2. The
        /// canoe window is then set up for the port, opened, and the objective item is selected in
        /// it.
        /// </summary>
        private static int TradeItemAssist(IQuestTaskEntity task,
                                           InventoryObjective inventoryObjective) {

            var result = FocusTradePortBuilding();
            if (result < 0) {
                return result;
            }
            var canoeUI = WindowService.TradingCanoeUI;
            if (canoeUI == null) {
                return 1;
            }
            var buildingPlacing = BuildingManager.GetTradePort();
            if (buildingPlacing == null) {
                // Without a port placing, the window fallback was used above, and its code is
                // returned without setting up the canoe window for a building.
                return result;
            }
            if (buildingPlacing.PlayerBuildingEntity.HasContract()) {
                var contract = buildingPlacing.PlayerBuildingEntity.Contract;
                if (contract.IsComplete()) {
                    buildingPlacing.BuildingIconManager.CollectMoney(false);
                }
                else {
                    return 2;
                }
            }
            canoeUI.Init(buildingPlacing.PlayerBuildingEntity);
            canoeUI.Open();
            canoeUI.ChooseItem(inventoryObjective.Entity);
            return 0;
        }

        private static int LaunchTradeContractAssist(IQuestTaskEntity task,
                                                     ConstructionObjective constractionObjective) {
            return FocusTradePortBuilding();
        }

        /// <summary>
        /// World-based jobs go to decor assist with the remaining step count; for example MaxSteps
        /// 5 and Step 2 give 3 decors. Other jobs are turned into a contract action and assisted
        /// together with every other job of the same quest that has the same action, so a building
        /// for any of them can be focused. A non-negative contract code is returned; otherwise the
        /// result is 1.
        /// </summary>
        private static int JobAssist(IQuestTaskEntity taskEntity,
            JobObjective objective,
            TaskData task = null) {
            var entity = objective.Entity;
            var job = entity.AsJob();
            if (job == null) {
                return UNABLE_TO_GET_ITEM;
            }
            if (job.WorldBased) {
                int decorCount = taskEntity.MaxSteps;
                if (task != null) {
                    decorCount -= task.Step;
                }
                return WorldBasedJobAssist(job, decorCount);
            }
            ConstractionAction action;
            switch (objective.Action) {
                case JobAction.Start:
                    action = ConstractionAction.LaunchContract;
                    break;
                case JobAction.Complete:
                    action = ConstractionAction.CollectContractReward;
                    break;
                default:
                    // Only Start and Complete are routed here by TaskAssist; any other action
                    // throws.
                    throw new ArgumentOutOfRangeException();
            }
            // The job list comes from the pool and is disposed when the using block ends,
            // including on the early return inside it.
            using (DynamicArray<JobEntity> jobs = DynamicArray<JobEntity>.Get()) {
                jobs.Add(job);
                IQuestEntity questEntity = taskEntity != null
                    ? taskEntity.QuestEntity
                    : null;
                if (questEntity != null) {
                    foreach (IQuestTaskEntity questTask in questEntity.Tasks) {
                        // The task's own job is already first in the list; the reference
                        // comparison keeps it from being added twice.
                        if (questTask == taskEntity) {
                            continue;
                        }
                        var qRelatedObjective = questTask.Objective as JobObjective;
                        if (qRelatedObjective == null) {
                            continue;
                        }

                        if (qRelatedObjective.Action == objective.Action) {
                            var e = qRelatedObjective.Entity;
                            var relatedJob = e.AsJob();
                            if (relatedJob != null) {
                                jobs.Add(relatedJob);
                            }
                        }
                    }
                }
                var jobAssistResult = JobContractAssist(jobs, action, task);
                if (jobAssistResult >= 0) {

                    return jobAssistResult;
                }
            }
            // UNABLE_TO_GET_ITEM + 2 evaluates to 1.
            return UNABLE_TO_GET_ITEM + 2;
        }

        /// <summary>
        /// Appends, without clearing, the player's buildings that can serve job. With collect,
        /// these are buildings whose current contract is this job, and their contract is forced
        /// when force is set and the job is reproducible. Without collect, they are buildings with
        /// no contract. Returns -2 when no building type offers the job and -1 when the player owns
        /// none of them. Otherwise, if the list is still empty, the first owned building is added
        /// and 1 is returned; if not, 0 is returned.
        /// </summary>
        public static int GetJobBuildings(
            JobEntity job, 
            bool collect, 
            DynamicArray<PlayerBuilding> availableBuildings,
            bool force = false)
        {
            var buildingEntities = DynamicArray<BuildingEntity>.Lazy.Get();
            CollectionItemTools.Mono.GetBuildingWithContractJob(job.ID, buildingEntities);
            if (buildingEntities.size <= 0) {
                Debug.LogError("Can't find building entity for job " + job.ID);
                DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
                return -2;
            }
            var playerBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();
            CollectionItemTools.Mono.GetPlayerBuildingsByEntities(buildingEntities, playerBuildings);
            // -1 stays when the player owns none of the candidate buildings, and
            // availableBuildings is then left as it was.
            int result = UNABLE_TO_GET_ITEM;
            if (playerBuildings.size > 0) {
                DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
                if (collect) {
                    bool isReproducible = job.IsReproducible();
                    for (int i=0; i < playerBuildings.Count; i++)
                    {
                        PlayerBuilding playerBuilding = playerBuildings[i];
                        if (!playerBuilding.HasContract() ||
                            playerBuilding.Contract.JobEntity != job) {
                            continue;
                        }
                        if (force && isReproducible) {
                            GameService.ActivePlayerService.ForceContract(playerBuilding.Contract.view);
                        }
                        availableBuildings.Add(playerBuilding);
                    }
                }
                else {
                    for (int i = 0; i < playerBuildings.Count; i++)
                    {
                        PlayerBuilding playerBuilding = playerBuildings[i];
                        if (playerBuilding.HasContract()) {
                            continue;
                        }
                        availableBuildings.Add(playerBuilding);
                    }
                }
                // Checks the whole list, not only what this call added. When JobContractAssist
                // calls this for several jobs, a later job adds no fallback building once an
                // earlier job has found or added one.
                if (availableBuildings.size <= 0) {
                    availableBuildings.Add(playerBuildings.Get(0));
                    result = 1;
                }
                else {
                    result = 0;
                }
            }
            DynamicArray<PlayerBuilding>.Lazy.Return(ref playerBuildings);
            return result;
        }
        /// <summary>
        /// Single-job overload: wraps job in a pooled list and delegates to the multi-job version.
        /// </summary>
        public static int JobContractAssist(
                JobEntity job, 
                ConstractionAction action, 
                TaskData task = null) {
            using (var jobs = DynamicArray<JobEntity>.Get()) {
                jobs.Add(job);
                return JobContractAssist(jobs, action, task);
            }
        }
        /// <summary>
        /// Collects the building types of all jobs and returns -2 when there are none. It then
        /// gathers player buildings for every job: contract holders for CollectContractReward, idle
        /// buildings for other actions. Those buildings are focused and the focus code is returned.
        /// When the player owns none, the result is -4 outside the default level scene. Inside it,
        /// the first building type that passes the checks below is sent to BuildConstruction (0),
        /// and -3 is returned when no type passes.
        /// </summary>
        public static int JobContractAssist(
                DynamicArray<JobEntity> jobs, 
                ConstractionAction action, TaskData task = null) {
            var buildingEntities = DynamicArray<BuildingEntity>.Lazy.Get();
            for (var i = 0; i < jobs.size; i++) {
                CollectionItemTools.Mono.GetBuildingWithContractJob(jobs.array[i].ID, buildingEntities);
            }

            if (buildingEntities.size <= 0) {
                Debug.LogError("Can't find building entity for job " + jobs.Get(0));
                DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
                return -2;
            }

            var result = -3;
            var availableBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();
            for (var i = 0; i < jobs.size; i++) {
                GetJobBuildings(
                    jobs.array[i],
                    action == ConstractionAction.CollectContractReward, 
                    availableBuildings, 
                    true);
            }
            if (availableBuildings.size > 0) {
                // Money is collected during focus only when rewards are being collected and the
                // first job in the list is not reproducible.
                var collectMoney = action == ConstractionAction.CollectContractReward &&
                                   !jobs.Get(0).IsReproducible();
                result = AssistMultipleBuildingsFocus(availableBuildings, collectMoney);
            }
            else if (Player.City.Entity.SceneName != (string) GameLevels.Default) {
                DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
                result = -4;
            }
            else {
                // Building types are skipped when their level is above the player's, when they
                // have no build settings, when BuildingCalc.OnlyCoinsPrice is true for the player,
                // or when the city cannot place more of them. The first type left is built.
                foreach (BuildingEntity entity in buildingEntities) {
                    if (entity.Level > Player.Level) {
                        continue;
                    }

                    BuildSettingsEntity settings = entity.GetSettings();
                    if (settings == null) {
                        continue;
                    }

                    if (BuildingCalc.OnlyCoinsPrice(entity, Player)) {
                        continue;
                    }
                    if (!Player.City.CanPlaceMore(entity)) {
                        continue;
                    }

                    DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
                    result = BuildConstruction(entity);
                    break;
                }
            }
            DynamicArray<BuildingEntity>.Lazy.Return(ref buildingEntities);
            DynamicArray<PlayerBuilding>.Lazy.Return(ref availableBuildings);
            return result;
        }
        
        /// <summary>
        /// The count is the remaining steps. When the objective names no item (ID 0 or less), the
        /// item request is limited to tier range (0, 0), resourceTypeId 2 and the player's level.
        /// The first available item whose production job already runs in a player building is
        /// chosen, or a random available item when none does. The chosen item is then gathered
        /// through its production jobs.
        /// </summary>
        private static int ProduceCropAssist(
            IQuestTaskEntity taskEntity,
            InventoryObjective objective,
            TaskData task)
        {
            int count = taskEntity.MaxSteps;
            if (task != null) {
                count -= task.Step;
            }

            var res = objective.Entity;
            if (res.ID <= 0)
            {
                var items = DynamicArray<ItemEntity>.Lazy.Get();
                var itemRequest = new AvailableItemsRequest
                                  {
                                        player = Player,
                                        tier =  new RangeInt32(0, 0),
                                        resourceTypeId = 2,
                                        maxLevel = Player.Level
                                  };
                
                CollectionItemTools.Mono.GetAvailableItems(itemRequest, items);

                var playerBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();
                for (var i = 0; i < items.size; i++)
                {
                    var item = items.array[i];
                    // Once any item yields a building running its production job, that item wins
                    // and the scan stops.
                    CollectionItemTools.Mono.GetPlayerBuildingWithContractJob(item.produceJobID, playerBuildings);
                    if (playerBuildings.size <= 0)
                    {
                        continue;
                    }
                    res = item;
                    break;
                }
                if (res.ID <= 0)
                {
                    res = items.Random();
                }
                DynamicArray<ItemEntity>.Lazy.Return(ref items);
                DynamicArray<PlayerBuilding>.Lazy.Return(ref playerBuildings);
            }
            return CollectItemEntityAssist(res, count, task);
        }

        /// <summary>
        /// Gathers the objective's item for the remaining count through its production jobs; for
        /// example MaxSteps 10 with Step 4 asks for 6.
        /// </summary>
        private static int ProduceResourceAssist(
            IQuestTaskEntity taskEntity,
            InventoryObjective objective,
            TaskData task)
        {
            int itemCount = taskEntity.MaxSteps;
            if (task != null) {
                itemCount -= task.Step;
            }
            return CollectItemEntityAssist(objective.Entity, itemCount, task);
        }

        
        /// <summary>
        /// Same selection as ProduceCropAssist for an unnamed item, but the request covers tier
        /// range 1 to 100500 and sets no resource type.
        /// </summary>
        private static int CollectItemAssist(
            IQuestTaskEntity taskEntity,
            InventoryObjective objective,
            TaskData task)
        {
            int itemCount = taskEntity.MaxSteps;
            if (task != null) {
                itemCount -= task.Step;
            }

            var res = objective.Entity;
            if (res.ID <= 0) {
                var items = DynamicArray<ItemEntity>.Lazy.Get();
                var itemRequest = new AvailableItemsRequest
                                  {
                                      player = Player,
                                      tier =  new RangeInt32(1, 100500),
                                      maxLevel = Player.Level
                                  };
                CollectionItemTools.Mono.GetAvailableItems(itemRequest, items);

                var playerBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();

               
                for (var i = 0; i < items.size; i++) {
                    var item = items.array[i];
                    CollectionItemTools.Mono.GetPlayerBuildingWithContractJob(item.produceJobID, playerBuildings);
                    if (playerBuildings.size <= 0) {
                        continue;
                    }
                    res = item;
                    break;
                }
               
                if (res.ID <= 0) {
                    res = items.Random();
                }
                DynamicArray<ItemEntity>.Lazy.Return(ref items);
                DynamicArray<PlayerBuilding>.Lazy.Return(ref playerBuildings);
            }
            
            return CollectItemEntityAssist(res, itemCount, task);
        }

        /// <summary>
        /// Asks the item lookup where count of gameEntity can be collected, searching both jobs and
        /// world decors. Each response's job is tried in order: world-based jobs get decor assist,
        /// and other jobs get a contract-reward assist. The search stops at the first non-negative
        /// code. When no response has a job, or every attempt fails, the failure is logged and a
        /// negative code is returned.
        /// </summary>
        private static int CollectItemEntityAssist(GameEntity gameEntity, int count, TaskData task) {
            var request = new ItemRequest {
                mode = ItemMode.Collect,
                delivery = GameEntityTransfer.Player(gameEntity, count),
                findInJobs = true,
                findInWorldDecors = true
            };
            var result = UNABLE_TO_GET_ITEM;
            var responses = DynamicArray<ItemResponse>.Lazy.Get();
            CollectionItemTools.Mono.LookupItem(request, responses);
            for (var i = 0; i < responses.size; i++) {
                var itemResponse = responses.array[i];
                var relatedJob = itemResponse.job;
                if (relatedJob == null) {
                    continue;
                }
                if (relatedJob.WorldBased) {
                    result = WorldBasedJobAssist(relatedJob, count);
                }
                else {
                    result = JobContractAssist(relatedJob,
                                               ConstractionAction.CollectContractReward, task);
                }
                if (result >= 0) {
                    break;
                }
            }
            
            ObjectPoolExtensions.ReturnAllNotNull(ItemResponse.Lazy, ref responses);
            if (result < 0) {
                Debug.LogError("Can't find production job for item " + gameEntity);
            }
            return result;
        }

        /// <summary>
        /// Mirror of CollectItemEntityAssist for removing items. The lookup runs in Spend mode over
        /// jobs only, no decors, and each job gets a LaunchContract assist until one returns a
        /// non-negative code. A negative code is logged and returned.
        /// </summary>
        private static int SpendItemAssist(IQuestTaskEntity taskEntity,
                                           InventoryObjective objective,
                                           TaskData task = null) {
            int itemCount = taskEntity.MaxSteps;
            if (task != null) {
                itemCount -= task.Step;
            }
            var request = new ItemRequest {
                mode = ItemMode.Spend,
                delivery = GameEntityTransfer.Player(objective.Entity, itemCount),
                findInJobs = true
            };
            var result = UNABLE_TO_GET_ITEM;
            var responses = DynamicArray<ItemResponse>.Lazy.Get();
            CollectionItemTools.Mono.LookupItem(request, responses);
            for (var i = 0; i < responses.size; i++) {
                var itemResponse = responses.array[i];
                var relatedJob = itemResponse.job;
                if (relatedJob == null) {
                    continue;
                }

                result = JobContractAssist(relatedJob,
                                           ConstractionAction.LaunchContract, task);

                if (result >= 0) {
                    break;
                }
            }
            ObjectPoolExtensions.ReturnAllNotNull(ItemResponse.Lazy, ref responses);
            if (result < 0) {
                Debug.LogError("Can't find production job for item " + objective.Entity);
            }
            return result;
        }

        /// <summary>
        /// The remaining decor count is MaxSteps minus Step. An objective entity whose type code is
        /// 4 and that resolves to a job gets decor assist for that job. Otherwise the first
        /// world-based runtime job without a chest in its reward is assisted, with spawning not
        /// forced. When neither applies, UI focus is cleared, the camera goes back to the city
        /// preset, and 1 is returned.
        /// </summary>
        private static int CompleteWorldDecor(
            IQuestTaskEntity taskEntity, 
            JobObjective objective,
            TaskData task)
        {
            int decorCount = taskEntity.MaxSteps - (task != null ? task.Step : 0);
            if (objective.Entity.type == 4)
            {
                JobEntity job;
                if (objective.Entity.AsJob(out job) && job != null)
                {
                    return WorldBasedJobAssist(job, decorCount);
                }
            }
            for (var i = 0; i < DecorManager.Mono.runtimeJobs.size; i++) {
                var runtimeJob = DecorManager.Mono.runtimeJobs.array[i];
                if (runtimeJob.playerJob.JobEntity.WorldBased
                   && !runtimeJob.playerJob.JobEntity.HasChestInReward()) {
                    return WorldBasedJobAssist(runtimeJob.playerJob.JobEntity, decorCount, false);
                }
            }
            FocusService.Mono.UI.Blur();
            CameraControl.Mono.ApplyPreset(GameService.ActivePlayer.City.Camera, true);
            return 1;
        }

        /// <summary>
        /// When the job already has a spawned decor, it is focused and 0 is returned. Otherwise up
        /// to count spawn attempts are made, and the first one that yields a decor ends the loop.
        /// For example, with count 3, a failed first spawn and a successful second, the second
        /// decor is focused. Returns the focus code, or -1 when nothing spawned; a count of 0 or
        /// less tries no spawns.
        /// </summary>
        public static int WorldBasedJobAssist(JobEntity job, int count, bool force = true) {
            DecorManager decorManager = DecorManager.Mono;
            RuntimeJob runtimeJob = decorManager.GetRuntimeJob(job);
            Decor decor = runtimeJob != null ? runtimeJob.decor : null;
            if (decor != null) {
                FocusDecorAssist(decor);
                return 0;
            }
            for (int i = 0; i < count; i++) {
                Decor spawnedDecor;
                if (decorManager.SpawnWorldBasedJob(job, out spawnedDecor, force) < 0) {
                    continue;
                }
                if (spawnedDecor != null && decor == null) {
                    decor = spawnedDecor;
                    break;
                }
            }
            return decor != null ? FocusDecorAssist(decor) : UNABLE_TO_GET_ITEM;
        }
        
        /// <summary>
        /// Clears UI focus and computes a camera view that fits the decor. A negative code from
        /// that step is returned without moving the camera. Otherwise the camera flies there, the
        /// decor is highlighted in red at 0.5, and its colour cylinder is animated. Finally, the
        /// static promise is set to the end of the camera motion.
        /// </summary>
        public static int FocusDecorAssist(Decor decor) {
            FocusService.Mono.UI.Blur();
            CameraPointViewByLiveBounds point = CameraPointViewByLiveBounds.Get();
            int result = CameraService.DecorPointView(point, decor);
            if (result < 0) {
                return result;
            }
            CameraControl.Mono.ViewTo(point);
            decor.Highlight(true, Palette.A(Color.red, 0.5F));
            var colorCylinder = HighlightService.GetColorCylinder(decor);
            if (colorCylinder != null) {
                // After a 0.2 delay, the cylinder's Y scale tweens from 0 to its current value
                // over 0.4 and yoyos for 5 loops.
                Promises.PromiseHelpers.Delay(0.2F).Always(() => {
                    colorCylinder.transform
                        .DOScaleY(0F, 0.4F)
                        .From()
                        .SetLoops(5, DG.Tweening.LoopType.Yoyo)
                        .Play();
                });
            }
            promise = CameraControl.Mono.WaitForMotionComplete();
            return 0;
        }

        /// <summary>
        /// Returns -1 without a player, -2 for an unknown territory ID (logged) and -3 when the
        /// territory is already unlocked; otherwise its expansion building is focused.
        /// </summary>
        private static int OpenTerritoryAssist(IQuestTaskEntity task, CityObjective cityObjective) {
            if (Player == null) {
                return UNABLE_TO_GET_ITEM;
            }
            MapTerritory territory = Player.City.Map.GetTerritory(cityObjective.Entity.ID);
            if (territory == null) {
                Debug.LogError("No territory with id " + cityObjective.Entity.ID);
                return -2;
            }
            if (Player.City.IsTerritoryUnlocked(territory)) {
                return -3;
            }
            return OpenTerritoryAssist(territory);
        }

        /// <summary>
        /// Overload for callers that already hold the territory. It focuses whatever
        /// GetTerritoryExpand returns and yields -1 when that is null.
        /// </summary>
        public static int OpenTerritoryAssist(MapTerritory territory) {
            var serviceBuilding = territory.GetTerritoryExpand();
            return AssistBuildingFocus(serviceBuilding);
        }

        private static int AssistOpenCharTradeWindow(IQuestTaskEntity taskEntity, UIObjective objective, TaskData task) {
            return FocusOnCharOrderWidget(objective.Entity);
        }

        private static int LevelUpCreatureAssist(IQuestTaskEntity task,
                                                 CreatureObjective creatureObjective) {
            return FocusOnCharReputationWidget(creatureObjective.Entity);
        }

        /// <summary>
        /// Sends a professional to work at a decor near the capitol. Returns -2 when the
        /// professional is missing, -3 when it is already on a job behaviour (focusing it if it has
        /// a view), and -4 without a placed capitol. -5 means no usable decor interaction was
        /// found; -6 and -7 mean the chosen decor lacks the matching waypoint or runtime job.
        /// Returns 0 once the work flow has been assigned.
        /// </summary>
        private static int UseProfessionalAssis(IQuestTaskEntity task,
                                                CreatureObjective creatureObjective) {
            var playerProfId = creatureObjective.Entity.ID;
            var npcManager = ServiceLocation.Services.Get<NpcManager>();
            var runtimeProfessional = npcManager.GetProfessional(playerProfId);
            if (runtimeProfessional == null) {
                Debug.LogErrorFormat("No prof {0} for the given quest task", playerProfId);
                return -2;
            }
            var jobBehaviorDescription = runtimeProfessional.BehaviorController.CurrentBehavior as JobBehaviorDescription;
            if (jobBehaviorDescription != null) {
                if (runtimeProfessional.HasView) {
                    runtimeProfessional.Focuser.Focus();
                }
                return -3;
            }
            var capitol = BuildingManager.GetCapitol();
            if (capitol == null || capitol.PlacingWrapper == null || capitol.PlacingWrapper.RootGameObject == null) {
                return -4;
            }
            // The centre comes from the building's movement result when one exists, otherwise from
            // the capitol's position.
            var center = capitol.BuildingMovementResult != null
                             ? capitol.BuildingMovementResult.CenterPoint
                             : capitol.Position;
            var filterForResults = DynamicArray<SaveSearchResult>.Lazy.Get();
            var searchFilter = SaveSearchFilter.Lazy;
            // Candidates are decors with an interaction that the professional's entity satisfies,
            // and only decor states with index above 0 are accepted.
            searchFilter.interactionFlags = InteractionFlags.OnDecor | InteractionFlags.WithInteraction;
            
            searchFilter.waypointFilter = DecorTools.SatisfyProf(runtimeProfessional.model.Entity);
            searchFilter.stateFilter = state => state.index > 0 ;
            var decorHolders = new[] { DecorFlags.CurrentStateAndView, DecorFlags.All };
            // Two passes, first current-state-and-view decors and then all decors. Each pass tries
            // radius 50, then 100, then no distance limit around the centre, and the first search
            // with results ends both loops.
            for (int i = 0; i < decorHolders.Length; i++) {
                DecorFlags decorFlag = decorHolders[i];
                searchFilter.decorFlags = decorFlag;
                int[] distances = new[] { 50, 100 };
                foreach (int dist in distances) {
                    searchFilter.buildingFilter = DecorTools.SatisfyDistance(center, dist);
                    DecorTools.Mono.FindSaveInteractions(
                        searchFilter, filterForResults);
                    if (filterForResults.Count > 0)
                    {
                        break;
                    }
                    Debug.Log("can't find  decor for prof: " + playerProfId + " near Capitol around " + dist);
                }
                if (filterForResults.Count > 0) {
                    break;
                }
                searchFilter.buildingFilter = null;
                DecorTools.Mono.FindSaveInteractions(searchFilter, filterForResults);
                if (filterForResults.Count > 0) {
                    break;
                }
            }
            if (filterForResults.Count < 1) {
                Debug.Log("can't find  decor for prof: " + playerProfId);
                return -5;
            }
            var resultsForView = DynamicArray<RuntimeSearchResult>.Lazy.Get();
            DecorTools.Mono.FillRuntimeData(filterForResults, resultsForView);
            // A random candidate is chosen. Its decor is switched to the state the interaction
            // needs before the waypoint is read from currentWaypoints, and the waypoint must match
            // the result's waypoint entity.
            var decorSearch = resultsForView.GetRandom();
            DynamicArray<SaveSearchResult>.Lazy.Return(filterForResults);
            DynamicArray<RuntimeSearchResult>.Lazy.Return(resultsForView);
            var decor = decorSearch.decor;
            decor.SwitchState(decorSearch.requiredDecorState.Value);
            Waypoint waypoint = decor.currentWaypoints.FirstOrDefault(it => it.Entity == decorSearch.waypointEntity);
            if (waypoint == null) {
                return -6;
            }
            RuntimeJob job = DecorManager.Mono.GetJob(waypoint, runtimeProfessional);
            if (job == null) {
                return -7;
            }
            // The work flow binds the professional's model to the decor's runtime job and assigns
            // itself to the building.
            var flowUseProfessional = new FlowUseProfessional(runtimeProfessional.model, job);
            flowUseProfessional.AssignToBuilding();
            return 0;
        }

        /// <summary>
        /// Refreshes runtime NPCs from the model, finds the NPC whose humanoid equals the objective
        /// entity, spawns its view if missing, and shows the dialog given by Extra. On close, the
        /// talk is reported to QuestService. Trade quest lines then assist the quest's next task
        /// directly, other quests move to the next quest assist, and the NPC emits its QUEST event.
        /// Returns -2 when the NPC still has no view and -1 for an unknown dialog.
        /// </summary>
        protected static int TalkToAssist(IQuestTaskEntity task,
                                          CreatureObjective creatureObjective,
                                          TaskData taskData) {
            var npcManager = ServiceLocation.Services.Get<NpcManager>();
            var npcCityManager = ServiceLocation.Services.Get<NpcCityManager>();

            npcManager.UpdateRuntimeFromModel();
            RuntimeNpc npc = npcManager.GetRuntimeNpc(
                x => creatureObjective.Entity.Equals(x.humanoid));

            if (!npc.HasView) {
                npcCityManager.DoSilentSpawn(npc);
            }
            // Checked again because DoSilentSpawn may fail to create a view.
            if (!npc.HasView) {
                Debug.LogError("Npc has no view");
                return -2;
            }
            DialogEntity dialogEntity = GameData.Dialogs.GetByID(creatureObjective.Extra);
            if (dialogEntity == null) {
                Debug.LogError("Dialog is null. Dialog ID:" + creatureObjective.Extra);
                return UNABLE_TO_GET_ITEM;
            }
            return ShowDialog(dialogEntity,
                              () => {
                                  QuestService.Advance(CreatureAdvanceData.Talk(npc.humanoid));

                                  var staticQuestEntity = task.QuestEntity as StaticQuestEntity;
                                  if (staticQuestEntity != null && staticQuestEntity.IsTradeQuestLine) {
                                      // This branch reads taskData.Quest, so trade quest line
                                      // talks expect the caller to pass TaskData.
                                      TaskAssist(taskData.Quest.NextTask());
                                  }
                                  else {
                                      QuestService.NextQuestAssist();
                                  }
                                  
                                  RuntimeNpcEvent.QUEST.Emit(npc);
                              });
        }

        /// <summary>
        /// Buildings that require items go through the professional-hiring opening flow and return
        /// 0. Other buildings are opened, or built when none is waiting to be opened.
        /// </summary>
        private static int HireProfAndOpenConstruction(IQuestTaskEntity task,
                                                       ConstructionObjective constractionObjective) {
            if (ProfessionalRequired(task, constractionObjective)) {
                ProfessionalHiringAssist(task, constractionObjective);
                return 0;
            }
            return OpenConstructionAssist(task, constractionObjective);
        }

        /// <summary>
        /// When the player has no building of this type, or it is not open, the building is hired
        /// for or opened instead. Otherwise a contract-launch flow is assigned to that building.
        /// Nothing happens when the building has no placing.
        /// </summary>
        protected static void CollectContractRewardAssist(IQuestTaskEntity task,
                                                          ConstructionObjective
                                                              constractionObjective) {
            PlayerBuilding buildingPlayerEntity = Player.City.Entity.GetBuilding(
                x => x.BuildingID == constractionObjective.Entity.ID);
            if (buildingPlayerEntity == null || !buildingPlayerEntity.IsOpen) {
                HireProfAndOpenConstruction(task, constractionObjective);
                return;
            }
            var buildingManager = ServiceLocation.Services.Get<IBuildingManager>();
            IPlacingBuilding buildingPlacing = buildingManager.GetByEntity(buildingPlayerEntity);
            if (buildingPlacing == null) {
                return;
            }
            var flowLaunchContract = new FlowContractLaunch(buildingPlayerEntity);
            flowLaunchContract.AssignToBuilding();
        }

        /// <summary>
        /// True exactly when the building type lists at least one required item; the task argument
        /// plays no part.
        /// </summary>
        public static bool ProfessionalRequired(IQuestTaskEntity task,
                                                ConstructionObjective constractionObjective) {
            BuildingEntity buildingEntity =
                GameData.Buildings.GetByID(constractionObjective.Entity.ID);
            if (buildingEntity.RequireItems.Count == 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With an opening flow present, focus moves to whatever that flow is waiting for. For
        /// None, only the camera promise is stored. WaitingForPlacingFinish frames the building
        /// front, construction or item search focuses the building's icon, and the worker and jump
        /// states focus the helipad. WaitingToBePlaced does nothing. Without a flow, the building
        /// type's opening flow is started.
        /// </summary>
        protected static void ProfessionalHiringAssist(IQuestTaskEntity task,
                                                       ConstructionObjective
                                                           constractionObjective) {
            BuildingEntity buildingEntity =
                GameData.Buildings.GetByID(constractionObjective.Entity.ID);

            BuildingOpeningFlow bOpeningFlow = BuildingOpeningFlowService.Mono;
            if (bOpeningFlow != null) {
                Debug.Log("MONOFLOW:" + bOpeningFlow.status);

                switch (bOpeningFlow.status) {
                    case BuildingOpeningFlowStatus.None:
                        // Only the camera-motion promise is stored, so AsyncTask waits for the
                        // camera to settle.
                        promise = CameraControl.Mono.WaitForMotionComplete();
                        break;
                    case BuildingOpeningFlowStatus.WaitingForPlacingFinish:
                        CameraService.FocusConstructionFront(bOpeningFlow.playerBuildingEntity);
                        promise = CameraControl.Mono.WaitForMotionComplete();
                        break;
                    case BuildingOpeningFlowStatus.WaitingToBePlaced:
                        break;
                    case BuildingOpeningFlowStatus.WaitingForConstructionFinish:
                        IPlacingBuilding placingBuilding = bOpeningFlow.PlacingBuilding;
                        FocusService.Mono.UI.Focus(
                            placingBuilding.BuildingIconManager.Focuser);
                        break;
                    case BuildingOpeningFlowStatus.ProfessionalBeforeJump:
                        IPlacingBuilding placingBuildingJump = BuildingManager.GetHelipadBuilding();
                        FocusService.Mono.UI.Focus(
                            placingBuildingJump.BuildingIconManager.Focuser);
                        break;
                    case BuildingOpeningFlowStatus.WaitingForWorkerToArrive:
                        IPlacingBuilding helipadBuilding = BuildingManager.GetHelipadBuilding();
                        FocusService.Mono.UI.Focus(
                            helipadBuilding.BuildingIconManager.Focuser);
                        break;
                    case BuildingOpeningFlowStatus.SearchingForItems:
                        IPlacingBuilding placingBuilding1 = bOpeningFlow.PlacingBuilding;
                        FocusService.Mono.UI.Focus(
                            placingBuilding1.BuildingIconManager.Focuser);
                        break;
                    case BuildingOpeningFlowStatus.WorkerArrivedOnChopper:
                        IPlacingBuilding helipadBuilding1 = BuildingManager.GetHelipadBuilding();
                        FocusService.Mono.UI.Focus(
                            helipadBuilding1.BuildingIconManager.Focuser);
                        break;
                }
            }
            else {
                buildingEntity.StartBuildingOpeningFlow();
            }
        }

        /// <summary>
        /// Starts build assistance for the building type, then sets a resolved promise so AsyncTask
        /// reports the step as done at once.
        /// </summary>
        protected static void BuildConstructionAssist(IQuestTaskEntity task,
                                                      ConstructionObjective
                                                          constractionObjective) {
            
            BuildConstruction(GameData.Buildings.GetByID(constractionObjective.Entity.ID));
            promise = Defer.Resolve();
        }

        /// <summary>
        /// Picks the first player building of this type that is neither open nor has a base, and
        /// opens it, returning OpenConstruction's code. When there is none, a new one is built and
        /// 0 is returned.
        /// </summary>
        protected static int OpenConstructionAssist(IQuestTaskEntity task,
                                                    ConstructionObjective constractionObjective) {
            PlayerBuilding result = null;
            foreach (var playerBuilding in Player.City.Entity.GetBuildings()) {
                if (playerBuilding.BuildingID != constractionObjective.Entity.ID) {
                    continue;
                }
                if (playerBuilding.IsOpen) {
                    continue;
                }
                if (playerBuilding.HasBase) {
                    continue;
                }
                result = playerBuilding;
                break;
            }
            if (result == null) {
                BuildConstructionAssist(task, constractionObjective);
                return 0;
            }
            return OpenConstruction(result);
        }

        protected static void UpgradeConstructionAssist(IQuestTaskEntity task,
                                                        ConstructionObjective
                                                            constractionObjective) {
            // Null guards an unknown building ID, which is logged before returning.
            BuildingEntity constructionToBuild =
                GameData.Buildings[constractionObjective.Entity.ID];
            
            if (constructionToBuild == null) {
                Debug.LogError(
                    "Unable to upgrade, because building entity with such ID does not exist");
                return;
            }

            PlayerBuilding result = null;
            foreach (var playerBuilding in Player.City.Entity.GetBuildings()) {
                if (playerBuilding.BuildingID != constractionObjective.Entity.ID) {
                    continue;
                }
                // Buildings already at the type's MaxFloors are left out, so only buildings that
                // can still grow compete in BestToUpgrade.
                var maxReached = playerBuilding.Layout.GetFloors() >=
                                 constructionToBuild.GetSettings().MaxFloors;
                if (maxReached) {
                    continue; //building cannot be upgraded
                }
                result = BestToUpgrade(result, playerBuilding);
            }
            // With no candidate a new building is placed, an unopened candidate is opened first,
            // and only an open candidate is focused for upgrading.
            if (result == null) {
                BuildConstruction(GameData.Buildings.GetByID(
                                      constractionObjective.Entity.ID));
                return;
            }
            if (!result.IsOpen) {
                OpenConstruction(result);
                return;
            }
            UIBuildingControl old = UIBuildingControl.ByEntity(result);
            IPlacingBuilding building = old.BuildingObject;
            AssistBuildingFocus(building);
        }

        /// <summary>
        /// For water-zone buildings that are not pets, the camera first moves to an existing
        /// building of the same type, or else to the build zone of territory 1. The HUD's build
        /// assist is then enabled and the HUD repainted. Returns 0 in every case.
        /// </summary>
        protected static int BuildConstruction(BuildingEntity construction) {
            AreaPurpose zone = construction.FromEntity();
            if (zone == AreaPurpose.Water
                && !construction.IsPet()) {
                
                var focusPoints = CameraPointViewByLivePoints.Lazy;
                PlayerCity city = GameService.ActivePlayer.City;
                var playerBuilding = city.Entity.GetBuilding(x =>
                    x.Building.ID == construction.ID);
                if (playerBuilding != null) {
                    IPlacingBuilding preFocus =  
                        UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
                    CameraControl.Mono.FocusToConstructionByZone(preFocus, 0.5F);
                }
                else {
                    MapTerritory territory = city.Map.GetTerritory(1);
                    TerritoryDelimiterManager.FocusTerritoryAndBuildZone(
                        focusPoints,
                        territory,
                        zone);
                    CameraControl.Mono.ViewTo(focusPoints);
                }
            }
            WindowService.HUDWindow.CanRunBuildAssist = true;
            WindowService.HUDWindow.Repaint();
            return 0;
        }

        /// <summary>
        /// Returns -1, -2 or -3 for a missing building, UI control or placing. Colliders and hover
        /// icons are refreshed first. For an unopened building with a construction contract, a
        /// ready contract view or a duration of at most 1 starts the assist flow and passes its
        /// code on; otherwise the icon is focused directly. Every other building gets the assist
        /// flow, and those paths return 0.
        /// </summary>
        protected static int OpenConstruction(PlayerBuilding construction) {
            if (construction == null) {
                return -1;
            }
            UIBuildingControl uiBuildingControl = UIBuildingControl.ByEntity(
                    construction);
            if (uiBuildingControl == null) {
                return -2;
            }
            IPlacingBuilding building = uiBuildingControl.BuildingObject;
            if (building == null) {
                return -3;
            }
            building.PlacingWrapper.constructionProcessor.UpdateColliders();
            building.BuildingIconManager.UpdateHover();
            building.BuildingIconManager.UpdateHoverPoint();

            PlayerBuilding pBuildingEntity = uiBuildingControl.PlayerBuilding;
            if (!pBuildingEntity.IsOpen && pBuildingEntity.HasContract() 
                && pBuildingEntity.Contract.IsConstructionContract()) {
                
                if (pBuildingEntity.Contract.view.IsReadyView
                    || pBuildingEntity.Contract.GetContractDuration() <= 1) {
                    return AssistBuildingFocus(building);
                }
                var focuser = building.BuildingIconManager.Focuser;
                focuser.Focus(true);
                return 0;
            }
            AssistBuildingFocus(building);
            return 0;
        }

        /// <summary>
        /// True for the train station, for any building that spawns professionals, and for building
        /// 703 while a FlowProfTrainArrive instance exists.
        /// </summary>
        public static bool AdvancedOpeningLogic(BuildingEntity buildingEntity) {
            if (buildingEntity.ID == GameConstants.TRAIN_STATION_ID)
            {
                return true;
            }
            if (!buildingEntity.SpawnProfessionals.IsNullOrEmpty()) {
                return true;
            }
            if (!buildingEntity.SpawnProfessionals.IsNullOrEmpty()) {
                return true;
            }
            if (FlowProfTrainArrive.Instance != null
                && buildingEntity.ID == 703)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Prefers the non-null building, then an open building over a closed one, then fewer
        /// floors, with ties keeping x. Example: two open buildings with 2 and 3 floors give the
        /// 2-floor one.
        /// </summary>
        protected static PlayerBuilding BestToUpgrade(PlayerBuilding x, PlayerBuilding y) {
            if (x == null) {
                return y;
            }
            if (y == null) {
                return x;
            }
            if (x.IsOpen) {
                if (!y.IsOpen) {
                    return x;
                }
            }
            else if (y.IsOpen) {
                return y;
            }
            return x.Floors <= y.Floors ? x : y;
        }

        /// <summary>
        /// Village trade: focuses the building, or opens the trade tasks window when no building is
        /// placed.
        /// </summary>
        private static int FocusVillageTradeBuilding() {
            var insteadWindow = WindowService.TradeTasksUI;
            return FocusOrOpenWindow(BuildingManager.GetVillageTrade(), insteadWindow);
        }
        
        /// <summary>
        /// The storage type is written into the inventory window data before focusing, so the
        /// fallback window opens on that storage.
        /// </summary>
        public static int FocusStorageBuilding(int storageType) {
            var instead = WindowService.InventoryWindow;
            instead.Data.StorageType = storageType;
            return FocusOrOpenWindow(BuildingManager.GetStorage(storageType), instead);
        }

        private static int FocusTradePortBuilding() {
            return FocusOrOpenWindow(
                BuildingManager.GetTradePort(),
                WindowService.TradingCanoeUI);
        }

        public static int FocusChestsAltarBuilding() {
            return FocusOrOpenWindow(BuildingManager.GetChestAltar(),
                                     WindowService.ChestsUI);
        }

        private static int FocusTravelBuilding() {
            return FocusOrOpenWindow(BuildingManager.GetWorldMap(), WindowService.WorldMapUI);
        }

        private static int FocusBazaarBuilding() {
            return FocusOrOpenWindow(BuildingManager.GetBazaar(),
                                     WindowService.BazaarWindow);
        }

        /// <summary>
        /// The world market model is initialised before focusing, so the window has data whether it
        /// is opened directly or through the building.
        /// </summary>
        private static int FocusWorldTradeBuilding() {
            var worldMarket = WindowService.WorldMarket;
            worldMarket.model.Initialize();
            return FocusOrOpenWindow(BuildingManager.GetWorldTrade(), worldMarket);
        }
        public static int FocusMauiChallengeBuilding() {
            var placing = BuildingManager.GetMauiChallengeBuildings();
            return FocusOrOpenWindow(placing, WindowService.MauiChallengeUI);
        }

        
        /// <summary>
        /// Prefers focusing the building. Without one, the fallback window is focused and the
        /// result is 0 if it is visible afterwards or 1 if not. Returns -1 when both are missing.
        /// </summary>
        private static int FocusOrOpenWindow(IPlacingBuilding placing,
                                             uGUIWindow window, bool collectMoney = false) {
            if (placing != null) {
                return AssistBuildingFocus(placing, collectMoney);
            }
            if (window != null) {
                window.Focus();
                return window.Visible
                           ? 0
                           : 1;
            }
            return UNABLE_TO_GET_ITEM;
        }

        /// <summary>
        /// Starts a focus-to-building flow when the building is not focused yet and returns 0. An
        /// already focused building only has its UI refreshed and returns 1. Returns -1 without a
        /// placing and -2 without a focuser.
        /// </summary>
        public static int AssistBuildingFocus(
            IPlacingBuilding placing,
            bool collectMoney = false) {
            if (placing == null) {
                return -1;
            }
            UIConstructionFocus focuser = placing.Focuser();
            if (focuser != null) {
                if (!focuser.IsFocused) {
                    var flow = new FlowFocusToBuildingAssist(
                        placing,
                        collectMoney, false);
                    flow.AssignToBuilding();
                
                    return 0;
                }
                else {
                    focuser.UpdateUI();
                    return 1;
                }
            }
            return -2;
        }

        /// <summary>
        /// Outside the primary tutorial, or with only one building, just the first building is
        /// focused. In the tutorial with several, they are sorted by the inverted top-left comparer
        /// and focus flows are chained. If every building is already focused, all are blurred and
        /// focused again; otherwise focused ones are skipped. The last building's flow starts at
        /// once, and earlier flows are stored on their focusers.
        /// </summary>
        private static int AssistMultipleBuildingsFocus(
            DynamicArray<PlayerBuilding> availableBuildings,
            bool collectMoney) {
            if (availableBuildings == null || availableBuildings.size == 0) {
                return -1;
            }
            
            if (Player.Tutorial.IsPrimaryTutorial()
                && availableBuildings.size > 1) {

                availableBuildings.Sort(TopLeftPlayerBuildingComparer.DefaultInverted);
                var alreadyFocused = true;
                // alreadyFocused turns false at the first unfocused building and ends the scan;
                // buildings without a placing or focuser do not count.
                for (int i = 0; alreadyFocused && i < availableBuildings.size; i++) {
                    PlayerBuilding playerBuilding = availableBuildings.array[i];
                    var placing = playerBuilding.GetPlacingBuilding();
                    if (placing == null) {
                        continue;
                    }
                    var focuser = placing.Focuser();
                    if (focuser == null) {
                        continue;
                    }
                    alreadyFocused &= focuser.IsFocused;
                }
                for (var i = 0; i < availableBuildings.size; i++) {
                    var playerBuilding = availableBuildings.array[i];
                    var placing = playerBuilding.GetPlacingBuilding();
                    if (placing == null) {
                        continue;
                    }
                    // Only the last index starts its flow now. For example, with three buildings,
                    // indices 0 and 1 store their flow on the focuser and index 2 runs
                    // immediately.
                    var shouldSkip = i == availableBuildings.size - 1;
                    var focuser = placing.Focuser();
                    if (focuser == null) {
                        continue;
                    }
                    if (alreadyFocused) {
                        focuser.Blur();
                    }
                    else if (focuser.IsFocused) {
                        continue;
                    }
                    var flow = new FlowMultipleFocusToBuildingAssist(
                        placing,
                        collectMoney,
                        shouldSkip);
                    if (shouldSkip) {
                        flow.AssignToBuilding();
                    }
                    else {
                        focuser.AssignFlowFocus(flow);
                    }
                }
                return 0;
            }
            var trueBuilding = availableBuildings.Get(0);
            return AssistBuildingFocus(trueBuilding.GetPlacingBuilding(), false);
        }

        /// <summary>
        /// Clears UI focus, refreshes runtime NPCs, and raises the order-assist widget event for
        /// the professional that matches the entity. Returns -1 when the player has no such
        /// creature and -2 when no runtime professional exists.
        /// </summary>
        private static int FocusOnCharOrderWidget(GameEntity objectiveEntity) {
            FocusService.Mono.UI.Blur();
            NpcManager npcManager = ServiceLocation.Services.Get<NpcManager>();
            npcManager.UpdateRuntimeFromModel();
            var player = Player.Staff.GetPlayerCreature(objectiveEntity);
            if (player == null) {
                return UNABLE_TO_GET_ITEM; 
            }
            var npc = npcManager.GetProfessional(player as PlayerProf);
            if (npc == null) {
                return UNABLE_TO_GET_ITEM - 1;
            }
            npc.TrySilentSpawnView();
            CharWidgetsEvent.MAKE_CHAR_ORDER_ASSIST.Emit(npc);
            return 0;
        }

        /// <summary>
        /// Same lookup as FocusOnCharOrderWidget, but it raises the reputation-assist event and
        /// passes the NPC's model rather than the NPC.
        /// </summary>
        private static int FocusOnCharReputationWidget(GameEntity objectiveEntity) {
            FocusService.Mono.UI.Blur();
            NpcManager npcManager = ServiceLocation.Services.Get<NpcManager>();
            npcManager.UpdateRuntimeFromModel();
            var player = Player.Staff.GetPlayerCreature(objectiveEntity);
            if (player == null) {
                return UNABLE_TO_GET_ITEM; 
            }
            var npc = npcManager.GetProfessional(player as PlayerProf);
            if (npc == null) {
                return UNABLE_TO_GET_ITEM - 1;
            }
            npc.TrySilentSpawnView();
            
            CharWidgetsEvent.MAKE_CHAR_REPUTATION_ASSIST.Emit(npc.model);
            return 0;
        }

        /// <summary>
        /// Helps gather a required amount of an item, searching jobs and decors at the city's
        /// current time of day. Returns -1 when the lookup finds nothing. Otherwise a temporary
        /// task with MaxSteps equal to the count becomes the intent, and each response's job is
        /// tried like in CollectItemEntityAssist. Before each attempt, the temporary objective is
        /// set to Complete for that job. If every attempt fails, the intent is cleared again.
        /// </summary>
        public static int FocusOnAssist(GameEntityCount require) {
            var request = new ItemRequest {
                mode = ItemMode.Collect,
                delivery = GameEntityTransfer.Player(
                    require.entity, require.count
                ),
                findInJobs = true,
                findInWorldDecors = true,
                timeOfDay = Player.City.LocalTimeOfDay
            };

            var responses = DynamicArray<ItemResponse>.Lazy.Get();
            CollectionItemTools.Mono.LookupItem(request, responses);
            if (responses.size == 0) {
                ObjectPoolExtensions.ReturnAllNotNull(ItemResponse.Lazy, ref responses);
                return UNABLE_TO_GET_ITEM;
            }
            var result = UNABLE_TO_GET_ITEM;
            JobObjective jobObjective;
            // Not tied to any quest data; it only gives IntentService a task whose objective
            // matches the job being assisted.
            var fakeQuestTaskEntity  
                = new StaticQuestTaskEntity(0);
            fakeQuestTaskEntity.MaxSteps = require.count;
            IntentService.Task = fakeQuestTaskEntity;
            for (var i = 0; i < responses.size; i++) {
                var itemResponse = responses.array[i];
                var relatedJob = itemResponse.job;
                if (relatedJob == null) {
                    continue;
                }
                jobObjective = JobObjective.Complete(relatedJob);
                fakeQuestTaskEntity.Objective = jobObjective;
                if (relatedJob.WorldBased) {
                    result = WorldBasedJobAssist(relatedJob, require.count);
                }
                else {
                    result = JobContractAssist(relatedJob,
                                               ConstractionAction.CollectContractReward, null);
                }
                if (result >= 0) {
                    break;
                }
            }
            
            ObjectPoolExtensions.ReturnAllNotNull(ItemResponse.Lazy, ref responses);
            if (result < 0) {
                IntentService.Task = null;
            }
            return result;
        }

        /// <summary>
        /// Only for the primary tutorial; other callers get -10. When the quest owning the current
        /// intent task is unfinished, its next task is assisted. Otherwise active challenges are
        /// searched for an incomplete quest task that matches the intent task. Returns -1 without
        /// an intent task, -2 when no challenge-complete task data exists while a challenge is
        /// active, and -3 when nothing applied.
        /// </summary>
        public static int FieldToolAssist() {
            if (!Player.Tutorial.IsPrimaryTutorial()) {
                return -10;
            }
            var task = IntentService.Task;
            if (task == null) {
                return UNABLE_TO_GET_ITEM;
            }
            var quest = Player.Quests.FindQuestData(it => it.QuestEntity == task.QuestEntity);
            if (quest != null && !quest.IsComplete) {
                var questTask = quest.NextTask();
                if (questTask != null) {
                    return TaskAssist(questTask);
                }
            }
            for (var i = 0; i < Player.Challenges.ActiveChallenges.size; i++) {
                var challenge = Player.Challenges.ActiveChallenges.array[i];
                if (challenge == null) {
                    continue;
                }
                if (challenge.Status == ChallengeStatus.Active) {
                    var taskData = Player.Quests.FindTaskData(data => {
                        var objective = data.TaskEntity.Objective as ChallengeObjective;
                        return objective != null && objective.Action == ChallengeAction.Complete;
                    });
                    if (taskData == null) {
                        return -2;
                    }
                    for (var j = 0; j < challenge.ActiveTasks.size; j++) {
                        var questData = challenge.ActiveTasks.array[j].quest;
                        var questTask = questData.GetTask(task, false);
                        if (questTask == null || questTask.IsComplete) {
                            continue;
                        }
                        return TaskAssist(questTask);
                    }
                }
            }
            return -3;
        }

        /// <summary>
        /// Starts a lasting focus and returns a handle whose Dispose ends it. Entity type 1 is
        /// treated as a construction and type 5 as a staff professional. Returns null for empty or
        /// non-positive IDs, for other types and when nothing can be focused, logging the last two
        /// cases.
        /// </summary>
        public static IDisposable FocusOnEntity(GameEntity target, bool showAssist = false) {
            if (target.IsEmpty || target.ID <= 0) {
                return null;
            }
            // All camera gestures in progress are cancelled before the focus starts.
            CameraControl.Mono.Touch.RevokeGesture(CameraGestureType.All);
            switch (target.type) {
                case 1:
                    var constructionEntity = target.AsConstruction();
                    if (constructionEntity != null) {
                        var placingBuilding = BuildingManager.GetFirstPlacing(
                            constructionEntity);
                        if (placingBuilding != null) {
                            // Because finishOnClick is off, the flow is ended by the handle:
                            // Dispose stops it, marks it finished and blurs the building's
                            // focuser.
                            var flow = new FlowFocusToBuildingAssist(placingBuilding, false, showAssist) {
                                finishOnClick = false
                            };
                            flow.AssignToBuilding();
                            var disposable = new DisposableObject();
                            disposable.Disposing += (source, disposing) => {
                                // Only an explicit disposal (disposing true) tears the focus down.
                                if (!disposing) {
                                    return;
                                }
                                flow.Stop();
                                flow.FlowState = FlowState.Finished;
                                var focuser = placingBuilding.Focuser();
                                if (focuser != null) {
                                    focuser.Blur(true);
                                }
                            };
                            return disposable;
                        }
                    }
                    break;
                case 5:
                    PlayerProf player = GameService.ActivePlayer.Staff.GetProf(target.ID);
                    if (player != null) {
                        NpcManager npcManager = ServiceLocation.Services.Get<NpcManager>();
                        npcManager.UpdateRuntimeFromModel();
                        // With showAssist, the order widget event is raised instead of a camera
                        // focus, and the returned handle does nothing when disposed.
                        if (showAssist) {
                            FocusOnCharOrderWidget(target);
                            var disposable = new DisposableObject();
                            disposable.Disposing += (source, disposing) => {
                                if (!disposing) {
                                    return;
                                }
                            };
                            return disposable;
                        }
                        var prof = npcManager.GetProfessional(player);
                        if (prof == null) {
                            return null;
                        }
                        if (prof.HasView) {
                            IHaveFlowEntity flowEntity = prof.BehaviorController.CurrentBehavior as IHaveFlowEntity;
                            // A professional not on a flow behaviour is given a
                            // FakeFlowBehaviorDescription, applied at once, before it is attached
                            // to the NPC focus slot.
                            if (flowEntity == null) {
                                prof.BehaviorController.SetNextBehavior(new FakeFlowBehaviorDescription());
                                prof.BehaviorController.ApplyNextBehavior();
                            }
                            FocusService.Mono.UI.Attach(FocusService.NpcKey, prof.Focuser);
                            var disposable = new DisposableObject();
                            disposable.Disposing += (source, disposing) => {
                                if (!disposing) {
                                    return;
                                }
                                // On dispose, a professional that is no longer on a flow behaviour
                                // is set back to default wandering. In both cases its focuser is
                                // blurred and the captured reference is cleared.
                                flowEntity = prof.BehaviorController.CurrentBehavior as IHaveFlowEntity;
                                if (flowEntity == null) {
                                    NpcExtensions.SetDefaultWandering(prof);
                                    prof.BehaviorController.ApplyNextBehavior();
                                }
                                prof.Focuser.Blur(true);
                                prof = null;
                            };
                            return disposable;
                        }
                    }
                    break;
            }
            // Reached for other entity types and when the building or professional could not be
            // resolved.
            Debug.LogError("Can't focus " + target);
            return null;
        }
    }
}
