/*
 * Player-side state for a static quest, keyed by the quest entity's ID. It can be made with the
 * entity, or with only the ID; in the latter case StaticQuestLine finds the entity later. It
 * creates tasks only for task entities of its own quest.
 */
namespace Brineria.Game
{
    using Brineria.Data;    
    public class StaticPlayerQuest : QuestData, ITableEntity<int>
    {
        protected int questID = default(int);
        public StaticPlayerQuest(StaticQuestEntity staticQuestEntity) : base(staticQuestEntity)
        {
            // PrimaryKey and QuestEntityId both read questID, so the table key is the quest
            // entity's ID.
            this.QuestEntityId = staticQuestEntity.ID;
        }
        /// <summary>
        /// Leaves the base quest without an entity, which is the state StaticQuestLine looks for
        /// (QuestEntity null) when it restores quests by ID.
        /// </summary>
        public StaticPlayerQuest(int staticQuestEntityId)
        {
            this.QuestEntityId = staticQuestEntityId;
        }
        public int QuestEntityId { get { return this.questID; } protected set { this.questID = value; } }
        public int PrimaryKey { get { return this.questID; } }
        /// <summary>
        /// Accepts the exact bound entity, or any StaticQuestEntity with the same ID. A quest made
        /// from an ID alone can therefore validate against its entity once that entity is loaded.
        /// </summary>
        public override bool ValidateQuestEntity(IQuestEntity entity)
        {
            if (QuestEntity == entity) return true;
            StaticQuestEntity staticQuest = entity as StaticQuestEntity;
            return staticQuest != null && staticQuest.ID == this.QuestEntityId;
        }
        protected override TaskData CreateTask(IQuestTaskEntity taskEntity)
        {
            // Returns null for a task entity that belongs to another quest, so no foreign task is
            // attached.
            if (taskEntity.QuestEntity != QuestEntity) return null;
            return new StaticPlayerQuestTask(this, taskEntity.ID);
        }
    }
}
