/*
 * Player-side record of a content quest, keyed by ContentQuestID so it can exist with or without
 * the generated ContentQuestEntity; ContentPlayerTask is its task record.
 */
using System;
using BRARIMEX;

namespace Brineria.Game {
	public class ContentPlayerQuest : QuestData {
		protected readonly ContentQuestEntity contentQuestEntity;
		protected System.Collections.Generic.List<ContentPlayerTask> tasks;

		public ContentPlayerQuest(ContentQuestEntity questEntity) : base(questEntity) {
			contentQuestEntity = questEntity;
			QuestEntityId = contentQuestEntity.ContentId;
		}

		/// <summary>
		/// Builds a quest from an ID alone; ContentQuestLine.GetNextQuests looks only at quests
		/// whose QuestEntity is null when finding its lowest active level.
		/// </summary>
		public ContentPlayerQuest(ContentQuestID questEntityId) {
			QuestEntityId = questEntityId;
		}

		public ContentQuestID QuestEntityId { get; protected set; }

		/// <summary>
		/// Accepts the same instance, or any ContentQuestEntity whose ContentId equals this quest's
		/// ID, so a regenerated entity still matches.
		/// </summary>
		public override bool ValidateQuestEntity(IQuestEntity entity) {
			if (ReferenceEquals(QuestEntity, entity)) {
				return true;
			}
			var contentEntity = entity as ContentQuestEntity;
			return contentEntity != null && contentEntity.ContentId.Equals(QuestEntityId);
		}

		/// <summary>
		/// Tasks owned by another quest entity instance give null.
		/// </summary>
		protected override TaskData CreateTask(IQuestTaskEntity taskEntity) {
			if (!ReferenceEquals(taskEntity.QuestEntity, QuestEntity))
				return null;
			return new ContentPlayerTask(this, taskEntity.ID);
		}
	}

	public class ContentPlayerTask : TaskData {
		public ContentPlayerTask(ContentPlayerQuest quest, int taskEntityId) : base(quest, taskEntityId) { }
		public ContentPlayerTask(ContentPlayerQuest quest, ContentQuestTaskEntity taskEntity) : base(quest, taskEntity) { }
	}
}
