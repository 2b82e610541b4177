/*
 * Keeps a subscriber list for each event ID, plus one list for subscriptions with an empty ID,
 * which stand for any event. Every Submit overload funnels into SubmitAny, so the callback's kind
 * matters only to the lists themselves.
 */
using System;
using System.Collections.Generic;

namespace Brineria.MVCS
{
	public class EventContainer : IDisposable, IEventContainer
	{
		protected EventSubscriberList anyEvent;
		protected readonly Dictionary<EventID, EventSubscriberList> events;

		public EventContainer()
		{
			events = new Dictionary<EventID, EventSubscriberList>(EventID.Equality.Default);
		}

		public void Submit(EventSubscribeInfo info, Action action) { SubmitAny(info, action); }
		public void Submit(EventSubscribeInfo info, Action<IEvent> action) { SubmitAny(info, action); }
		public void Submit(EventSubscribeInfo info, ICommand action) { SubmitAny(info, action); }
		public void Submit(EventSubscribeInfo info, IEventCommand action) { SubmitAny(info, action); }

		public bool Remove(EventID eventID, object callback)
		{
			if (eventID.IsEmpty)
				return anyEvent.Unubscribe(callback);

			EventSubscriberList dispatched;
			if (!events.TryGetValue(eventID, out dispatched))
				return false;

			if (!dispatched.Unubscribe(callback))
				return false;

			// The changed list is stored back under its key, because the lookup hands over a copy
			// when the list is a value type.
			events[eventID] = dispatched;

			return true;
		}

		/// <summary>
		/// An empty ID resets only the any-event list; any other ID drops its whole list.
		/// </summary>
		public void Clear(EventID eventID)
		{
			if (eventID.IsEmpty)
				anyEvent = new EventSubscriberList();
			else
				events.Remove(eventID);
		}

		public void Clear() { events.Clear(); anyEvent = new EventSubscriberList(); }
		public void Dispose() { Clear(); }


		protected virtual void SubmitAny(EventSubscribeInfo info, object action)
		{
			var eventID = info.eventID;
			if (eventID.IsEmpty)
			{
				anyEvent.Subscribe(action, info.priority);
			}
			else
			{
				EventSubscriberList dispatched;
				// A missing key leaves dispatched at its default, which Subscribe then fills; the
				// write-back stores both new and changed lists.
				events.TryGetValue(eventID, out dispatched);
				dispatched.Subscribe(action, info.priority);
				events[eventID] = dispatched;
			}
		}
	}
}
