/*
 * A transfer that is read as a disposable stream of items.
 */
namespace Brineria.Game
{
	public interface ITransfer<T>
	{
		void GetStream(out ITransferStream<T> stream);
	}
}
