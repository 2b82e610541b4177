/*
 * Inventory conditions: holding an item, low capacity, or an item on sale.
 */
namespace Brineria.Game
{
	public enum InventoryConditionType
	{
		HasItem,
		LowCapacity,
		HasSellingItem
	}
}
