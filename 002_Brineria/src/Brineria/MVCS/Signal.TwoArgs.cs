/*
 * Signal that accepts listeners taking none, one or both of its two arguments, and calls each one
 * with as many arguments as it takes. Each listener is stored in the slot list with a type tag,
 * and Dispatch uses that tag to choose the delegate cast and the call. The operators let a null
 * signal field be used with += and -=.
 */
using System;

namespace Brineria.MVCS
{
	public class Signal<T1, T2> : SlotList, ISignal<T1, T2>
	{
		/// <summary>
		/// Tags recorded per slot so Dispatch knows which delegate shape a slot holds; a slot with
		/// any other tag is skipped.
		/// </summary>
		protected const int ACTION_TYPE			= 1;
		protected const int GENERIC_ACTION_TYPE_1		= 2;
		protected const int GENERIC_ACTION_TYPE_2		= 3;
		
		public Signal()
		{
		}
		
		public void AddListener(Action listener)
		{
			AddListener(listener, ACTION_TYPE, DEFAULT_OPTIONS);
		}

		public void AddListener(Action<T1> listener)
		{
			AddListener(listener, GENERIC_ACTION_TYPE_1, DEFAULT_OPTIONS);
		}
		
		public void AddListener(Action<T1, T2> listener)
		{
			AddListener(listener, GENERIC_ACTION_TYPE_2, DEFAULT_OPTIONS);
		}
		
		public void Dispatch(T1 p1, T2 p2)
		{
			for(int i = 0; i < slots.size; i++)
				try
				{
					switch(slots.array[i].type)
					{
						case ACTION_TYPE:
							(slots.array[i].instance as Action).Invoke();
							break;
						
						case GENERIC_ACTION_TYPE_1:
							(slots.array[i].instance as Action<T1>).Invoke(p1);
							break;
						case GENERIC_ACTION_TYPE_2:
							(slots.array[i].instance as Action<T1, T2>).Invoke(p1, p2);
							break;
						default:
							break;
					}
				} catch(Exception e)
				{
					Console.Error.WriteLine(e);
				}
		}

		public static Signal<T1, T2>	operator +(Signal<T1, T2> signal, Action listener)
		{
			// A null signal is replaced by a new one, so adding a handler to an unassigned field
			// works as long as the result is assigned back.
			if(signal == null)
				signal	= new Signal<T1, T2>();
			
			signal.AddListener(listener);
			
			return signal;
		}
		
		public static Signal<T1, T2>	operator -(Signal<T1, T2> signal, Action listener)
		{
			// Removing from a null signal leaves it null.
			if(signal == null)
				return null;
			
			signal.RemoveListener(listener);
			
			return signal;
		}

		public static Signal<T1, T2> operator +(Signal<T1, T2> signal, Action<T1> listener)
		{
			if(signal == null)
				signal	= new Signal<T1, T2>();
			
			signal.AddListener(listener);
			
			return signal;
		}
		
		public static Signal<T1, T2> operator -(Signal<T1, T2> signal, Action<T1> listener)
		{
			if(signal == null)
				return null;
			
			signal.RemoveListener(listener);
			
			return signal;
		}

		public static Signal<T1, T2> operator +(Signal<T1, T2> signal, Action<T1, T2> listener)
		{
			if(signal == null)
				signal	= new Signal<T1, T2>();
			
			signal.AddListener(listener);
			
			return signal;
		}
		
		public static Signal<T1, T2> operator -(Signal<T1, T2> signal, Action<T1, T2> listener)
		{
			if(signal == null)
				return null;
			
			signal.RemoveListener(listener);
			
			return signal;
		}
	}
}
