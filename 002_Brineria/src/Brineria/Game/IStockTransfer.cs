/*
 * A stock transfer that has options and is read as a stream of item and value pairs.
 */
namespace Brineria.Game
{
	public interface IStockTransfer<T>
	{
		TransferOptions Options { get; }
		void GetStream(out IStockTransferStream<T> stream);
	}
}
