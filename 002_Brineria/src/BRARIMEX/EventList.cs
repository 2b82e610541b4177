/*
 * Holds event handlers in insertion order in a SinglyLinkArray and runs them through
 * InvokeEnumerator. A handler added with an Extra gets an EventTrack that counts its runs. Once
 * the count reaches executeCount, the enumerator removes the handler and its track but still hands
 * it to the caller for this last run. Handlers without a track stay until Remove or Clear.
 * InvokeEvery and GetEnumerator both use this enumerator, so any walk through it counts as an
 * execution.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace BRARIMEX
{
	public abstract class EventList
	{
		public struct Extra
		{
			/// <summary>
			/// executeCount 1: the handler runs once and is then dropped.
			/// </summary>
			public static readonly Extra YOLO = new Extra(1);
			public int executeCount;

			public Extra(int executeCount)
			{
				this.executeCount = executeCount;
			}
		}

		public class EventTrack
		{
			public EventTrack(EventList.Extra extra)
			{
				this.extra = extra;
				executes = 0;
			}

			public EventList.Extra extra;
			public int executes;
		}

		public abstract void Clear();

	}

	public class EventList<T> : EventList where T:class
	{
		public EventList()
		{ 
			events = new SinglyLinkArray<T>();
		}

		protected SinglyLinkArray<T> events;
		protected Dictionary<T, EventList.EventTrack> tracks;

		public int Count { get { return events.Count; } }

		public void Add(T eventHandler)
		{
			if (eventHandler == null) return;
			events.Enqueue(eventHandler);
		}

		public void Add(T eventHandler, EventList.Extra extra)
		{
			if(eventHandler == null)
			{
				return;
			}
			events.Enqueue(eventHandler);

			if(tracks == null)
			{
				tracks = new Dictionary<T, EventTrack>();
			}

			// Adding the same handler again resets its count and replaces its Extra, and the
			// handler is queued once more in events.
			tracks[eventHandler] = new EventList.EventTrack(extra);
		}

		public void SetExtra(T eventHandler, EventList.Extra extra)
		{
			if(eventHandler == null)
			{
				return;
			}

			EventTrack eventTrack;
			// A track may be made for a handler that is not in events. It only counts once that
			// handler is queued and enumerated.
			if (tracks == null)
			{
				tracks = new Dictionary<T, EventTrack>();
				tracks[eventHandler] = new EventList.EventTrack(extra);
			}
			else if (!tracks.TryGetValue(eventHandler, out eventTrack))
			{
				// no extra, and does not exist, so create it
				tracks[eventHandler] = new EventList.EventTrack(extra);
			}
			else
			{
				eventTrack.extra = extra;
			}
		}

		public bool Remove(T eventHandler)
		{
			if(eventHandler == null)
			{
				return false;
			}
			// you could have extra tracking for this event, but they called remove directly instead of an invokeonce
			if(tracks!=null && tracks.Count > 0)
			{
				tracks.Remove(eventHandler);
			}
			return events.Remove(eventHandler);
		}

		public void InvokeEvery(Action<T> invoke, bool safe = true)
		{
			if (invoke == null) return;
			if (events.Count < 1) return;
			// With safe left true, each handler's exception is swallowed and the walk goes on;
			// with false the first exception ends it.
			if (!safe)
			{
				InvokeEnumerator enumerator = new InvokeEnumerator(this);
				while (enumerator.MoveNext())
				{
					invoke(enumerator.current);
				}
			}
			else
			{
				InvokeEnumerator enumerator = new InvokeEnumerator(this);
				while (enumerator.MoveNext())
				{
					try
					{
						invoke(enumerator.current);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		public override void Clear()
		{
			events.Clear();
		}

		public InvokeEnumerator GetEnumerator()
		{
			return new InvokeEnumerator(this);
		}

		public struct InvokeEnumerator
		{
			public InvokeEnumerator(EventList<T> instance)
			{
				this.current = null;
				this.instance = instance;
				e = new SinglyLinkArray<T>.Enumerator(instance != null ? instance.events : null);
			}

			private EventList<T> instance;
			private SinglyLinkArray<T>.Enumerator e;
			public T current;

			public T Current
			{
				get
				{
					return current;
				}
			}

			public bool MoveNext()
			{
				if (instance == null)
				{
					return false;
				}
				if (!e.MoveNext())
				{
					instance = null;
					current = null;
					return false;
				}

				current = e.current;

				if (instance.tracks == null || instance.tracks.Count < 1)
					return true;

				EventList.EventTrack track;
				var key = current;
				if (!instance.tracks.TryGetValue(key, out track))
					return true;

				// With executeCount 2, the first pass sets executes to 1 and keeps the handler.
				// The second pass sets it to 2, removes the handler from events and tracks, and
				// returns true so the caller still runs it. An executeCount of 0 or less drops the
				// handler on its first pass.
				if (++track.executes >= track.extra.executeCount)
				{
					instance.events.Remove(current);
					instance.tracks.Remove(key);
				}

				return true;
			}
		}

		public static EventList<T> operator +(EventList<T> eventList, T eventHandler)
		{
			if(eventHandler == null)
			{
				return eventList;
			}
			if(eventList == null)
			{
				eventList = new EventList<T>();
			}

			eventList.Add(eventHandler);
			return eventList;
		}

		public static EventList<T> operator -(EventList<T> eventList, T eventHandler)
		{
			if(eventHandler == null)
			{
				return eventList;
			}
			if(eventList == null)
			{
				return null;
			}

			eventList.Remove(eventHandler);
			return eventList;
		}
	}
}
