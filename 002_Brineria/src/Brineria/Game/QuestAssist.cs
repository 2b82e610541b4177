/*
 * Holds a game entity and an optional tag set, exposed through IHaveTags.
 */
namespace Brineria.Game
{
    public class QuestAssist : IHaveTags
    {
        public QuestAssist()
        {
        }
        public QuestAssist(GameEntity entity)
        {
            Entity = entity;
        }
        /// <summary>
        /// Tags returns this field as is, so it is null until assigned.
        /// </summary>
        public ObjectWithTags tags;

        public GameEntity Entity { get; set; }

        public IObjectWithTags Tags { get { return tags; } }
    }
}
