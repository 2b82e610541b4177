/*
 * Quest states a condition can check: active or complete.
 */
namespace Brineria.Game
{
	public enum QuestConditionType
	{
		Active,
		Complete
	}
}
