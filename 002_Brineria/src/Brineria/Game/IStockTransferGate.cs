/*
 * Applies a whole transfer and returns an int, with an error out parameter and a dry-run flag.
 */
namespace Brineria.Game
{
	public interface IStockTransferGate<T>
	{
		int Transfer(T transfer, out object error, bool dryRun);
	}
}
