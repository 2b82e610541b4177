/*
 * Signals are slot lists; the generic form accepts both parameterless and typed listeners.
 */
using System;

namespace Brineria.MVCS
{
    public interface ISignal : ISlotList, ISlotList<Action>
	{
		void Dispatch ();
	}

	public interface ISignal<T> : ISlotList, ISlotList<Action>, ISlotList<Action<T>>
	{
		void Dispatch(T param);
	}
}
