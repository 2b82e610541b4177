/*
 * Declares the quest trigger type, with no named values.
 */
namespace Brineria.Game
{
	public enum QuestTriggerType
	{
	}
}
