/*
 * Adds game trigger entities to the caller's array and returns a bool.
 */
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public interface ITriggerable
	{
		bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers);
	}
}
