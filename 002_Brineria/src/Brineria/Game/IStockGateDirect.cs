/*
 * Transfers an explicit quantity of an item, with an error out parameter and a dry-run flag.
 */
namespace Brineria.Game
{
	public interface IStockGateDirect<T>
	{
		bool Transfer(T item, int quantity, TransferOptions options, out object error, bool dryRun);
	}
}
