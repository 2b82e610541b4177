/*
 * Immutable pair that bundles a player inventory with a stock transfer for a resource purchase.
 */
namespace Brineria.Game.Actions
{
	public struct BuyResourcesAction
	{
		public readonly PlayerInventory inventory;
		public readonly GameStockTransfer transfer;

		public BuyResourcesAction(PlayerInventory inventory, GameStockTransfer transfer)
		{
			this.inventory = inventory;
			this.transfer = transfer;
		}
	}
}
