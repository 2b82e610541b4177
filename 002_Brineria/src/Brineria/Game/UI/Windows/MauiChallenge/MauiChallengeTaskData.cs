/*
 * Holds one task row of the Maui challenge window: quest task, challenge task, objective text,
 * icon, requirement and rewards. Instances come from a factory registered in the static
 * constructor and are reset with Clear for reuse. GetState derives the row's state from the
 * challenge task and the quest task.
 */
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
    public class MauiChallengeTaskData
    {
        public enum TaskState
        {
            Progress,
            Skipped,
            Done
        }

        public readonly DynamicArray<GameEntityCount> rewards;
        public TaskData task;

        public PlayerChallengeTask challengeTask;
        public bool complete;
        public string objective;
        public AssetUri icon;
        public RequireEntityData requirement;

        public MauiChallengeTaskData()
        {
            rewards = new DynamicArray<GameEntityCount>();
        }

        static MauiChallengeTaskData()
        {
            Factory.Initialize(typeof (MauiChallengeTaskData), () => new MauiChallengeTaskData());
        }

        public void Clear()
        {
            complete = false;
            objective = null;
            icon = default(AssetUri);
            requirement = default(RequireEntityData);
            rewards.Clear();
            task = null;
            challengeTask = null;
        }

        /// <summary>
        /// Needs challengeTask and task to be set, as FillTaskView does; after Clear both are null.
        /// A skip timer not finished by boosting is checked first, so such a task reads Skipped
        /// even if its quest task is complete.
        /// </summary>
        public TaskState GetState()
        {
            if (challengeTask.SkipTimer != null && !challengeTask.SkipTimer.FinishedByBoosting)
                return TaskState.Skipped;

            if (task.IsComplete)
                return TaskState.Done;

            return TaskState.Progress;
        }
    }
}
