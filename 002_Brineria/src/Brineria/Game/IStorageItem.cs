/*
 * Marks an item that exposes an integer storage ID.
 */
namespace Brineria.Game
{
	public interface IStorageItem
	{
		int StorageID { get; }
	}
}
