/*
 * Task entity for content quests, with or without an owning quest entity.
 */
namespace Brineria.Game {
	public class ContentQuestTaskEntity : QuestTaskEntityBase {

		public ContentQuestTaskEntity(int id, ContentQuestEntity questEntity) : base(id, questEntity) { }

		public ContentQuestTaskEntity(int id) : base(id: id) { }
	}
}
