/*
 * Adds cancellation to IPromise: a flag, Cancel, and a Canceled callback.
 */
using System;

namespace Promises
{
	public interface ICancelablePromise : IPromise
	{
		bool IsCanceled { get; }

		void Cancel();

		IPromise Canceled(Action callback);
	}
}
