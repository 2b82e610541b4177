/*
 * Base for quest sources that ContentQuestLine configures per level and then asks for candidate
 * quests.
 */
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;

namespace Brineria.Game {
	public abstract class ContentQuestSubline {

		protected ContentQuestSubline() { }

		public abstract void GetNextQuests(List<QuestEntityHolder> buffer);

		public List<BuildingEntity> Buildings { get; set; }
		public Player Player { get; set; }
		public int PlayerLevel { get; set; }
		public IQuestLine QuestLine { get; set; }
		public ushort Order { get; set; }

		public int ID {
			get { return QuestLine.ID << 16 | Order; }
		}
	}
}
