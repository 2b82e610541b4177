/*
 * Concrete quest assist that only forwards its game entity to the base.
 */
namespace Brineria.Game
{
    public class DefaultQuestAssist : QuestAssist
    {
        public DefaultQuestAssist(GameEntity entity)
            : base(entity)
        {
        }
    }
}
