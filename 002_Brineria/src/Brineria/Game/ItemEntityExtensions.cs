/*
 * Looks up an item by its ID; when the item exists and has a positive original item ID, returns
 * that ID with the item's drop delta and hasLootInfoId set, otherwise an all-default delta.
 */
namespace Brineria.Game
{
	public static class ItemEntityExtensions
	{
		public static ItemDropDelta GetOriginalItemDropDelta(int itemID)
		{
			var item = GameData.Items.GetByID(itemID);
			if (item == null || item.originalItemID <= 0)
			{
				return new ItemDropDelta();
			}

			return new ItemDropDelta { originalItemId = item.originalItemID, hasLootInfoId = true, itemDelta = item.dropDelta };
		}
	}
}
