namespace System.Reactive.Disposables {
	/// <summary>
	/// Represents a disposable resource whose underlying disposable resource can be replaced by another disposable resource, causing automatic disposal of the previous underlying disposable resource.
	/// </summary>
	public sealed class SerialDisposable : IDisposable, ICancelable {
		private IDisposable _current;
		private bool _disposed;
		private readonly object _gate = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="SerialDisposable"/> class.
		/// </summary>
		public SerialDisposable() {
		}

		/// <summary>
		/// Gets a value that indicates whether the object is disposed.
		/// </summary>
		public bool IsDisposed {
			get {
				lock (_gate) {
					return _disposed;
				}
			}
		}

		/// <summary>
		/// Gets or sets the underlying disposable.
		/// </summary>
		public IDisposable Disposable {
			get {
				// This read takes no lock, so a caller may briefly see a value that a concurrent
				// setter is replacing.
				return _current;
			}
			set {
				var shouldDispose = false;
				IDisposable old = null;
				lock (_gate) {
					// Once disposed, the new value is never stored. It is disposed right away
					// below, so nothing assigned after Dispose stays alive.
					shouldDispose = _disposed;
					if (!shouldDispose) {
						old = _current;
						_current = value;
					}
				}
				// Both Dispose calls run outside the lock, so no foreign dispose code runs while
				// _gate is held.
				if (old != null)
					old.Dispose();
				if (shouldDispose && value != null)
					value.Dispose();
			}
		}

		/// <summary>
		/// Disposes the underlying disposable as well as all future replacements.
		/// </summary>
		public void Dispose() {
			IDisposable old = null;
			lock (_gate) {
				// A second Dispose finds _disposed already set and does nothing, so the current
				// value is disposed only once.
				if (!_disposed) {
					_disposed = true;
					old = _current;
					_current = null;
				}
			}

			if (old != null)
				old.Dispose();
		}
	}
}
