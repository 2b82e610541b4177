/*
 * Enumerator that waits on a promise with an optional limit. MoveNext stays true while the promise
 * is pending, until timeout milliseconds have passed since the first pending check. A negative
 * timeout never expires, and Reset restarts the timer.
 */
using System.Collections;

namespace BRARIMEX
{
	public sealed class PromiseYieldTimeout : IEnumerator
	{
		private NativeStopwatch _watch;

		public readonly IFuture promise;
		public readonly int timeout;

		public PromiseYieldTimeout(IFuture promise, int timeout = -1)
		{
			this.promise = promise;
			this.timeout = timeout;
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			if (promise == null) return false;
			if (promise.State != PromiseState.Pending) return false;

			if (!_watch.Active) 
				_watch = NativeStopwatch.StartNew();

			if (timeout >= 0 && _watch.Milliseconds >= timeout) 
				return false;

			return true;
		}

		public void Reset()
		{
			_watch = new NativeStopwatch();
		}
	}
}
