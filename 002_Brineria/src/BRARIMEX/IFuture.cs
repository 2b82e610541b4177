/*
 * Promise-style result contract. State and Reason expose how the future settled, and a WaitHandle
 * can be waited on. Done, Fail and Always attach callbacks, while the Then, Thenf, Return and
 * CatchThen overloads build chained futures. It also counts as both an IThenable and an
 * IResolvable.
 */
using System;
using System.Threading;

namespace BRARIMEX
{
	public interface IFuture : IThenable, IResolvable
	{
		object Reason { get; }

		PromiseState State { get; }

		WaitHandle WaitHandle { get; }

		void Done(Action onResolved);

		void Fail(Action onRejected);

		void Fail(Action<object> onRejected);

		void FailType<T>(Action<T> onRejected);

		void Always(Action always);

		void Always(IResolvable resolvable);

		IFuture Then(Func<object> function);

		IFuture Then(Func<IThenable> function);

		IFuture<T> Then<T>(IThenable<T> thenable);

		IFuture<T> Thenf<T>(Func<IThenable<T>> function);

		IFuture<T> Return<T>(Func<T> function);

		IFuture<T> Return<T>(T value);

		IFuture CatchThen(Func<object, IFuture> function);
	}
}
