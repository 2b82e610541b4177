/*
 * Builds route tokens for a challenge event from up to three optional parts: the challenge itself,
 * which is delegated to the context; the quest's task together with the job trade it targets; and
 * a single item count. Each part is skipped when it is absent, so only the keys the event actually
 * carries are written. The private helpers resolve quest to task and task to job, and each returns
 * null at any missing link.
 */
using System;

using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Collections;

using Brineria.Game.Jobs;

namespace Brineria.Game.Routing
{
    public class PlayerChallengeEventTokenizer : Tokenizer<PlayerChallengeEvent>
    {
        public PlayerChallengeEventTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerChallengeEvent value, IRouteValues tokens)
        {
            PlayerChallenge challenge = value.challenge;
            if (challenge != null)
            {
                context.Tokenize(challenge, tokens);
            }

            PlayerChallengeTask playerTask = value.quest;
            if (playerTask != null)
	        {
                // GetTask returns null when the quest has no entity or no tasks, which skips every
                // task and trade token below.
                TaskData task = GetTask(playerTask.quest);
                if(task != null)
                {
                    tokens[GameTokens.CHALLENGE_TASK] = new PackValue(GameTokens.GetTaskData(task));
                    JobEntity trade = GetTaskTrade(task);
                    if(trade != null)
	                {
                        // The trade type joins the challenge type name with a one-based step, so
                        // CurrentStep 2 gives "<type>_3". Without a challenge this key is left
                        // out, but the two item tokens are still written.
                        if (challenge != null)
                        {
                            tokens[GameTokens.CHALLENGE_TRADE_TYPE] = new PackValue(
                                string.Format("{0}_{1}", GameTokens.GetChallengeType(challenge.Type), challenge.CurrentStep + 1));
                        }
                        tokens[GameTokens.CHALLENGE_TRADE_ITEM_NAMES] = new PackValue(GameTokenFormat.NameOnly.FormatPrice(trade));
                        // The full trade token is the difficulty and the full price text joined by
                        // "|".
                        tokens[GameTokens.CHALLENGE_TRADE_ITEM_FULL] = new PackValue(
                            string.Format("{0}|{1}", GetTradeDifficulty(trade), GameTokenFormat.Full.FormatPrice(trade)));
	                }
                }
	        }
            GameEntityCount itemToken = value.item;
            if (!itemToken.IsVoid)
            {
                // The formatter takes a collection, so the single item is placed in a DynamicArray
                // obtained from Get and disposed by the using block.
                using (DynamicArray<GameEntityCount> item = DynamicArray<GameEntityCount>.Get())
                {
                    item.Add(itemToken);
                    tokens[GameTokens.CHALLANGE_ITEM] = new PackValue(GameTokenFormat.Full.Format(item));
                }
            }
        }

        private JobEntityDifficulty GetTradeDifficulty(JobEntity trade)
        {
            // A trade with no difficulty is reported as Normal, so this token never carries None.
            return trade.difficulty == JobEntityDifficulty.None ? JobEntityDifficulty.Normal : trade.difficulty;
        }

        private JobEntity GetTaskTrade(TaskData task)
        {
            // Only tasks whose objective is a JobObjective have a trade, and any other objective
            // type yields null.
            JobObjective jobObjective = task.TaskEntity.Objective as JobObjective;
            if (jobObjective != null)
            {
                return jobObjective.Entity.AsJob();
            }
            return null;
        }

        private TaskData GetTask(QuestData questData)
        {
            IQuestEntity entity = questData.QuestEntity;
            if (entity != null)
            {
                // The loop returns on its first element, so only the first entry of Tasks is
                // looked up.
                foreach (object obj in entity.Tasks)
                {
                    IQuestTaskEntity taskEntity = obj as IQuestTaskEntity;
                    return questData.GetTask(taskEntity, true);
                }
            }
            return null;
        }
    }
}
