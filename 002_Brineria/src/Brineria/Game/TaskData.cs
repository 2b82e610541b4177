/*
 * Tracks a player's step count on one quest task and emits advance or done events when the count
 * changes. The task entity is resolved lazily through the owning quest when only its ID is known.
 */
using System;
using UnityEngine.Events;

using Brineria.MVCS;

namespace Brineria.Game
{
    [Serializable]
    public abstract class TaskData
    {
        private readonly static IEventScope routes = EventScopeFactory.OfType(typeof(TaskData), "game/player/{quest_type}/task");
        public static readonly EventTemplate<TaskData> ADVANCE = (EventTemplate<TaskData>)routes.Require("/advance");
        public static readonly EventTemplate<TaskData> DONE = (EventTemplate<TaskData>)routes.Require("/done");

        [ViewField]
        public virtual int Step { get; protected set; }

        [ViewField]
        public virtual int MaxSteps
        {
            // Without a task entity the maximum is -1, so Step 0 already counts as complete.
            get { return TaskEntity != null ? TaskEntity.MaxSteps : -1; }
        }

        public int TaskEntityId { get; protected set; }
        public QuestData Quest { get; protected set; }

        private IQuestTaskEntity taskEntity;

        public IQuestTaskEntity TaskEntity
        {
            get
            {
                return taskEntity == null ? (taskEntity = Quest.GetTaskEntity(TaskEntityId)) : taskEntity;
            }
        }

        [ViewField]
        public bool IsNew { get; set; }

        [ViewField]
        public bool IsComplete
        {
            get { return Step >= MaxSteps; }
        }

        [ViewField]
        public float Progress
        {
            // Step 2 of 5 gives 0.4.
            get { return (float)Step / (float)MaxSteps; }
        }

        protected TaskData(QuestData quest, int taskEntityId)
        {
            TaskEntityId = taskEntityId;
            Quest = quest;
        }

        protected TaskData(QuestData quest, IQuestTaskEntity taskEntity)
        {
            this.taskEntity = taskEntity;
            TaskEntityId = taskEntity.ID;
            Quest = quest;
        }

        public virtual void Initialize(Player player)
        {
            IsNew = true;
        }

        /// <summary>
        /// Asks the objective for a signed step change, clamps the result to 0 through MaxSteps,
        /// emits DONE on reaching the maximum or ADVANCE otherwise, and returns the absolute
        /// change. Step 3 of 5 with +4 becomes 5 and returns 2; Step 1 with -3 becomes 0 and
        /// returns 1.
        /// </summary>
        public int Advance(Player player, IAdvanceData advanceData)
        {
            if (IsComplete)
            {
                return 0;
            }

            int old = Step;

            var advance = TaskEntity.Objective.Advance(advanceData, player, Step);
            if (advance == 0)
            {
                return 0;
            }

            Step = old + advance;

            if (Step < 0)
            {
                Step = 0;
            }
            else if (Step > MaxSteps)
            {
                Step = MaxSteps;
            }

            int delta = Step - old;
            // A change fully cancelled by clamping emits nothing.
            if (delta == 0)
            {
                return 0;
            }

            if (IsComplete)
            {
                DONE.Emit(this);
            }
            else
            {
                ADVANCE.Emit(this);
            }
            return delta > 0 ? delta : -delta;
        }

        /// <summary>
        /// Sets the step without clamping and without emitting events.
        /// </summary>
        public void SetStep(int step)
        {
            Step = step;
        }
    }
}
