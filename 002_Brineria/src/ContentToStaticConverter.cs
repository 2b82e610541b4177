/*
 * Copies a generated content quest into a static quest entity, with skip prices set to 0 on the
 * quest and on each task.
 */
using Brineria.Game;

class ContentToStaticConverter {
	public StaticQuestEntity Convert(ContentQuestEntity quest) {
		var entity = new StaticQuestEntity {
			ID = quest.ID,
			Name = quest.Name,
			Description = quest.Description,
			IconPath = quest.IconPath,
			OrderID = quest.OrderID,
			SkipPrice = 0,
			Reward = quest.Reward,
			Conditions = quest.Conditions
		};
		// Each copied task points at the new static entity.
		foreach (ContentQuestTaskEntity c in quest.Tasks) {
			var task = new StaticQuestTaskEntity(id: c.ID) {
				SkipPrice = 0,
				MaxSteps = c.MaxSteps,
				Objective = c.Objective,
				QuestEntity = entity
			};
			entity.LazyStaticQuestTasks.Add(task);
		}
		return entity;
	}
}
