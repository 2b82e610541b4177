namespace Brineria.Game
{
	/// <summary>
	/// What an item's drop adds to the drop of its original item.
	/// </summary>
	public struct ItemDropDelta
	{
		public int originalItemId;
		public bool hasLootInfoId;
		public int itemDelta;
	}
}
