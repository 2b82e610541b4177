/*
 * Contract for objects that expose a dynamic array of entity counts as their visible reward.
 */
using BRARIMEX.Collections;


namespace Brineria.Game
{
	public interface IHaveVisibleReward
	{
		DynamicArray<GameEntityCount> VisibleReward { get; }
	}
}
