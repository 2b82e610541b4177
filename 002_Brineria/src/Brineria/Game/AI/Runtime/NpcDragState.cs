/*
 * Three drag states: not dragged, being dragged, or dropped.
 */
namespace Brineria.Game.AI.Runtime
{
	public enum NpcDragState
	{
		None,
		Drag,
		Drop
	}
}
