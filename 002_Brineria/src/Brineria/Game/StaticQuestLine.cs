/*
 * Offers the quest entities of a repository to a player, subject to a minimum level. It also
 * re-attaches player quests that were restored with only an entity ID. Quests it adds are linked
 * to a shared IQuestLine object. That object is a StaticQuestLineMock by default, and it supplies
 * this line's ID and Priority.
 */
namespace Brineria.Game
{
    using System.Collections.Generic;
    using BRARIMEX;
    using BRARIMEX.Data;
    using BRARIMEX.Data.Runtime;
    public class StaticQuestLine : IQuestLine
    {
        protected RuntimeKeyRepository<int, IQuestEntity> allQuests = default(RuntimeKeyRepository<int, IQuestEntity>);

        public StaticQuestLine()
        {
            
        }

        public IQuestLine SharedStaticQuestLine = new StaticQuestLineMock();

        public int ID
        {
            get { return SharedStaticQuestLine.ID; }
        }
        /// <summary>
        /// Returns the shared line's ID, as ID does, so the default mock gives 1 for both.
        /// </summary>
        public int Priority { get { return SharedStaticQuestLine.ID; } }
        public RuntimeKeyRepository<int, IQuestEntity> AllQuests { get { return this.allQuests; } set { this.allQuests = value; } }
        public int MinLevel { get; set; }

        /// <summary>
        /// Does nothing when no repository is set or the player is below MinLevel. First pass: each
        /// StaticQuestEntity in the repository that Satisfy accepts and that is not yet in the list
        /// from player.Quests.QuestsEntities gets the shared quest line and is appended to that
        /// list. Second pass: each StaticPlayerQuest with no bound entity is matched by
        /// QuestEntityId against the repository. The match is appended if missing, and then
        /// GetPlayerQuest is called for it.
        /// </summary>
        public void GetNextQuests(Player player)
        {
            if (allQuests == null)
                return;

            if (player.Level < MinLevel)
                return;

            List<IQuestEntity> activeQuests = player.Quests.QuestsEntities;
            foreach (var item in allQuests)
            {
                StaticQuestEntity staticQuest = item as StaticQuestEntity;
                if (staticQuest == null) continue;
                if (!staticQuest.Satisfy(player)) continue;
                if (activeQuests.Contains(staticQuest)) continue;

                staticQuest.QuestLine = this.SharedStaticQuestLine;
                activeQuests.Add(staticQuest);
            }

            List<QuestData> playerQuests = player.Quests.ActivePlayerQuests;
            for (int i = 0; i < playerQuests.Count; i++)
            {
                StaticPlayerQuest playerQuest = playerQuests[i] as StaticPlayerQuest;
                if (playerQuest == null) continue;
                // Only quests built from an ID alone are handled here; quests that already have an
                // entity are skipped.
                if (playerQuest.QuestEntity != null) continue;
                IQuestEntity questEntity;
                if (!allQuests.TryGetValue(playerQuest.QuestEntityId, out questEntity)) continue;
                if (activeQuests.Contains(questEntity)) continue;

                // Fills in the default assist only when none is set, so an existing assist is
                // kept.
                if (questEntity.Assist == null)
                    questEntity.Assist = questEntity.DefaultQuestAssist();

                activeQuests.Add(questEntity);
                player.Quests.GetPlayerQuest(questEntity, true);
            }
        }

        public void ClearCaches()
        {
            
        }
    }

    /// <summary>
    /// Fixed IQuestLine with ID and Priority both equal to 1. Its GetNextQuests and ClearCaches
    /// throw, so it can only be used for its ID and Priority.
    /// </summary>
    class StaticQuestLineMock : IQuestLine
    {
        public int ID
        {
            get { return 1; }
        }

        public int Priority
        {
            get { return ID; }
        }

        public void GetNextQuests(Player player)
        {
            throw new System.NotImplementedException();
        }

        public void ClearCaches()
        {
            throw new System.NotImplementedException();
        }
    }
}
