/*
 * A disposable reader that yields item and value pairs through Next.
 */
using System;

namespace Brineria.Game
{
	public interface IStockTransferStream<T> : IDisposable
	{
		bool Next(out T item, out int value);
	}
}
