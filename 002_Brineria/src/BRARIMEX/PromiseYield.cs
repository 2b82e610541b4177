/*
 * Enumerator that lets a coroutine wait on a promise: MoveNext stays true while the promise is
 * pending, and Empty, holding null, ends at once.
 */
using System.Collections;

namespace BRARIMEX
{
	public sealed class PromiseYield : IEnumerator
	{
		public static readonly PromiseYield Empty = new PromiseYield(null);

		public readonly IFuture promise;

		public PromiseYield(IFuture promise)
		{
			this.promise = promise;
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return promise != null && promise.State == PromiseState.Pending;
		}

		public void Reset() { }
	}
}
