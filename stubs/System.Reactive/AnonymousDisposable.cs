// Stand-in for Reactive Extensions (System.Reactive), whose AnonymousDisposable is not public.
using System.Threading;

namespace System.Reactive.Disposables
{
	internal sealed class AnonymousDisposable : ICancelable
	{
		private Action dispose;

		public AnonymousDisposable(Action dispose)
		{
			this.dispose = dispose;
		}

		public bool IsDisposed
		{
			get { return Volatile.Read(ref dispose) == null; }
		}

		public void Dispose()
		{
			Interlocked.Exchange(ref dispose, null)?.Invoke();
		}
	}
}
