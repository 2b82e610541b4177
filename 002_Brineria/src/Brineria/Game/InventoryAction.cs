/*
 * Names the inventory actions: moving items and recipes, chest steps, production, upgrading and
 * resizing storage, and opening the inventory windows.
 */
namespace Brineria.Game
{
	public enum InventoryAction
	{
		DepositItem,
		WithdrawItem,
		DepositRecipe,
		SaleEntity,
		LaunchChest,
		OpenChest,
		CollectChestReward,
		OpenMauiChest,
		ExchangeCollection,
		CollectWorldTradeItem,
		ProduceCrop,
		ProduceItem,
		UpgradeStorage,
		HaveItem,
		OpenStore,
		ResourceStorage,
		ProductStorage,
		ResizeProductStorage,
		ResizeRawStorage,
		CollectionUI,
		TaskUI,
		CookBook
	}
}
