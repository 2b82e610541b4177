/*
 * Tokenizes a task by first tokenizing its quest, then adding the task id, step, maximum steps,
 * task data and its position within the quest's task list.
 */
using Brineria.MVCS.Routing;
using System;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class TaskDataTokenizer : Tokenizer<TaskData>
    {
        public override void Tokenize(ITokenizationContext context, TaskData value, IRouteValues tokens)
        {
            QuestData quest = value.Quest;
            var tasks = quest.GetTasks();
            // The index comes from looking this task up in its own quest's task list.
            int index = tasks.IndexOf(value);

            IQuestTaskEntity task = value.TaskEntity;

            context.Tokenize(quest, tokens);
            tokens[GameTokens.TASK_ID] = task.ID;
            tokens[GameTokens.TASK_STEP] = value.Step;
            tokens[GameTokens.TASK_INDEX] = index;
            tokens[GameTokens.TASK_MAX_STEPS] = value.MaxSteps;
            tokens[GameTokens.TASK_DATA] = GameTokens.GetTaskData(value);
        }
    }
}
