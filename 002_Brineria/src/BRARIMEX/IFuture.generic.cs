/*
 * Typed future contract. It adds a T Result and typed continuation, catch and transform methods to
 * the untyped IFuture and to IThenable<T>.
 */
using System;

namespace BRARIMEX
{
	public interface IFuture<T> : IFuture, IThenable<T>
	{
		T Result { get; }

		/// <summary>
		/// Redeclared with new, so this interface exposes a Then that returns IFuture&lt;T&gt;.
		/// </summary>
		new IFuture<T> Then();

		void Done(Action<T> onResolved);

		void Always(IResolvable<T> resolvable);

		IFuture<T> Then(Func<T, T> function);

		IFuture Then(Func<T, object> function);

		IFuture<T> Catch<TError>(Func<TError, T> onRejected);

		IFuture<T> CatchThen(Func<object, T> onRejected);

		IFuture<T> CatchThen(Func<object, IThenable<T>> function);

		IFuture<T> CatchThen<TError>(Func<TError, IThenable<T>> function);

		IFuture<TR> Transform<TR>(Func<T, TR> transform);

		IFuture<TR> TransformThen<TR>(Func<T, IThenable<TR>> transform);
	}
}
