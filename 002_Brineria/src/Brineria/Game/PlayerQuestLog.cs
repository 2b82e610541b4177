/*
 * Tracks a player's quests: a pool of candidate quest entities, the list of active ones, one
 * progress record (QuestData) per active quest, and two sets of finished IDs split by entity kind.
 * UpdateActiveQuests drops active quests whose condition fails, admits eligible pool entries, and
 * closes on the spot those whose tasks can be settled at once. Advance pushes progress into every
 * active quest, and ProcessCompleteQuests moves finished ones into the done sets and emits events.
 * Nearly every lookup goes through GetPlayerQuest, which only serves entities already in the
 * active list, so AutoCloseQuest adds an entity to that list for the duration of its check.
 */
using System.Collections.Generic;
using Brineria.MVCS;
using Brineria.Game.Jobs;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    [System.Serializable]
    public class PlayerQuestLog:Player.Component
    {
        /// <summary>
        /// questsEntities is the pool scanned for new quests; active holds the quests in progress
        /// and is re-sorted with questEntitiesComparer whenever UpdateActiveQuests adds to it.
        /// </summary>
        protected readonly List<IQuestEntity> questsEntities,active;
        /// <summary>
        /// Records are not indexed by quest; GetPlayerQuest finds the one for an entity by asking
        /// each record's ValidateQuestEntity.
        /// </summary>
        protected readonly List<QuestData> activePlayerQuests;
        /// <summary>
        /// IDs of StaticQuestEntity go to doneQuestIds and of ContentQuestEntity to
        /// doneContentQuestIds, so HasDone(IQuestEntity) checks only the set of the entity's own
        /// kind.
        /// </summary>
        protected readonly HashSet<int> doneQuestIds, doneContentQuestIds;
        protected IComparer<IQuestEntity> questEntitiesComparer;

        //--------------- [ Constructor ] ---------------
        public PlayerQuestLog(Player player):base(player)
        {
            doneQuestIds = new HashSet<int>();
            doneContentQuestIds = new HashSet<int>();
            active = new List<IQuestEntity>();
            activePlayerQuests = new List<QuestData>();
            questsEntities = new List<IQuestEntity>();
            questEntitiesComparer = QuestEntityComparer.Default;
        }
        //--------------- [ Accessors ] ---------------

        public List<IQuestEntity> QuestsEntities { get { return questsEntities; } }
        public List<IQuestEntity> Active { get { return active; } }
        public HashSet<int> DoneQuestIds{ get{ return doneQuestIds; } }
        public HashSet<int> DoneContentQuestIds { get { return doneContentQuestIds; } }
        /// <summary>
        /// Any other entity type gets null, which makes CloseQuest a no-op and
        /// HasDone(IQuestEntity) return false.
        /// </summary>
        protected HashSet<int> SelectDoneCollection(IQuestEntity questData)
        {
            if (questData is StaticQuestEntity) return doneQuestIds;
            if (questData is ContentQuestEntity) return doneContentQuestIds;
            return null;
        }
        public List<QuestData> ActivePlayerQuests { get { return activePlayerQuests; } }
        //--------------- [ Utility ] ---------------

        public QuestData GetPlayerQuest(IQuestEntity entity, bool safe = true)
        {
            if (entity == null) return null;
            // Entities outside the active list never get a record, even if one exists in
            // activePlayerQuests.
            if (!active.Contains(entity)) return null;

            // The first record that validates against the entity wins.
            for(int i = 0;i < activePlayerQuests.Count;i++)
            {
                var pq = activePlayerQuests[i];
                if (pq == null) continue;
                if (!pq.ValidateQuestEntity(entity)) continue;

                // A record with no entity link yet is bound and initialized on its first lookup
                // rather than when it is added.
                if (pq.QuestEntity == null)
                {
                    pq.QuestEntity = entity;
                    pq.Initialize(player);
                }
                if (pq.QuestEntity.Assist == null)
                    pq.QuestEntity.Assist = pq.QuestEntity.DefaultQuestAssist();
                return pq;
            }
            // With no matching record, the entity builds a new one, which is initialized and kept;
            // a null result leaves the list untouched.
            QuestData playerQuest = entity.CreatePlayerQuest(player);
            if (playerQuest == null) return null;

            playerQuest.Initialize(player);
            activePlayerQuests.Add(playerQuest);
            return playerQuest;
        }

        /// <summary>
        /// Checks both sets, so an ID matches whichever kind of quest it was closed under.
        /// </summary>
        public bool HasDone(int questID)
        {
            return doneQuestIds.Contains(questID) || doneContentQuestIds.Contains(questID);
        }
        public bool HasDone(IQuestEntity questEntity)
        {
            HashSet<int> collection = SelectDoneCollection(questEntity);
            return collection != null && collection.Contains(questEntity.ID);
        }

        public void ProcessCompleteQuests(DynamicArray<QuestData> buffer)
        {
            // The buffer may already hold entries; only those appended by this call get
            // OnQuestComplete.
            int oldCount = buffer.Count;
            // Walks backwards because finished quests are removed with RemoveAt(i) inside the
            // loop.
            for (int i = active.Count - 1; i >= 0; i--)
            {
                var questEntity = active[i];
                QuestData playerQuest = GetPlayerQuest(questEntity);
                if (playerQuest == null) continue;

                var canContinue = playerQuest.IsComplete;
                // A quest still flagged IsNew closes only when it is complete and has at least one
                // task; for example IsNew with IsComplete true and zero tasks is skipped, while
                // the same quest with IsNew false closes.
                if (playerQuest.IsNew)
                    if (!canContinue || playerQuest.QuestEntity.Tasks.Count <= 0)
                        continue;
                if (!canContinue) continue;

                // The ID goes into its done set before the record and the active entry are
                // dropped, so HasDone already holds during the events below.
                CloseQuest(questEntity);
                buffer.Add(playerQuest);
                activePlayerQuests.Remove(playerQuest);
                active.RemoveAt(i);
            }
            // Events fire only after the loop, once every finished quest is out of the active
            // list.
            for (int i = oldCount, count = buffer.size; i < count; i++)
                OnQuestComplete(buffer.array[i]);

            // Tests the whole buffer, so entries the caller passed in also count toward requesting
            // a save.
            if (buffer.size > 0)
                GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
        }

        /// <summary>
        /// Only records the ID as done; removing the entity and its record from the active lists is
        /// left to the caller.
        /// </summary>
        public void CloseQuest(IQuestEntity quest)
        {
            HashSet<int> collection = SelectDoneCollection(quest);
            if (collection != null) collection.Add(quest.ID);
        }

        public void Advance(IAdvanceData advanceData)
        {
            // Reported before any quest is checked, whether or not any quest makes progress.
            AnalyticsReporter.Report(advanceData);
            bool isValid = false;
            // Every active quest receives the same data, so one event can advance several quests.
            for (int i = 0; i < active.Count; i++)
            {
                var questEntity = active[i];
                QuestData playerQuest = GetPlayerQuest(questEntity);
                if (playerQuest == null) continue;

                if (playerQuest.Advance(player, advanceData) <= 0) continue; // If Advance returns 0, we don't save because there was none.
                isValid = true;
            }
            
            // At most one save request per call, however many quests advanced.
            if (isValid)GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
        }

        /// <summary>
        /// Returns the first match in the sorted active order; done quests and pool entries are
        /// never searched.
        /// </summary>
        public IQuestEntity FindActiveQuestEntity(System.Predicate<IQuestEntity> questPredicate)
        {
            for (int i = 0; i < active.Count; i++)
            {
                var quest = active[i];
                if (questPredicate(quest))
                    return quest;
            }
            return null;
        }

        /// <summary>
        /// Only the active list is searched, so a done or not yet activated quest yields null.
        /// </summary>
        public IQuestEntity FindQuestEntityById(int questEntityId)
        {
            for (int i = 0; i < active.Count; i++)
            {
                var quest = active[i];
                if (quest.ID == questEntityId)
                    return quest;
            }
            return null;
        }

        
        /// <summary>
        /// With lookInComplete false, quests that are complete but not yet processed by
        /// ProcessCompleteQuests are skipped; lookups may create records as a side effect of
        /// GetPlayerQuest.
        /// </summary>
        public QuestData FindQuestData(System.Predicate<QuestData> questPredicate, bool lookInComplete = false)
        {
            for (int i = 0; i < active.Count; i++)
            {
                var questEntity = active[i];
                QuestData quest = GetPlayerQuest(questEntity);

                if (quest == null) continue;
                if (!lookInComplete && quest.IsComplete) continue;
                if (questPredicate(quest)) return quest;
            }
            return null;
        }
        /// <summary>
        /// Scans quests in active order and their tasks in entity order, returning the first task
        /// that passes; tasks with no record are skipped.
        /// </summary>
        public TaskData FindTaskData(System.Predicate<TaskData> taskPredicate, bool lookInCompleteQuests = false, bool lookInCompleteTasks = false)
        {
            for (int i = 0; i < active.Count; i++)
            {
                IQuestEntity questEntity = active[i];
                QuestData quest = GetPlayerQuest(questEntity);
                if (quest == null) continue;
                if (!lookInCompleteQuests && quest.IsComplete) continue;
                
                foreach (IQuestTaskEntity taskEntity in questEntity.Tasks)
                {
                    TaskData task = quest.GetTask(taskEntity);
                    if (task == null) continue;
                    
                    if (!lookInCompleteTasks && task.IsComplete) continue;
                    if (taskPredicate(task))
                    {
                        return task;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Works like FindTaskData but only accepts the task IntentService currently points at,
        /// compared by reference; a null predicate accepts that task outright.
        /// </summary>
        public TaskData FindIntentTaskData(System.Predicate<TaskData> taskPredicate = null, bool lookInCompleteQuests = false, bool lookInCompleteTasks = false)
        {
            // With no intent task the scan is skipped entirely.
            IQuestTaskEntity intentTask = IntentService.Task;
            if (intentTask == null) return null;
            
            for (int i = 0; i < active.Count; i++)
            {
                IQuestEntity questEntity = active[i];
                QuestData quest = GetPlayerQuest(questEntity);
                if (quest == null) continue;
                if (!lookInCompleteQuests && quest.IsComplete) continue;

                foreach (IQuestTaskEntity taskEntity in questEntity.Tasks)
                {
                    TaskData task = quest.GetTask(taskEntity);
                    if (task == null) continue;
                    
                    if (!lookInCompleteTasks && task.IsComplete) continue;
                    if (task.TaskEntity != intentTask) continue;

                    if (taskPredicate == null || taskPredicate(task))
                    {
                        return task;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called once per newly finished quest, after all removals in ProcessCompleteQuests.
        /// </summary>
        protected virtual void OnQuestComplete(QuestData playerQuest)
        {
            PlayerQuestEvent.DONE.Emit(new PlayerQuestEvent(player, playerQuest));
        }

        /// <summary>
        /// The buffer receives the newly activated entities; anything already in it is skipped by
        /// the scan yet still appended to the active list.
        /// </summary>
        public void UpdateActiveQuests(DynamicArray<IQuestEntity> buffer)
        {
            int i;
            IQuestEntity questEntity;
            // Dropping an entity here leaves its record in activePlayerQuests; GetPlayerQuest just
            // stops serving it.
            for (i = active.Count - 1; i >= 0; i--)
            {
                questEntity = active[i];
                if (!questEntity.Satisfy(player))
                    active.RemoveAt(i);
            }
            // A closure changes HasDone results, so the pool is scanned again while a pass closed
            // something; goLimit only counts down after such a pass, allowing at most five passes
            // in total.
            int goLimit = 4;
            bool validateTutorial;
            do
            {
                validateTutorial = false;
                for (i = 0; i < questsEntities.Count; i++)
                {
                    questEntity = questsEntities[i];
                    if (questEntity == null) continue;
                    if (buffer.Contains(questEntity)) continue;
                    if (active.Contains(questEntity)) continue;
                    if (this.HasDone(questEntity)) continue;
                    if (!questEntity.Satisfy(Player)) continue;

                    // AutoCloseQuest runs first; the tutorial shortcut is tried only when it
                    // returns false.
                    if (this.AutoCloseQuest(questEntity) || this.AutoCloseTutorialQuest(questEntity))
                    {
                        CloseQuest(questEntity);
                        validateTutorial = true;
                    }
                    else buffer.Add(questEntity);
                }
            } while (validateTutorial && goLimit-- > 0);

            // New entities are appended and then the whole list is re-sorted, so buffer order does
            // not decide active order.
            active.AddRange(buffer);
            active.Sort(questEntitiesComparer);

            // Now that the entities are active, GetPlayerQuest can bind or create their records;
            // START is emitted only for new quests, ACTIVATE for each.
            for (i = 0; i < buffer.size; i++)
            {
                questEntity = buffer.array[i];
                var activeQuest = GetPlayerQuest(questEntity);

                if (activeQuest.IsNew)
                    PlayerQuestEvent.START.Emit(new PlayerQuestEvent(player, activeQuest));

                PlayerQuestEvent.ACTIVATE.Emit(new PlayerQuestEvent(player, activeQuest));
            }
        }

        //--------------- [ Instant Completion ] ---------------

        private bool AutoCloseTutorialQuest(IQuestEntity entity)
        {
            // Tutorial quests are skipped outright only outside the primary tutorial, when tagged
            // as tutorial and when the player's level meets the quest's level condition.
            if (Player.Tutorial.IsPrimaryTutorial())
                return false;

            if (!entity.HasTag(GameTags.TUTORIAL_QUEST))
                return false;

            if (this.Player.Level < entity.LevelCondition())
                return false;

            this.CloseQuest(entity);

            // GetPlayerQuest returns a record only if the entity is currently active.
            QuestData pq = this.GetPlayerQuest(entity, false);
            if (pq != null)
                this.ActivePlayerQuests.Remove(pq);

            var rewards = entity.Reward;
            if (rewards != null)
            {
                // Each reward is deposited only if its DropSuccessful roll passes, with one
                // COLLECT_ITEM event per deposit.
                for (int i = 0; i < rewards.Count; i++)
                {
                    ProbableRewardItem q = rewards[i];
                    GameEntityCount reward = q.delivery.item;
                    if (ProbableRewardItem.DropSuccessful(q))
                    {
                        this.Player.Deposit(reward, GameTransferGenesis.Quest, true);
                        PlayerQuestEvent.COLLECT_ITEM.Emit(new PlayerQuestEvent(this.player, pq), reward);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The entity is added to the active list only so GetPlayerQuest will serve it, and is
        /// taken out again whatever the outcome; a record created here stays in activePlayerQuests
        /// unless the quest closes.
        /// </summary>
        private bool AutoCloseQuest(IQuestEntity entity)
        {
            if (entity.Tasks.IsNullOrEmpty()) return false;

            this.active.Add(entity);
            QuestData questData = this.GetPlayerQuest(entity);
            bool done = questData != null && this.AutoCloseQuest(questData);
            this.active.Remove(entity);
            return done;
        }

        /// <summary>
        /// Each task that can be settled is set to its last step; the quest closes only if that
        /// leaves it complete, and its record is then dropped.
        /// </summary>
        private bool AutoCloseQuest(QuestData quest)
        {
            IQuestEntity entity = quest.QuestEntity;
            if (entity.Tasks.IsNullOrEmpty()) return false;
            for (int i = 0; i < entity.Tasks.Count; i++)
            {
                // Task entries that are not IQuestTaskEntity are left alone.
                IQuestTaskEntity task = entity.Tasks[i] as IQuestTaskEntity;
                if (task != null) this.AutoCloseTask(quest.GetTask(task));
            }

            if (!quest.IsComplete) return false;

            this.CloseQuest(entity);
            this.activePlayerQuests.Remove(quest);
            return true;
        }

        private bool AutoCloseTask(TaskData task)
        {
            if (task == null) return false;
            if (!this.AutoCloseTask(task.TaskEntity, task.Step)) return false;

            // The step is set through the quest's own task record for that entity.
            var entity = task.Quest.GetTask(task.TaskEntity);
            entity.SetStep(entity.MaxSteps);
            return true;
        }

        /// <summary>
        /// Returns true when a task can be settled at once: the goal is out of reach with what the
        /// player can still build or open, or it is already met; any objective or action not
        /// handled below returns false.
        /// </summary>
        private bool AutoCloseTask(IQuestTaskEntity task, int currentStep = 0)
        {
            if (task == null) return false;

            if (task.Objective is ConstructionObjective constructionObjective)
                switch (constructionObjective.Action)
                {
                    case ConstractionAction.Open:
                        var openingBuilding = GameData.Buildings.GetByID(constructionObjective.Entity.ID);
                        if (openingBuilding == null) return false;

                        // Worked example: buyable building, max count 5, 3 built, 1 of them open,
                        // MaxSteps 6, step 0: available 5-3=2, unopened 3-1=2, so 4 more openings
                        // at most, and 4<6 returns true.
                        var totalOpenBuildings = this.player.City.ActiveOpenBuildingsCount(constructionObjective.Entity.ID);
                        var totalBuildings = this.player.City.ActiveBuildingsCount(constructionObjective.Entity.ID);

                        int availableBuildings;
                        // Buildings that cannot be bought are limited by how many the player holds
                        // in inventory.
                        if (openingBuilding.AllowBuy)
                        {
                            int maxPlayerBuildingCount = openingBuilding.GetMaxCount(this.Player.Level);
                            availableBuildings = maxPlayerBuildingCount - totalBuildings;
                        }
                        else
                        {
                            int totalCount = this.Player.Inventory.Count(openingBuilding);
                            availableBuildings = totalCount;
                        }

                        // existing active buildings that are not opened yet
                        int inactiveOpenBuldings = totalBuildings - totalOpenBuildings;
                        int maxOpenCount = availableBuildings + inactiveOpenBuldings;

                        return maxOpenCount < task.MaxSteps - currentStep;

                    case ConstractionAction.Build:
                        var buildingEntity = GameData.Buildings.GetByID(constructionObjective.Entity.ID);
                        if (buildingEntity == null) return false;

                        int availableCount;
                        if (buildingEntity.AllowBuy)
                        {
                            int maxPlayerBuildingCount = buildingEntity.GetMaxCount(this.Player.Level);
                            var activeBuildings = this.player.City.ActiveBuildingsCount(constructionObjective.Entity.ID);
                            availableCount = maxPlayerBuildingCount - activeBuildings;
                        }
                        else
                        {
                            int totalCount = this.Player.Inventory.Count(buildingEntity);
                            availableCount = totalCount;
                        }

                        // Same rule as Open without unopened buildings: true when fewer can be
                        // placed than the steps left.
                        return availableCount < task.MaxSteps - currentStep;
                }

            if (task.Objective is InventoryObjective inventoryObjective)
                switch (inventoryObjective.Action)
                {
                    case InventoryAction.ExchangeCollection:
                        var collection = inventoryObjective.Entity.AsCollection();
                        if (collection == null) return false;
                        // True when CanExchangeMore is negative, or, with extra at most 0, when
                        // CanWithdraw is negative too.
                        if (this.Player.Collections.CanExchangeMore(collection) < 0) return true;
                        if (inventoryObjective.extra <= 0 && collection.CanWithdraw(this.Player) < 0) return true;
                        return false;

                    case InventoryAction.UpgradeStorage:
                        // True only when extra is positive and the storage already reached that
                        // level.
                        if (inventoryObjective.extra > 0)
                        {
                            PlayerStorage storage = this.Player.Inventory.GetStorage(inventoryObjective.Entity.ID);
                            if (storage != null && storage.Level >= inventoryObjective.extra) return true;
                        }

                        return false;
                }

            if (task.Objective is JobObjective jobObjective)
            {
                switch (jobObjective.Action)
                {
                    case JobAction.Complete:
                        var job = jobObjective.Entity.AsJob();
                        if (job == null) return false;
                        if (job.IsRestorationJob)
                        {
                            // The pooled array is handed back before returning; a restoration job
                            // counts as settled when no player building holds it.
                            var playerBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();
                            CollectionItemTools.Mono.GetPlayerBuildingWithContractJob(job.ID, playerBuildings);
                            bool playerHasBuilding = playerBuildings.size > 0;
                            DynamicArray<PlayerBuilding>.Lazy.Return(ref playerBuildings);

                            return !playerHasBuilding;
                        }

                        break;
                }
            }

            if (task.Objective is CityObjective cityObjective)
            {
                switch (cityObjective.Action)
                {
                    case CityAction.OpenTerritory:
                        // True when the territory is already unlocked in the player's default
                        // city.
                        var country = this.player.country.GetDefaultCity();
                        return country.IsTerritoryUnlocked(cityObjective.Entity.ID);
                    default:
                        return false;
                }
            }

            return false;
        }



        public bool HasActive(int questId)
        {
            for (int i = 0; i < Active.Count; i++)
            {
                IQuestEntity quest = Active[i];
                if (quest != null && quest.ID == questId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Return codes: -1 for a null entity, 1 if already done, 0 when closed or completed here,
        /// -2 when the tasks were filled but the quest still is not complete.
        /// </summary>
        public int ForceCompleteQuest(IQuestEntity questEntity)
        {
            if (questEntity == null) return -1;

            //Already done
            if (HasDone(questEntity))
                return 1;

            QuestData quest = Player.Quests.GetPlayerQuest(questEntity, false);

            // With no record, which is also the case when the entity is not active, the ID is
            // simply marked done.
            if (quest == null)
            {
                CloseQuest(questEntity);
                return 0;
            }
            else
                return ForceCompleteQuest(quest);

        }
        public int ForceCompleteQuest(QuestData playerQuest)
        {
            if(playerQuest == null || playerQuest.QuestEntity == null) return -1;

            //Already done
            if (HasDone(playerQuest.QuestEntity))
                return 1;

            // Clearing IsNew lets ProcessCompleteQuests close the quest even with no tasks; this
            // method fills steps but does not close the quest itself.
            playerQuest.IsNew = false;
            for (int j = 0; j < playerQuest.QuestEntity.Tasks.Count; j++)
            {
                IQuestTaskEntity task = playerQuest.QuestEntity.Tasks[j] as IQuestTaskEntity;
                var entity = playerQuest.GetTask(task);
                if (entity != null)
                    entity.SetStep(entity.MaxSteps);
            }
            if (!playerQuest.IsComplete)
                return -2;
            
            return 0;
        }
    }
}
