using System;

namespace Brineria.UI
{
	/// <summary>
	/// Base of the plain UI objects; disposing runs Dispose(true) once.
	/// </summary>
	public class UIObject : IDisposable
	{
		private bool disposed;

		public bool IsDisposed
		{
			get { return disposed; }
		}

		public void Dispose()
		{
			if (disposed)
			{
				return;
			}

			disposed = true;
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
