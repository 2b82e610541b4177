/*
 * Gives lists of one-argument actions their own + and - operators. A null field can take handlers
 * with +=, which creates the list, and -= on a null list stays null.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX
{
	public class ActionEventList<T> : EventList<Action<T>> where T:class
	{
		public ActionEventList():base()
		{ }

		public static ActionEventList<T> operator +(ActionEventList<T> eventList, Action<T> eventHandler)
		{
			if(eventHandler == null)
			{
				return eventList;
			}
			if(eventList == null)
			{
				eventList = new ActionEventList<T>();
			}

			eventList.Add(eventHandler);
			return eventList;
		}

		public static ActionEventList<T> operator -(ActionEventList<T> eventList, Action<T> eventHandler)
		{
			if(eventList == null)
			{
				return null;
			}
			if(eventHandler == null)
			{
				return eventList;
			}

			eventList.Remove(eventHandler);
			return eventList;
		}
	}
}
