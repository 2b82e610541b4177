/*
 * A disposable reader that yields items one at a time through Next.
 */
using System;

namespace Brineria.Game
{
	public interface ITransferStream<T> : IDisposable
	{
		bool Next(out T item);
	}
}
