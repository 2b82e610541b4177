/*
 * Keeps an EventList of handlers for each key and runs the list for one key on demand. AddEvent
 * makes the list on first use and stores it through SetEvents. RemoveEvent goes through the list's
 * minus operator and SetEvents, where a null list drops the key. ExecuteEvent walks the list with
 * its InvokeEnumerator, so once-only handlers are dropped as they run. The object-typed members
 * let callers that know only the non-generic base add and remove handlers.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public abstract class EventDictionary
	{
		public abstract int Count { get; }

		public abstract bool AddEventObject(object key, object value);
		public abstract bool RemoveEventObject(object key, object value);

		public abstract void Clear();
	}
	
	public class EventDictionary<TKey, TEvent> : EventDictionary where TEvent : class
	{
		/// <summary>
		/// Leaves the dictionary null, and Count reports 0 until then. SetEvents makes the
		/// dictionary with the default comparer on the first store.
		/// </summary>
		public EventDictionary()
		{ }

		public EventDictionary(IEqualityComparer<TKey> equalityComparer)
		{
			events = new Dictionary<TKey, EventList<TEvent>>(equalityComparer);
		}
		
		protected TKey eventID;
		protected Dictionary<TKey, EventList<TEvent>> events;

		public Dictionary<TKey, EventList<TEvent>> Events { get { return events; } }
		
		public override int Count { get { return (events != null) ? events.Count : 0; } }

		public TKey EventID { get { return eventID; } }

		public void AddEvent(TKey key, TEvent value)
		{
			var eventList = GetEvents(key);
			if (eventList != null)
			{
				eventList.Add(value);
				return;
			}

			eventList = new EventList<TEvent>();
			eventList.Add(value);
			SetEvents(key, eventList);
		}

		public void AddEvent(TKey key, TEvent value, EventList.Extra extra)
		{
			var eventList = GetEvents(key);
			if (eventList != null)
			{
				eventList.Add(value, extra);
				return;
			}

			eventList = new EventList<TEvent>();
			eventList.Add(value, extra);
			SetEvents(key, eventList);
		}

		public void RemoveEvent(TKey key, TEvent value)
		{
			// A missing key gives a null list, the minus operator returns null, and SetEvents then
			// removes the key. A list emptied by the removal stays stored.
			SetEvents(key, GetEvents(key) - value);
		}

		public void SetEvents(TKey key, EventList<TEvent> value)
		{
			if (value != null)
			{
				if(events == null)
				{
					events = new Dictionary<TKey, EventList<TEvent>>();
				}
				events[key] = value;
			}
			else if (events != null)
			{
				events.Remove(key);
			}
		}

		public EventList<TEvent> GetEvents(TKey key)
		{
			if (events == null)
			{
				return null;
			}
			EventList<TEvent> eventList;
			events.TryGetValue(key, out eventList);
			return eventList;
		}
		
		public void ExecuteEvent(TKey key, Action<TEvent> invocation)
		{
			if (events == null || events.Count < 1) return;
			EventList<TEvent> eventList;
			if(!events.TryGetValue(key, out eventList)) return;
			if (eventList == null || eventList.Count < 1)
			{
				return;
			}
			// EventID holds the key only while the handlers run and goes back to default
			// afterwards. An exception from one handler is swallowed and the rest still run.
			eventID = key;
			EventList<TEvent>.InvokeEnumerator enumerator = eventList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				try
				{
					invocation(enumerator.current);
				}
				catch (Exception)
				{
				}
			}
			eventID = default(TKey);
		}

		public override bool AddEventObject(object key, object value)
		{
			if (value == null || !(key is TKey) || !(value is TEvent)) return false;
			AddEvent((TKey) key, value as TEvent);
			return true;
		}

		public override bool RemoveEventObject(object key, object value)
		{
			if (value == null) return true;
			if (!(key is TKey) || !(value is TEvent)) return false;
			RemoveEvent((TKey) key, value as TEvent);
			return true;
		}

		public override void Clear()
		{
			if (events != null)
			{
				events.Clear();
			}
		}
	}
}
