/*
 * Describes a quest trigger and finds one by type. GetTrigger scans the first size entries of
 * Triggers and returns the first whose type matches. It returns null when nothing matches or when
 * the source or its list is null.
 */
using Brineria.Xml;

namespace Brineria.Game
{
	public class QuestTrigger : IHaveID
	{
		public QuestTriggerType type;
		public QuestTriggerAction action;
		public int refID;

		public int ID { get; set; }
	}

	public static class QuestTriggersExtensions
	{
		public static QuestTrigger GetTrigger(this IHaveQuestTriggers withTriggers, QuestTriggerType type)
		{
			if (withTriggers == null || withTriggers.Triggers == null)
			{
				return null;
			}

			for (int i = 0; i < withTriggers.Triggers.size; i++)
			{
				var trigger = withTriggers.Triggers.array[i];
				if (type == trigger.type)
				{
					return trigger;
				}
			}

			return null;
		}
	}
}
