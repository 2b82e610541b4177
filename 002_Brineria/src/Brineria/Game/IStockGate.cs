/*
 * Transfers one item by transfer type and options, with an error out parameter and a dry-run flag.
 */
namespace Brineria.Game
{
	public interface IStockGate<T>
	{
		bool Transfer(T item, TransferType transferType, TransferOptions options, out object error, bool dryRun);
	}
}
