/*
 * One task of a quest, with its objective and its maximum step count.
 */
namespace Brineria.Game
{
	public interface IQuestTaskEntity
	{
		int ID { get; }
		IQuestEntity QuestEntity { get; }
		AdvanceableBase Objective { get; }
		int MaxSteps { get; }
	}
}
