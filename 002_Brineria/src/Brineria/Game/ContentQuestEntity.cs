/*
 * ContentQuestID is the value key of a generated quest, compared field by field.
 * ContentQuestEntity is the dynamic quest definition whose task list is created on first use.
 */
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game {
	public struct ContentQuestID : System.IEquatable<ContentQuestID> {
		public int level;
		public int action;
		public int id;
		public int questLine;

		public bool Equals(ContentQuestID other) {
			return id == other.id &&
				   action == other.action &&
				   level == other.level &&
				   questLine == other.questLine;
		}
		/// <summary>
		/// QuestID is this struct's GetHashCode result and becomes the entity's ID in
		/// ConstructionQuestEntity.
		/// </summary>
		public int QuestID {
			get {
				return GetHashCode();
			}
		}
	}

	public class ContentQuestEntity : QuestEntityBase {
		protected List<ContentQuestTaskEntity> tasks;

		public ContentQuestEntity() {
			IsDynamic = true;
		}

		public ContentQuestID ContentId { get; set; }

		/// <summary>
		/// Tasks and LazyTasks both create the list on first access and then return that same list.
		/// </summary>
		public List<ContentQuestTaskEntity> LazyTasks {
			get { return tasks ?? CreateTasks(); }
		}

		public override IList Tasks {
			get { return LazyTasks; }
		}

		public override QuestData CreatePlayerQuest(Player player) {
			return new ContentPlayerQuest(this);
		}

		protected virtual List<ContentQuestTaskEntity> CreateTasks() {
			return tasks = new List<ContentQuestTaskEntity>();
		}
	}
}
