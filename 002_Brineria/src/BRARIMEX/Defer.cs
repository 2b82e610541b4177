/*
 * Supplies Deferred promises that are already settled: a shared resolved one, a shared rejected
 * one, and new ones that carry a value or a rejection reason. Deferred extends Future with a
 * coroutine-style enumerator that keeps stepping while the promise is pending, and with a Then
 * that chains a promise-returning callback. Reset puts a settled Deferred back to pending so it
 * can be reused.
 */
using System;
using BRARIMEX;
using Promises;

namespace BRARIMEX
{
    /// <summary>
    /// See Promise
    /// </summary>
    public static class Defer
    {
        /// <summary>
        /// Created and settled once in the static constructor. Parameterless Reject and Resolve,
        /// and Reject with a null reason, all return one of these same two instances instead of
        /// allocating.
        /// </summary>
        private static readonly Deferred rejected;
        private static readonly Deferred resolved;

        static Defer()
        {
            rejected = new Deferred();
            rejected.Reject();
            resolved = new Deferred();
            resolved.Resolve();
        }

        public static Deferred Reject() { return rejected; }
        public static Deferred Resolve() { return resolved; }

        public static Deferred<T> Resolve<T>(T value)
        {
            Deferred<T> result = new Deferred<T>();
            result.Resolve(value);
            return result;
        }

        public static Deferred Reject(object reason)
        {
            if (reason == null)
                return rejected;
            Deferred result = new Deferred();
            // An empty Exception handler is registered before Reject runs, so the rejection
            // already has a handler attached at the moment it happens.
            result.FailType<Exception>(Future.EmptyExceptionHandler);
            result.Reject(reason);
            return result;
        }

        public static Deferred<T> Reject<T>(object reason = null)
        {
            if (reason == null)
                return Deferred<T>.Rejection;
            Deferred<T> result = new Deferred<T>();
            result.FailType<Exception>(Future.EmptyExceptionHandler);
            result.Reject(reason);
            return result;
        }
    }
}

namespace Promises
{
    public class Deferred : Future, System.Collections.IEnumerator, IPromise
    {
        public Deferred() { }
        // IEnumerator
        bool System.Collections.IEnumerator.MoveNext()
        {
            // A coroutine that yields this Deferred keeps stepping while it is pending, and gets
            // false once it is resolved or rejected; Current is always null.
            return state == PromiseState.Pending;
        }

        object System.Collections.IEnumerator.Current
        {
            get { return null; }
        }

        #region - IPromise -

        /// <summary>
        /// If pending, returns a new deferred that follows the promise next returns, or this
        /// one's rejection. If rejected, returns this. If resolved, runs next now and turns a
        /// thrown exception into a rejection.
        /// </summary>
        public virtual IPromise Then(System.Func<IPromise> next)
        {
            if (next == null)
                return this;

            switch (state)
            {
                case PromiseState.Pending: {
                        var deferred = new Deferred();
                        AddHandler(Handler.Then(deferred, next));
                        AddHandler(Handler.Reject(deferred));
                        return deferred;
                    }
                case PromiseState.Rejected: return this;
                case PromiseState.Resolved:
                    try
                    {
                        IPromise promise = next();
                        // A callback that returns null counts as finished, so the shared resolved
                        // Deferred stands in for its result.
                        if (promise != null)
                            return promise;
                        return Defer.Resolve();
                    }
                    catch (Exception e)
                    {
                        return Defer.Reject(e);
                    }
                default: throw new PromiseStateException(this);
            }
        }
        #endregion

        /// <summary>
        /// Clears the stored error and marks the promise pending again; no other state is touched
        /// here.
        /// </summary>
        public void Reset()
        {
            error = null;
            state = PromiseState.Pending;
        }
    }
}
