/*
 * Exposes a type's event triggers as a DynamicArray.
 */
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public interface IHaveEventTriggers
	{
		DynamicArray<EventTrigger> EventTriggers { get; }
	}
}
