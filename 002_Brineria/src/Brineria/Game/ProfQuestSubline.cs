/*
 * Offers one work quest for a professional once the player is past the tutorial level.
 * GetNextQuests scans the player's buildings for the first whose first spawned professional is in
 * CAN_USE_PROFS. CreateUseProfQuest then builds a content quest for that profession that asks a
 * matching creature to work and rewards money. GetUseProf resolves the profession item, and no
 * quest is made when its content ID already exists for the player.
 */
using System.Collections.Generic;
using UnityEngine;

using Brineria.ResourceSystem;
using Brineria.Game.Jobs;
using BRARIMEX;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class ProfQuestSubline : ContentQuestSubline
    {
        /// <summary>
        /// Profession IDs that may anchor this quest; a building's first spawned professional must
        /// be one of them.
        /// </summary>
        protected static readonly int[] CAN_USE_PROFS = {
            152,
            406,
            160,
            416
        };

        public override void GetNextQuests(List<QuestEntityHolder> buffer)
        {
            if (PlayerLevel < GameConstants.TUTORIAL_COMPLETE_LEVEL)
            {
                return;
            }

            int? questProf = null;
            var questOrderID = 2;

            var playerBuildings = Buildings;
            for (int i = 0, c = playerBuildings.Count; i < c; i++)
            {
                var building = playerBuildings[i];
                if (building == null || building.SpawnProfessionals.IsNullOrEmpty())
                {
                    continue;
                }

                var profID = building.SpawnProfessionals.GetByIndex(0);
                var canUse = System.Array.IndexOf(CAN_USE_PROFS, profID);
                if (canUse < 0)
                {
                    continue;
                }

                questProf = profID;
                // The building's index in the list becomes the quest's order ID, and lower order
                // IDs sort earlier under QuestEntityComparer.
                questOrderID = i;

                break;
            }

            var quest = CreateUseProfQuest(PlayerLevel, questProf);
            if (quest == null)
            {
                return;
            }

            quest.OrderID = questOrderID;

            buffer.Add(new QuestEntityHolder
            {
                questEntity = quest,
                orderPriority = 1
            });
        }

        private ContentQuestEntity CreateUseProfQuest(int playerLevel, int? profId = null)
        {
            var prof = GetUseProf(playerLevel, profId);
            if (prof == null)
            {
                return null;
            }

            // The match also requires profId to have a value, so when no building supplied a
            // profession this lookup yields null and no quest is made.
            var profEntity = GameData.CreatureEntities.Find(it => it.creatureClassifier.creatureSubtype == CreatureSubtype.Professional && it.creatureClassifier.identifierID == profId.GetValueOrDefault() && profId.HasValue);
            if (profEntity == null)
            {
                return null;
            }

            var action = CreatureAction.Work;
            var questID = new ContentQuestID
            {
                level = PlayerLevel,
                action = (int)action,
                id = prof.ID,
                questLine = ID
            };

            // The content ID combines level, action, profession item ID and quest line, so one
            // such quest per combination is offered.
            if (ContentQuestLine.ExistQuest(questID, Player))
            {
                return null;
            }

            var quest = new ContentQuestEntity
            {
                ContentId = questID,
                ID = questID.QuestID,
                QuestLine = QuestLine
            };

            quest.LazyConditions.Add(PlayerCondition.Level(playerLevel));

            quest.Name = string.Format("DISASTER_QUEST_COMPLETE_{0}", prof.ID);
            quest.IconPath = new AssetUri("living", "real_estate_agent");
            quest.Description = string.Format("DISASTER_QUEST_GIVER_{0}", prof.ID);

            quest.LazyReward.Add(ProbableRewardItem.Player(GameEntity.Money, 1000, true));

            var task = new ContentQuestTaskEntity(1, quest)
            {
                Objective = new CreatureObjective(profEntity, action)
            };

            quest.LazyTasks.Add(task);

            return quest;
        }

        private ItemEntity GetUseProf(int playerLevel, int? profId = null)
        {
            int[] useProfs = { 152, 160 };

            // With no profession given, the level's parity picks the fallback: level 7 gives index
            // 1, so 160.
            var profIndex = useProfs[playerLevel % useProfs.Length];
            var retProfId = profId.HasValue ? profId.Value : profIndex;

            // An explicit ID is resolved directly; the fallback is used only if the player's staff
            // already has that profession.
            var desiredProf = profId.HasValue || Player.Staff.GetProf(retProfId) != null ? GameData.GetProfessionalById(retProfId) : null;
            return desiredProf;
        }
    }
}
