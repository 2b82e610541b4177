/*
 * Lets a MonoBehaviour be disposed like a plain object: Dispose calls each Disposing handler, then
 * in a finally block runs the virtual Dispose(true) hook, destroys the component and marks it
 * disposed; later calls return at once.
 */
using System;
using System.Reactive.Disposables;
using UnityEngine;
using UI = UnityEngine.UI;
using Object = UnityEngine.Object;

namespace BRARIMEX
{
	//=====================================================================================================================
	// UnityDispose
	//=====================================================================================================================
	public class UnityDispose : MonoBehaviour, IDisposable, ICancelable, INotifyDispose
	{
		public event DisposeEventHandler<INotifyDispose> Disposing
		{
			add    { this.disposeEvents += value; }
			remove { this.disposeEvents -= value; }
		}

		public bool IsDisposed { get; private set; }

		//------
		public void Dispose()
		{
			if ( IsDisposed )
			{
				return;
			}

			try
			{
				// Returning here still runs the finally block, so cleanup and destruction happen
				// even with no handlers.
				if ( disposeEvents == null || disposeEvents.Count < 1 )
				{
					return;
				}

				foreach ( var disposeEvent in disposeEvents )
				{
					disposeEvent(this, true);
				}
			}
			finally
			{
				this.Dispose(true);
				this.Destroy();
				this.IsDisposed = true;
			}
		}

		protected virtual void Dispose(bool disposing) {}

		protected EventList<DisposeEventHandler<INotifyDispose>> disposeEvents;
	}
}
