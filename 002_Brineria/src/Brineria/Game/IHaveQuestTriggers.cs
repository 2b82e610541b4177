/*
 * Exposes a type's quest triggers as a DynamicArray.
 */
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public interface IHaveQuestTriggers
	{
		DynamicArray<QuestTrigger> Triggers { get; }
	}
}
