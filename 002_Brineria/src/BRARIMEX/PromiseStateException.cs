/*
 * Exception for a promise in the wrong state; it keeps that promise in a readonly field for the
 * handler.
 */
using System;

namespace BRARIMEX
{
	public class PromiseStateException : Exception
	{
		public readonly IFuture promise;

		public PromiseStateException(IFuture promise) : this(promise, "Promise has invalid state!") { }

		public PromiseStateException(IFuture promise, string message) : base(message)
		{
			this.promise = promise;
		}
	}
}
