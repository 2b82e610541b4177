using System.Reactive.Disposables;

namespace BRARIMEX
{
	public class DisposableObject : global::System.IDisposable, ICancelable, INotifyDispose
	{
		protected EventList<DisposeEventHandler<INotifyDispose>> disposeEvents;


		public DisposableObject() {}


		public event DisposeEventHandler<INotifyDispose> Disposing
		{
			add { disposeEvents += value; }
			remove { disposeEvents -= value; }
		}


		public bool IsDisposed { get; protected set; }


		public void Dispose()
		{
			if( IsDisposed ) return;

			try
			{
				this.InvokeDisposing( true );
			}
			finally
			{
				this.Dispose( true );
				this.IsDisposed = true;
				global::System.GC.SuppressFinalize( this );
			}
		}


		protected virtual void Dispose( bool disposing ) {}


		private void InvokeDisposing( bool disposing )
		{
			if( disposeEvents == null || disposeEvents.Count < 1 ) return;

			var de = disposeEvents.GetEnumerator();

			while( de.MoveNext() ) de.current( this, disposing );
		}


		~DisposableObject()
		{
			try
			{
				this.InvokeDisposing( false );
			}
			finally
			{
				this.Dispose( false );
			}
		}
	}
}


#if UNITY_5_5_OR_NEWER
namespace BRARIMEX
{
	public class TinyNotifyDisposableObject : TinyDisposableObject, global::System.IDisposable, ICancelable, INotifyDispose
	{
		protected EventList<DisposeEventHandler<INotifyDispose>> disposeEvents;


		public TinyNotifyDisposableObject() {}


		public event DisposeEventHandler<INotifyDispose> Disposing
		{
			add { disposeEvents += value; }
			remove { disposeEvents -= value; }
		}


		private void InvokeDisposing( bool disposing )
		{
			if( disposeEvents == null || disposeEvents.Count < 1 ) return;

			var de = disposeEvents.GetEnumerator();

			while( de.MoveNext() ) de.current( this, disposing );
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );

			this.InvokeDisposing( disposing );
		}
	}
}
#endif
