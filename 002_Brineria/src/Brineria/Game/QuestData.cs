/*
 * Tracks a player's progress through one quest entity by pairing each of its task entities with a
 * TaskData that the subclass's CreateTask makes on demand. View properties derive counts and
 * progress from that TaskData list. Operations look up or create task data, and the server side
 * initializes tasks, advances them together and builds the reward list. GetTask with safe set is
 * where new TaskData is created and appended, so lookups, NextTask and InitializeTasks all grow
 * the list lazily.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Brineria.MVCS;

namespace Brineria.Game
{
    [Serializable]
    public abstract class QuestData
    {
        /// <summary>
        /// Progress thresholds at one, two and three thirds that Advance checks for crossings.
        /// </summary>
        public static float[] THIRD = new float[] { 1f / 3, 2f / 3, 1f };

        [ViewField]
        public IQuestEntity QuestEntity { get; set; }

        public abstract bool ValidateQuestEntity(IQuestEntity entity);

        #region view API

        [ViewField]
        public bool IsValid
        {
            get { return QuestEntity != null; }
        }

        [ViewField] protected List<TaskData> Tasks { get; set; }

        /// <summary>
        /// Counts task entities on the quest, not TaskData entries, so it can exceed the list size
        /// before all task data is created.
        /// </summary>
        public int TasksCount
        {
            get
            {
                var tasks = QuestEntity != null ? QuestEntity.Tasks : null;
                return tasks == null ? 0 : tasks.Count;
            }
        }

        [ViewField]
        public int CompleteTasksCount
        {
            get
            {
                var count = 0;
                for (int i = 0; i < Tasks.Count; ++i)
                {
                    var task = Tasks[i];
                    if (task == null)
                    {
                        continue;
                    }

                    if (!task.IsComplete)
                    {
                        continue;
                    }

                    ++count;
                }
                return count;
            }
        }

        [ViewField]
        public float TasksProgress
        {
            get
            {
                // Treats a quest with no tasks as fully done; 2 of 3 complete gives about 0.667.
                var count = TasksCount;
                return count == 0 ? 1 : CompleteTasksCount / (float)count;
            }
        }

        [ViewField]
        public float Progress
        {
            get
            {
                if (Tasks == null)
                {
                    return 0;
                }

                // Sums each TaskData's progress but divides by the entity task count, so tasks
                // with no data yet count as zero: 3 tasks with one at 0.5 give 0.5 / 3.
                int count = TasksCount;
                if (count == 0)
                {
                    return 1;
                }

                float progress = 0;
                for (var i = 0; i < Tasks.Count; ++i)
                {
                    var task = Tasks[i];
                    if (task == null)
                    {
                        continue;
                    }

                    progress += task.Progress;
                }

                return progress / count;
            }
        }

        [ViewField]
        public bool IsComplete
        {
            // True once completed TaskData entries reach the entity task count; a quest with no
            // tasks is complete.
            get { return CompleteTasksCount >= TasksCount; }
        }

        public bool IsNew { get; set; }
        #endregion

        #region operations

        /// <summary>
        /// The lookup may create and append task data as a side effect, since safe is passed as
        /// true.
        /// </summary>
        public bool HasCompleteTask(int taskEntityId)
        {
            var taskData = GetTask(taskEntityId, true);
            return taskData != null && taskData.IsComplete;
        }

        public bool HasCompleteTask(IQuestTaskEntity taskEntity)
        {
            var taskData = GetTask(taskEntity, true);
            return taskData != null && taskData.IsComplete;
        }

        public TaskData GetTask(IQuestTaskEntity taskEntity, bool safe = true)
        {
            if (taskEntity == null)
            {
                return null;
            }

            TaskData result = null;
            for (int i = 0; i < Tasks.Count; ++i)
            {
                var task = Tasks[i];
                if (task == null)
                {
                    continue;
                }

                // Matches by reference to the task entity, not by ID.
                if ((object) task.TaskEntity == taskEntity)
                {
                    return task;
                }
            }

            // With safe set, a missing entry is made by CreateTask and appended so later lookups
            // find it; otherwise null is returned.
            if (safe)
            {
                result = CreateTask(taskEntity);
                if (result != null)
                {
                    Tasks.Add(result);
                }
            }

            return result;
        }

        public TaskData GetTask(int taskEntityId, bool safe = true)
        {
            var entity = QuestEntity != null ? QuestEntity.GetTaskById(taskEntityId) : null;
            return GetTask(entity, safe);
        }


        public IQuestTaskEntity GetTaskEntity(int taskEntityId)
        {
            return QuestEntity != null ? QuestEntity.GetTaskById(taskEntityId) : null;
        }

        public void AddTask(TaskData task)
        {
            Tasks.Add(task);
        }

        /// <summary>
        /// Returns the first incomplete task in the entity's task order, creating task data along
        /// the way; null when all are complete or there is no entity.
        /// </summary>
        public TaskData NextTask()
        {
            if (QuestEntity == null)
            {
                return null;
            }

            var tasksEntities = QuestEntity.Tasks;
            for (var i = 0; i < tasksEntities.Count; i++)
            {
                var task = tasksEntities[i] as IQuestTaskEntity;
                if (task == null)
                {
                    continue;
                }

                var data = GetTask(task);
                if (data == null || data.IsComplete)
                {
                    continue;
                }

                return data;
            }

            return null;
        }

        public List<TaskData> GetTasks()
        {
            return Tasks;
        }

        #endregion operations

        #region server API

        public virtual void Initialize(Player player)
        {
            InitializeTasks(player);
        }

        /// <summary>
        /// Requires QuestEntity to be set; creates data for every task entity through GetTask
        /// before calling its Initialize.
        /// </summary>
        protected void InitializeTasks(Player player)
        {
            var tasks = QuestEntity.Tasks;
            if (tasks == null)
            {
                Debug.LogError("Task is empty " + this.QuestEntity);
                return;
            }

            for (var i = 0; i < tasks.Count; i++)
            {
                var taskEntity = tasks[i] as IQuestTaskEntity;
                if (taskEntity == null)
                {
                    continue;
                }

                var task = GetTask(taskEntity);
                task.Initialize(player);
            }
        }

        /// <summary>
        /// Advances only incomplete tasks and returns the sum of their absolute step changes.
        /// </summary>
        public int Advance(Player player, IAdvanceData advanceData)
        {
            var tasksList = Tasks;
            int delta = 0;
            float lastProgress = Progress;
            for (int i = 0, c = tasksList.Count; i < c; i++)
            {
                var task = tasksList[i];
                if (task == null)
                {
                    continue;
                }
                if (task.IsComplete)
                {
                    continue;
                }
                delta += task.Advance(player, advanceData);
            }
            float progress = Progress;
            // Emits ADVANCE_THIRD at most once per call, for the lowest threshold crossed:
            // progress going from 0.3 to 0.7 crosses 1/3 and 2/3 but emits one event.
            for (int i = 0; i < THIRD.Length; i++)
            {
                float third = THIRD[i];
                if (lastProgress < third && progress >= third)
                {
                    PlayerQuestEvent.ADVANCE_THIRD.Emit(new PlayerQuestEvent { player = player, quest = this });
                    break;
                }
            }

            return delta;
        }

        /// <summary>
        /// Copies each reward item's delivery into a new list; the list is empty when the quest has
        /// no rewards.
        /// </summary>
        public virtual IList<GameEntityTransfer> CalculateReward(Player player)
        {
            var result = new List<GameEntityTransfer>();

            var list = QuestEntity.Reward;
            if (list == null)
            {
                return result;
            }

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                result.Add(item.delivery);
            }

            return result;
        }

        #endregion server API

        protected QuestData(IQuestEntity questEntity) : this()
        {
            QuestEntity = questEntity;
        }

        /// <summary>
        /// Every instance starts with an empty task list and is flagged as new.
        /// </summary>
        protected QuestData()
        {
            Tasks = new List<TaskData>();
            IsNew = true;
        }

        /// <summary>
        /// Allocates memory for task
        /// </summary>
        protected abstract TaskData CreateTask(IQuestTaskEntity taskEntity);
    }
}
