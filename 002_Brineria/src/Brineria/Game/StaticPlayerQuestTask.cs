/*
 * Player-side task of a StaticPlayerQuest, made from a task entity ID or from the task entity
 * itself.
 */
namespace Brineria.Game
{
    public class StaticPlayerQuestTask : TaskData
    {
        public StaticPlayerQuestTask(StaticPlayerQuest quest, int taskEntityId) : base(quest, taskEntityId) { }
        public StaticPlayerQuestTask(StaticPlayerQuest quest, StaticQuestTaskEntity staticQuestTaskEntity) : base(quest, staticQuestTaskEntity) { }       
    }
}
