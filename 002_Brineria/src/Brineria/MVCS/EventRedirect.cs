/*
 * Forwards an event's data under another event ID, dispatched with the hierarchy policy. Require
 * keeps one shared redirect per target ID in Cache. AreRecursive treats an ID with neither type
 * nor name as matching anything, an ID with both only by full equality, and an ID with a single
 * part by that part.
 */
using System.Collections.Generic;

namespace Brineria.MVCS 
{
	public sealed class EventRedirect : IEventCommand 
	{
		public static readonly Dictionary<EventID, EventRedirect> Cache = new Dictionary<EventID, EventRedirect>(EventID.Equality.Default);

		public readonly EventID nextID;

		public EventRedirect(EventID nextID)
		{
			this.nextID = nextID;
		}

		public static EventRedirect Require(EventID eventID)
		{
			if(Cache.TryGetValue(eventID, out EventRedirect result))
			{
				return result;
			}

			result = new EventRedirect(eventID);
			Cache[eventID] = result;

			return result;
		}

		public void Execute(IEvent evt)
		{
			EventID id = evt.ID;

			evt.Dispatcher.Dispatch(nextID, evt.Data, DispatchPolicy.Hierarchy);
        }

		public static bool AreRecursive(EventID x, EventID y)
		{
			if(x.Equals(y))
			{
				return true;
			}

			if(x.type == null && x.name == null)
			{
				return true;
			}

			if(x.type != null && x.name != null)
			{
				return false;
			}

			// Example: an x holding only the name "click" matches a y of any type named "click".
			if(x.type != null && x.type == y.type)
			{
				return true;
			}

			if(x.name != null && x.name == y.name)
			{
				return true;
			}

			return false;
		}
	}
}
