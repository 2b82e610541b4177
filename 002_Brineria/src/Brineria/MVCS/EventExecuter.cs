/*
 * Sends an event to the subscriber lists picked by its identifier and a dispatch policy. A stack
 * of the events being dispatched lets Event return the innermost one during nested Execute calls.
 */
using System;
using BRARIMEX;

namespace Brineria.MVCS
{
	public class EventExecuter : EventContainer, IEventCommand
	{
		private ArrayRange<IEvent> _stack;

		#region IEventCommand Members

		public IEvent Event
		{
			get { return _stack.size > 0 ? _stack.array[_stack.size - 1] : null; }
		}

		public void Execute (IEvent e)
		{
			Execute (e, DispatchPolicy.Hierarchy);
		}

		public void Execute (IEvent e, DispatchPolicy policy)
		{
			var id = e.ID;
			// The push happens before dispatch so handlers can read this event through Event, and
			// the finally block pops it even when a handler throws.
			Arrays.GrowPow2(ref _stack.array, _stack.size, _stack.size + 1);
			_stack.array[_stack.size++] = e;
			try
			{
				switch (policy)
				{
					case DispatchPolicy.Exact:
						if (id.type == null && id.name == null)
							anyEvent.Dispatch (e);
						else
						{
							EventSubscriberList l;
							if (events.TryGetValue(id, out l))
								l.Dispatch(e);
						}
						break;
					case DispatchPolicy.Hierarchy:
						// With both type and name set, handlers of the full identifier run first,
						// then those keyed by type alone, then by name alone, and finally the
						// catch-all handlers.
						if (id.type != null && id.name != null)
						{
							EventSubscriberList l;
							if (events.TryGetValue(id, out l))
								l.Dispatch(e);

							if (events.TryGetValue(new EventID (id.type, id.typeKey), out l))
								l.Dispatch(e);

							if (events.TryGetValue(new EventID (id.name, id.nameKey), out l))
								l.Dispatch(e);
						}
						else if (id.type != null || id.name != null)
						{
							EventSubscriberList l;
							if (events.TryGetValue(id, out l))
								l.Dispatch(e);
						}
						anyEvent.Dispatch (e);
						break;
					default:
						throw new ArgumentOutOfRangeException("policy", policy, "Unknown type of policy!");
				}
			}
			finally
			{
				_stack.array[--_stack.size] = null;
			}
		}

		#endregion
	}
}
