namespace Brineria.Game.UI.uGUI.Windows
{
	/// <summary>
	/// Ids of the player's storages, as items name them in their storage id.
	/// </summary>
	public static class StorageType
	{
		public const int Pets = 0;
		public const int ResourceStorage = 1;
		public const int FishStorage = 2;
		public const int ChestStorage = 3;
		public const int Buildings = 4;

		public const int resources = ResourceStorage;
		public const int product = FishStorage;
	}
}
