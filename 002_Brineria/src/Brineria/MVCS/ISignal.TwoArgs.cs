/*
 * Two-argument signal whose listeners may take none, the first, or both dispatched arguments.
 */
using System;


namespace Brineria.MVCS
{
	public interface ISignal<T1, T2> : ISlotList,
		ISlotList<Action>,
		ISlotList<Action<T1>>,
		ISlotList<Action<T1, T2>>
	{
		void Dispatch(T1 p1, T2 p2);
	}
}
