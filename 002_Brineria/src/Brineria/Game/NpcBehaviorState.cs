/*
 * Lists the behavior states an NPC can be in.
 */
namespace Brineria.Game
{
	public enum NpcBehaviorState
	{
		None,
		Autonomous,
		Flow,
		FakeFlow,
		Driving,
		Dragged,
		CustomAction,
		Construction
	}
}
