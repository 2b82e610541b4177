/*
 * Hands out reusable event objects that carry an identifier, a payload and a dispatcher. Get pops
 * one from a shared static stack or builds a new one, and Dispose clears it and pushes it back, so
 * an instance must not be used after it is disposed.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;

namespace Brineria.MVCS
{
	public sealed class EventContext : IDisposable, IEvent
	{
		private static ArraySize<EventContext> cache;
		/// <summary>
		/// Pool state: 0 for an instance built with the constructor, 1 after Get, 2 once returned
		/// to the stack; only state 1 lets Dispose pool it.
		/// </summary>
		private int _cache;
		private object _data;
		private EventID _identity;
		private IEventDispatcher _dispatcher;


		public EventContext ()
		{
		}

		static EventContext ()
		{
			Factory.Initialize (typeof(EventContext), () => new EventContext ());
		}


		public static EventContext Get (EventID identity, object data, IEventDispatcher dispatcher)
		{
			EventContext e;
			if (cache.size > 0) {
				e = cache.array [--cache.size];
				cache.array [cache.size] = null;
			} else
				e = new EventContext ();

			e._data = data;
			e._identity = identity;
			e._dispatcher = dispatcher;
			e._cache = 1;

			return e;
		}


		#region IEvent Members

		public EventID ID {
			get { return _identity; }
		}

		public object Data {
			get { return _data; }
		}

		public IEventDispatcher Dispatcher {
			get { return _dispatcher; }
		}

		public void Clear ()
		{
			// Only a payload that is an IValue is disposed; any other payload is just released.
			if (_data is IValue)
				(_data as IDisposable)?.Dispose ();
			
			_data = null;
			_dispatcher = null;
			_identity = default(EventID);
		}

		public override string ToString ()
		{
			using (var ms = MemoryWriter.Get ()) {
				ms.Write ('\'');
				ms.Write (_identity.ToString ());
				ms.Write ('\'');
				if (null != _data) {
					ms.Write (": ");
					ms.Write (_data);
				}
				return ms.ToString ();
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose ()
		{
			Clear ();
			// A second Dispose finds state 2 here and returns, so one instance is never pushed
			// onto the stack twice.
			if (_cache != 1) return;
            
			Arrays.Add (ref cache.array, ref cache.size, this);
			_cache = 2;
		}

		#endregion
	}
}
