/*
 * A future that is also an IEnumerator and chains through Then.
 */
using System;
using System.Collections;
using BRARIMEX;

namespace Promises
{
	public interface IPromise : IFuture, IEnumerator
	{
		IPromise Then(Func<IPromise> next);
	}
}
