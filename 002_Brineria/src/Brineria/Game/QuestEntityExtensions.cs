/*
 * Extension helpers that read quest entities: task lookups by ID or predicate, amounts of specific
 * reward types, the quest's required level, the game entities its task objectives point at, and
 * whether it belongs to an achievement. Task lookups skip list items that are not IQuestTaskEntity
 * and return null when the quest or its task list is null. Reward helpers return the count of the
 * first reward item whose entity matches, or zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.Data;
using BRARIMEX;
using CityBuilder.Buildings.Data;
namespace Brineria.Game
{
    public static class QuestEntityExtensions
    {
        /// <summary>
        /// Linear scan returning the first task with the given ID.
        /// </summary>
        public static IQuestTaskEntity GetTaskById(this IQuestEntity questEntity, int taskId)
        {
            if (questEntity == null)
            {
                return null;
            }

            var tasks = questEntity.Tasks;
            if (tasks == null)
            {
                return null;
            }

            for (int i = 0, c = tasks.Count; i < c; i++)
            {
                var task = tasks[i] as IQuestTaskEntity;
                if (task == null)
                {
                    continue;
                }

                if (task.ID == taskId)
                {
                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first task satisfying the predicate, in list order, or null.
        /// </summary>
        public static IQuestTaskEntity GetTask(this IQuestEntity questEntity, Predicate<IQuestTaskEntity> predicate)
        {
            if (questEntity == null)
            {
                return null;
            }

            var tasks = questEntity.Tasks;
            if (tasks == null)
            {
                return null;
            }

            for (int i = 0, c = tasks.Count; i < c; i++)
            {
                var task = tasks[i] as IQuestTaskEntity;
                if (task == null)
                {
                    continue;
                }

                if (predicate(task))
                {
                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs lazily as an iterator: the predicate is called only while the caller enumerates,
        /// and a null quest or task list yields nothing.
        /// </summary>
        public static IEnumerable<IQuestTaskEntity> GetTasks(this IQuestEntity questEntity, Predicate<IQuestTaskEntity> predicate)
        {
            if (questEntity != null)
            {
                var tasks = questEntity.Tasks;
                if (tasks != null)
                {
                    for (int i = 0, c = tasks.Count; i < c; i++)
                    {
                        var task = tasks[i] as IQuestTaskEntity;
                        if (task == null)
                        {
                            continue;
                        }

                        if (predicate(task))
                        {
                            yield return task;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns only the first XP item's count; further XP items are not added. A null reward
        /// list gives zero.
        /// </summary>
        public static int XPReward(this IQuestEntity questEntity)
        {
            var items = questEntity.Reward;
            if (items == null)
            {
                return 0;
            }
            for (int i = 0; i < items.Count; ++i)
            {
                var item = items[i];
                if (item.Reward.entity.Equals(GameEntity.XP))
                {
                    return item.Reward.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as XPReward, matching the coins entity.
        /// </summary>
        public static int CoinsReward(this IQuestEntity questEntity)
        {
            var items = questEntity.Reward;
            if (items == null)
            {
                return 0;
            }
            for (int i = 0; i < items.Count; ++i)
            {
                var item = items[i];
                if (item.Reward.entity.Equals(GameEntity.Coins))
                {
                    return item.Reward.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as XPReward, matching the money entity.
        /// </summary>
        public static int MoneyReward(this IQuestEntity questEntity)
        {
            var items = questEntity.Reward;
            if (items == null)
            {
                return 0;
            }
            for (int i = 0; i < items.Count; ++i)
            {
                var item = items[i];
                if (item.Reward.entity.Equals(GameEntity.Money))
                {
                    return item.Reward.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Content quests carry their level in the content ID; every other quest reads it from its
        /// player level condition. QuestEntityComparer sorts by this value.
        /// </summary>
        public static int LevelCondition(this IQuestEntity questEntity)
        {
            var quest = questEntity as ContentQuestEntity;
            if (quest != null)
            {
                return quest.ContentId.level;
            }

            var conditions = questEntity.Conditions;
            return conditions.PlayerLevelCondition();
        }

        /// <summary>
        /// Appends entries through the task overload; items that are not task entities pass null
        /// there and add nothing. The buffer is not cleared.
        /// </summary>
        public static void GetGameEntityObjectives(this IQuestEntity quest, IList<GameEntityCount> buffer)
        {
            if (quest == null)
            {
                return;
            }

            var tasks = quest.Tasks;
            for (int i = 0, count = tasks.Count; i < count; ++i)
            {
                GetGameEntityObjectives(tasks[i] as IQuestTaskEntity, buffer);
            }
        }

        /// <summary>
        /// Extracts game entity and count from IQuestTaskEntity and put it into buffer
        /// </summary>
        public static void GetGameEntityObjectives(this IQuestTaskEntity instance, IList<GameEntityCount> buffer)
        {
            if (instance == null)
            {
                return;
            }

            // Each entry pairs a target entity with the task's step count, so a task of 5 steps
            // adds a count of 5.
            var maxStep = instance.MaxSteps;
            var objective = instance.Objective;

            // Objective types are tested in order; a type matching none of the branches adds
            // nothing.
            if (objective is ConstructionObjective)
            {
                var objConstruct = objective as ConstructionObjective;
                var actionConstruct = objConstruct.Action;

                // Construction objectives report the construction entity for the objective's
                // entity ID, whatever the action.
                buffer.Add(new GameEntityCount(GameEntity.Construction(objConstruct.Entity.ID), maxStep));
            }
            else if (objective is JobObjective)
            {
                var objJob = objective as JobObjective;
                var actionJob = objJob.Action;

                var entity = objJob.Entity;

                JobEntity job;
                // A job objective reports what the job produces when that is not empty, otherwise
                // the job itself.
                if (entity.AsJob(out job))
                {
                    var production = job.GetProductionEntity();
                    if (!production.IsEmpty)
                    {
                        entity = production;
                    }
                }

                buffer.Add(new GameEntityCount(entity, maxStep));
            }
            else if (objective is InventoryObjective)
            {
                var objInventory = objective as InventoryObjective;
                var actionInventory = objInventory.Action;

                switch (actionInventory)
                {
                    case InventoryAction.UpgradeStorage:
                        // Storage upgrades report the storage's building as a construction entity,
                        // with ID 0 when no storage matches.
                        var storage = BuildingManager.GetStorage(objInventory.Entity.ID);
                        buffer.Add(new GameEntityCount(GameEntity.Construction(storage != null ? storage.BuildingEntity.ID : 0), maxStep));
                        break;
                    default:
                        buffer.Add(new GameEntityCount(objInventory.Entity, maxStep));
                        break;
                }
            }
            else if (objective is CityObjective)
            {
                var objCity = objective as CityObjective;
                var actionCity = objCity.Action;

                // City actions not listed add nothing to the buffer.
                switch (actionCity)
                {
                    case CityAction.OpenTerritory:
                        // Territory opening wraps the objective entity's ID as a territory entity.
                        buffer.Add(new GameEntityCount(GameEntity.Territory(objCity.Entity.ID), maxStep));
                        break;
                    case CityAction.VisitIsland:
                    case CityAction.CompleteVisitIsland:
                    case CityAction.SwitchTime:
                        // Island visits and time switching report the city entity with the same
                        // ID.
                        buffer.Add(new GameEntityCount(GameEntity.City(objCity.Entity.ID), maxStep));
                        break;
                    case CityAction.VisitPlayer:
                    case CityAction.CompleteVisitPlayer:
                        // Player visits build a player entity directly from the objective's entity
                        // ID.
                        buffer.Add(new GameEntityCount(new GameEntity(GameEntityType.Player, objCity.Entity.ID), maxStep));
                        break;
                }
            }
            else if (objective is CreatureObjective)
            {
                var objCreature = objective as CreatureObjective;
                var actionCreature = objCreature.Action;

                // Creature objectives report their entity as is; ProfQuestSubline's work quests
                // land here.
                buffer.Add(new GameEntityCount(objCreature.Entity, maxStep));
            }
            else if (objective is ChallengeObjective)
            {
                var objChallenge = objective as ChallengeObjective;
                var actionChallenge = objChallenge.Action;

                // Challenge objectives are reported as the void entity.
                buffer.Add(new GameEntityCount(GameEntity.Void, maxStep));
            }
            else if (objective is UIObjective)
            {
                var objUI = objective as UIObjective;
                var actionUI = objUI.Action;

                // Window openings report the void entity; the other two listed actions report the
                // objective's entity, and unlisted actions add nothing.
                switch (actionUI)
                {
                    case UIAction.OpenWindow:
                        buffer.Add(new GameEntityCount(GameEntity.Void, maxStep));
                        break;

                    case UIAction.ClickOnBuilding:
                    case UIAction.OpenVisitTraderWindow:
                        buffer.Add(new GameEntityCount(objUI.Entity, maxStep));
                        break;
                }
            }
        }

        /// <summary>
        /// Checks only the achievement flag on static quests; any other quest type gives false.
        /// </summary>
        public static bool IsAchievementQuest(this IQuestEntity questEntity)
        {
            var quest = questEntity as StaticQuestEntity;
            return quest != null && quest.IsAchievement;
        }

        /// <summary>
        /// Requires the achievement tag, then scans all achievements for one listing a quest with
        /// the same ID, returning the first found.
        /// </summary>
        public static bool IsAchievementQuest(this IQuestEntity questEntity, out AchievementEntity entity)
        {
            // Without the tag no search is made, even if an achievement lists the quest.
            if (!questEntity.HasTag(GameTags.ACHIEVEMENT_QUEST))
            {
                entity = null;
                return false;
            }

            // This is a full scan over all achievements on every call.
            var achievements = GameData.Achievements.GetEnumerator();
            while (achievements.MoveNext())
            {
                var ach = achievements.value;
                if (ach == null)
                {
                    continue;
                }

                // Only the first size entries of the quests array are live.
                for (int i = 0, c = ach.quests.size; i < c; i++)
                {
                    var qe = ach.quests.array[i];
                    if (qe.ID != questEntity.ID)
                    {
                        continue;
                    }

                    entity = ach;
                    return true;
                }
            }

            entity = null;
            return false;
        }
    }
}
