/*
 * Typed promise whose Then overloads pass its result to the next promise factory.
 */
using System;
using BRARIMEX;

namespace Promises
{
	public interface IPromise<T> : IPromise, IFuture<T>
	{
		IPromise Then(Func<T, IPromise> nextPromiseFactory);

		IPromise<TNextResult> Then<TNextResult>(Func<T, IPromise<TNextResult>> nextPromiseFactory);
	}
}
