using System;
using System.Linq;
using BRARIMEX.Collections;

namespace BRARIMEX
{
	/// <summary>
	/// Returns true whenever the list was non-empty at the start, even if no handler matched the
	/// delegate type.
	/// </summary>
	public static class EventSystemExtensions
	{
		#region ActionEvent

		/// <summary>
		/// Executes all the ActionEvent instances with the given params
		/// </summary>
		/// <param name="eventList">the ActionEvent object that holds the methods to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool ExecuteAction(this EventList<object> eventList)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;

			EventList<object>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				// Entries whose delegate type does not match the call's arity and types are
				// skipped silently.
				var action = iterator.current as Action;
				if (action == null) continue;
				
				action();
			}
			return true;
		}

		/// <summary>
		/// Executes all the ActionEvent instances with the given params
		/// </summary>
		/// <typeparam name="T">the type to call the method with</typeparam>
		/// <param name="eventList">the ActionEvent object that holds the methods to call</param>
		/// <param name="x">the first parameter to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool ExecuteAction<T>(this EventList<object> eventList, T x)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;

			EventList<object>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				var action = iterator.current as Action<T>;
				if (action == null) continue;
				
				action(x);
			}
			return true;
		}

		/// <summary>
		/// Executes all the ActionEvent instances with the given params
		/// </summary>
		/// <typeparam name="T1">first type</typeparam>
		/// <typeparam name="T2">second type</typeparam>
		/// <param name="eventList">the ActionEvent object that holds the methods to call</param>
		/// <param name="x">the first parameter to call</param>
		/// <param name="y">the second parameter to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool ExecuteAction<T1, T2>(this EventList<object> eventList, T1 x, T2 y)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;

			EventList<object>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				var action = iterator.current as Action<T1, T2>;
				if (action == null) continue;
				
				action(x, y);
			}
			return true;
		}
		#endregion
		
		#region ActionEvent - type safe
		/// <summary>
		/// Executes all the Action instances with the given params
		/// </summary>
		/// <param name="eventList">the Action object that holds the methods to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool Execute(this EventList<System.Action> eventList)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;
			
			EventList<System.Action>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				// Unlike EventDictionary.ExecuteEvent, exceptions here are not caught, so one
				// throwing handler aborts the rest.
				iterator.current();
			}
			return true;
		}

		/// <summary>
		/// Executes all the ActionEvent instances with the given params
		/// </summary>
		/// <typeparam name="T">the type to call the method with</typeparam>
		/// <param name="eventList">the ActionEvent object that holds the methods to call</param>
		/// <param name="x">the first parameter to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool Execute<T>(this EventList<System.Action<T>> eventList, T x)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;

			EventList<System.Action<T>>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				iterator.current(x);
			}
			return true;
		}

		/// <summary>
		/// Every handler runs once and then the whole list is cleared; an exception leaves it
		/// uncleared. Clear does not reset tracks.
		/// </summary>
		public static bool ExecuteOnce<T>(this EventList<System.Action<T>> eventList, T x)
		{
			if (eventList == null || eventList.Count < 1) return false;
			
			var invocation = eventList.GetEnumerator();
			
			while (invocation.MoveNext())
			{
				invocation.current(x);
			}
			eventList.Clear();
			return true;
		}

		/// <summary>
		/// Executes all the ActionEvent instances with the given params
		/// </summary>
		/// <typeparam name="T1">first type</typeparam>
		/// <typeparam name="T2">second type</typeparam>
		/// <param name="eventList">the ActionEvent object that holds the methods to call</param>
		/// <param name="x">the first parameter to call</param>
		/// <param name="y">the second parameter to call</param>
		/// <returns>true if there are actual events to execute</returns>
		public static bool Execute<T1, T2>(this EventList<System.Action<T1, T2>> eventList, T1 x, T2 y)
		{
			if (eventList == null) return false;
			if (eventList.Count < 1) return false;
			
			EventList<System.Action<T1, T2>>.InvokeEnumerator iterator = eventList.GetEnumerator();
			while (iterator.MoveNext())
			{
				iterator.current(x, y);
			}
			return true;
		}
		#endregion


		/// <summary>
		/// Returns the same list so a caller can assign the result back; a null list stays null.
		/// </summary>
		public static EventList TryClear(this EventList eventList)
		{
			if (eventList == null) return null;
			eventList.Clear();
			return eventList;
		}

		// I specified type specific extensions here to resolve ambiguity, prioritize typesafe events over object based events
        #region Events
        public static void Execute<TKey>(this EventDictionary<TKey, Action> instance, TKey eventID)
		{
			if (instance == null)
			{
				return;
			}

			EventList<Action> eventList = instance.GetEvents(eventID);
			Execute(eventList);
		}

		public static void Execute<TKey, T>(this EventDictionary<TKey, Action<T>> instance, TKey eventID, T x)
		{
			if (instance == null)
			{
				return;
			}

			var eventList = instance.GetEvents(eventID);
			Execute(eventList, x);
		}

		public static void Execute<TKey, T1, T2>(this EventDictionary<TKey, Action<T1, T2>> instance, TKey eventID, T1 x, T2 y)
		{
			if (instance == null)
			{
				return;
			}

			var eventList = instance.GetEvents(eventID);
			Execute(eventList, x, y);
		}
		#endregion


		#region ActionEvent
		public static void ExecuteAction<TKey>(this EventDictionary<TKey, object> instance, TKey eventID)
		{
			if (instance == null)
			{
				return;
			}

			var eventList = instance.GetEvents(eventID);
			ExecuteAction(eventList);
		}

		public static void ExecuteAction<TKey, T>(this EventDictionary<TKey, object> instance, TKey eventID, T x)
		{
			if (instance == null)
			{
				return;
			}

			var eventList = instance.GetEvents(eventID);
			ExecuteAction(eventList, x);
		}

		public static void ExecuteAction<TKey, T1, T2>(this EventDictionary<TKey, object> instance, TKey eventID, T1 x, T2 y)
		{
			if (instance == null)
			{
				return;
			}

			var eventList = instance.GetEvents(eventID);
			ExecuteAction(eventList, x, y);
		}
		#endregion
	}
}
