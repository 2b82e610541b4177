namespace Brineria.Game
{
	/// <summary>
	/// How an NPC is being dragged: by the pointer, or picked up.
	/// </summary>
	public enum NpcDragType
	{
		None,
		PointerDrag,
		PickUp
	}
}
