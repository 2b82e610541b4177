using System;

namespace BRARIMEX {
	/// <summary>
	/// Signals garbage collections through the finalizer of an unreferenced object.
	/// </summary>
	public class GCNotify : DisposableObject {
		protected static GCNotify systemNotify;

		protected EventList<Action<int>> gcDoneEvents;

		public event Action<int> GCDone {
			add {
				if(value == null)
					return;
				
				gcDoneEvents += value;
				
				// Waits first subscription is only
				if(gcDoneEvents.Count != 1)
					return;
				
				// Only the first subscriber arms a GCObject. It is garbage at once, and its
				// finalizer fires after a later collection.
				new GCObject(this, 0);
			}
			remove {
				if(value == null)
					return;
				
				gcDoneEvents -= value;
			}
		}
		
		public static event Action<int> GCDoneAny {
			add {
				if(value == null)
					return;

				if(systemNotify == null)
					systemNotify = new GCNotify();
				
				systemNotify.GCDone += value;
			}
			remove {
				if(systemNotify != null)
					systemNotify.GCDone -= value;
			}
		}
		
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			
			gcDoneEvents.TryClear();
		}

		sealed class GCObject {
			private static int _gcGeneration;
			private readonly int _generation;
			
			private readonly GCNotify _notify;

			public GCObject(GCNotify notify, int generation) {
				_notify = notify;
				_generation = generation;
			}

			/// <summary>
			/// Runs on the finalizer thread, so handlers do too. With generation 0, every run
			/// notifies and arms the next object; the list is set to null only once it is empty.
			/// </summary>
			~GCObject() {
				_gcGeneration = GC.GetGeneration(this);

				if (_gcGeneration >= _generation) {
					_notify.gcDoneEvents.Execute(_gcGeneration);
					if (_notify.gcDoneEvents.Count == 0)
						_notify.gcDoneEvents= null;
				}

				bool rearm = _notify != null && _notify.gcDoneEvents != null &&
				            _notify.gcDoneEvents.Count >= 0 && !AppDomain.CurrentDomain.IsFinalizingForUnload() &&
				            !Environment.HasShutdownStarted;

				if(!rearm)
					return;

				if (_generation == 0) {
					new GCObject(_notify, 0);
				} else {
					GC.ReRegisterForFinalize(this);
				}
			}
		}
	}
}
