/*
 * Declares the quest trigger action type, with no named values.
 */
namespace Brineria.Game
{
	public enum QuestTriggerAction
	{
	}
}
