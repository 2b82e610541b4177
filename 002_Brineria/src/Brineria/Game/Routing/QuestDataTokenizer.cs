/*
 * Adds a quest's id and type to the route tokens and, for achievement quests, the active player's
 * level for that achievement and data from the quest's first task.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class QuestDataTokenizer : Tokenizer<QuestData>
    {
        public override void Tokenize(ITokenizationContext context, QuestData value, IRouteValues tokens)
        {
            var quest = value.QuestEntity;
            // Without a quest entity nothing is written.
            if (quest == null) { return; }

            tokens[GameTokens.QUEST_ID] = quest.ID;
            tokens[GameTokens.QUEST_TYPE] = GameTokens.GetQuestType(value);

            AchievementEntity achievement;

            if (value.QuestEntity.IsAchievementQuest(out achievement))
            {
                tokens[GameTokens.ACHIEVEMENT_LEVEL] = GameService.ActivePlayer.achievements.GetLevel(achievement);

                // The loop stops after the first task, so a quest with no tasks sets no
                // achievement name.
                foreach (IQuestTaskEntity task in quest.Tasks)
                {
                    tokens[GameTokens.ACHIEVEMENT_NAME] = GameTokens.GetTaskData(task);
                    break;
                }
            }
        }
    }
}
