using System;

namespace System.Reactive.Disposables {

	// Used if Empty is accessed.
	// DefaultDisposable.Instance.Dispose() does nothing.
	internal sealed class DefaultDisposable : IDisposable
	{
		private DefaultDisposable()
		{
			// prevents new DefaultDisposable();
		}

		/// <summary>
		/// The constructor is private, so this one shared instance is the only object that Empty
		/// ever hands out.
		/// </summary>
		public readonly static DefaultDisposable Instance = new DefaultDisposable();

		public void Dispose()
		{
			// no op
		}
	}
}
