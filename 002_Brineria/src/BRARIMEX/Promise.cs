/*
 * Static helpers that create, settle, inspect and combine Future promises. Parameterless Resolve
 * and Reject hand out shared settled instances, while the generic and reason-taking overloads
 * build new ones. The extension methods attach callbacks and return the same promise for chaining,
 * wrap a pending promise as an IEnumerator for coroutines, or block the thread through
 * Process.Current.Wait. All joins several promises into one that resolves after every input and
 * rejects on the first rejection, and Each runs a function over a list, chaining later calls after
 * the first pending result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using Promises;
using BRARIMEX.Collections;
using System.Threading;

namespace BRARIMEX
{
    public static class Promise
    {
        /// <summary>
        /// Settled once in the static constructor and shared by every caller of parameterless
        /// Reject and Resolve, and of Reject with a null reason.
        /// </summary>
        private static readonly Future rejected;
        private static readonly Future resolved;

        static Promise()
        {
            rejected = new Future();
            rejected.Reject();
            resolved = new Future();
            resolved.Resolve();
        }

        /// <summary>
        /// Lazily fills the caller's field: when instance is already set it is returned as is and
        /// result is ignored, even if that Deferred holds a different value.
        /// </summary>
        public static Deferred<T> CreateResolve<T>(ref Deferred<T> instance, T result)
        {
            if (instance != null)
                return instance;

            instance = new Deferred<T>();
            instance.Resolve(result);
            return instance;
        }



        public static Future Reject() { return rejected; }
        public static Future Resolve() { return resolved; }

        public static Future Create()
        {
            return new Future();
        }

        public static Future Create(PromiseExecuter executer)
        {
            return new Future(executer);
        }

        public static Future<T> Create<T>()
        {
            return new Future<T>();
        }

        public static Future<T> Create<T>(PromiseExecuter<T> executer)
        {
            return new Future<T>(executer);
        }

        public static Future<T> Resolve<T>(T value)
        {
            Future<T> result = Create<T>();
            result.Resolve(value);
            return result;
        }

        public static Future Reject(object reason)
        {
            if (reason == null)
                return rejected;
            Future result = Create();
            // Only Exception reasons get the empty Exception handler attached before rejecting; a
            // string or any other object is rejected without it.
            if (reason is Exception)
                result.FailType<Exception>(Future.EmptyExceptionHandler);
            result.Reject(reason);
            return result;
        }

        public static Future<T> Reject<T>(object reason = null)
        {
            // A null reason returns the shared Future<T>.Rejection rather than a new instance.
            if (reason == null)
                return Future<T>.Rejection;
            Future<T> result = Create<T>();
            if (reason is Exception)
                result.FailType<Exception>(Future.EmptyExceptionHandler);
            result.Reject(reason);
            return result;
        }

        #region - State -

        /// <summary>
        /// These state checks return false for a null promise instead of throwing.
        /// </summary>
        public static bool IsPending(this IFuture promise)
        {
            return promise != null && promise.State == PromiseState.Pending;
        }

        public static bool IsResolved(this IFuture promise)
        {
            return promise != null && promise.State == PromiseState.Resolved;
        }

        public static bool IsRejected(this IFuture promise)
        {
            return promise != null && promise.State == PromiseState.Rejected;
        }

        public static bool IsDone(this IFuture promise)
        {
            if (promise == null)
                return false;
            switch (promise.State)
            {
                case PromiseState.Rejected:
                case PromiseState.Resolved:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for anything not rejected, that is pending or resolved; a null promise still gives
        /// false.
        /// </summary>
        public static bool IsBusyOrResolved(this IFuture promise)
        {
            if (promise == null)
                return false;

            switch (promise.State)
            {
                case PromiseState.Pending:
                case PromiseState.Resolved:
                    return true;
            }

            return false;
        }

        #endregion

        #region - Resolve/Reject -

        /// <summary>
        /// These helpers return false for a null target and true once the call has been forwarded,
        /// whatever the target does with it.
        /// </summary>
        public static bool Resolve(IResolvable resolvable)
        {
            if (resolvable == null)
                return false;

            resolvable.Resolve();
            return true;
        }

        public static bool Resolve<T>(IResolvable<T> resolvable, T value)
        {
            if (resolvable == null)
                return false;
            resolvable.Resolve(value);
            return true;
        }

        public static bool Reject(IRejectable rejectable)
        {
            if (rejectable == null)
                return false;
            rejectable.Reject(null);
            return true;
        }

        public static bool Reject(IRejectable rejectable, object reason)
        {
            if (rejectable == null)
                return false;
            rejectable.Reject(reason);
            return true;
        }

        public static bool Reject(IRejectable rejectable, Fact reason)
        {
            if (rejectable == null)
                return false;
            // The Fact's Info becomes the reason when it is set; otherwise its ToString text is
            // used.
            rejectable.Reject(reason.Info ?? reason.ToString());
            return true;
        }

        public static bool Reject(IRejectable rejectable, Process process)
        {
            if (rejectable == null)
                return false;

            // When Process.Is(process) holds, the rejection happens inside this call; otherwise it
            // is queued with process.NextTick, and the method returns true before the queued call
            // has run.
            if (Process.Is(process))
            {
                rejectable.Reject(null);
            }
            else
            {
                process.NextTick<object>(rejectable.Reject, null);
            }
            return true;
        }

        public static bool Reject(IRejectable rejectable, object reason, Process process)
        {
            if (rejectable == null)
                return false;

            if (Process.Is(process))
            {
                rejectable.Reject(reason);
            }
            else
            {
                process.NextTick<object>(rejectable.Reject, reason);
            }
            return true;
        }

        #endregion


        /// <summary>
        /// Only a pending promise is resolved; a null or already settled one gives false and is
        /// left untouched, so a repeated resolve shows up as a false result.
        /// </summary>
        public static bool TryResolve<T>(this Future<T> promise, T value)
        {
            if (promise == null)
                return false;
            if (promise.State != PromiseState.Pending)
                return false;
            promise.Resolve(value);
            return true;
        }

        public static bool TryResolve<T>(this Future<T> promise, T value, Process process)
        {
            if (promise == null)
                return false;
            if (promise.State != PromiseState.Pending)
                return false;
            // The pending check is made now, not when the queued tick runs, so true means the
            // resolve was either applied or scheduled.
            if (Process.Is(process))
            {
                promise.Resolve(value);
            }
            else
            {
                process.NextTick(promise.Resolve, value);
            }

            return true;
        }

        public static bool TryReject(this Future promise, object reason = null)
        {
            if (promise == null)
                return false;

            if (promise.State != PromiseState.Pending)
                return false;

            promise.Reject(reason);
            return true;
        }

        /// <summary>
        /// Returns null for a missing or settled promise, so a coroutine that yields the result
        /// moves on at once. A promise that is itself an IEnumerator, such as Deferred, is returned
        /// directly; any other promise is wrapped in PromiseYield.
        /// </summary>
        public static IEnumerator Yield(this IFuture promise)
        {
            if (promise == null)
                return null;
            if (IsDone(promise))
                return null;
            return promise as IEnumerator ?? new PromiseYield(promise);
        }

        public static IEnumerator Yield(this IFuture promise, int timeout)
        {
            if (promise == null)
                return null;
            if (IsDone(promise))
                return null;
            // A negative timeout means no timeout, so the untimed path is taken; zero or more goes
            // to PromiseYieldTimeout.
            if (timeout < 0)
                return promise as IEnumerator ?? new PromiseYield(promise);
            return new PromiseYieldTimeout(promise, timeout);
        }

        public static IEnumerator Yield(this IThenable thenable)
        {
            if (thenable == null)
                return null;

            // The thenable's Then() supplies the underlying future; a null result is treated like
            // a missing promise.
            IFuture promise = thenable.Then();
            if (promise == null)
                return null;

            if (IsDone(promise))
                return null;

            return promise as IEnumerator ?? new PromiseYield(promise);
        }

        public static IEnumerator Yield(this IThenable thenable, int timeout)
        {
            if (thenable == null)
                return null;

            IFuture promise = thenable.Then();
            if (promise == null)
                return null;

            if (IsDone(promise))
                return null;

            if (timeout < 0)
                return promise as IEnumerator ?? new PromiseYield(promise);
            return new PromiseYieldTimeout(promise, timeout);
        }

        /// <summary>
        /// The returned Future is created pending and handed, with the delay, to
        /// PromiseProcess.Current.Delay.
        /// </summary>
        public static Future Delay(TimeSpan delay)
        {
            Future promise = Create();
            PromiseProcess.Current.Delay(promise, delay);
            return promise;
        }

        public static Future Delay(float value, TimeUnitType unitType)
        {
            Future promise = Create();
            PromiseProcess.Current.Delay(promise, TimeUnit.Create(value, unitType));
            return promise;
        }

        public static Future Delay(double value, TimeUnitType unitType)
        {
            Future promise = Create();
            PromiseProcess.Current.Delay(promise, TimeUnit.Create(value, unitType));
            return promise;
        }

        /// <summary>
        /// Seconds are converted with TimeSpan.FromSeconds, so Delay(1.5f) asks for a 1500
        /// millisecond delay.
        /// </summary>
        public static Future Delay(float seconds)
        {
            Future promise = Create();
            PromiseProcess.Current.Delay(promise, TimeSpan.FromSeconds(seconds));
            return promise;
        }

        public static Future Delay(double seconds)
        {
            Future promise = Create();
            PromiseProcess.Current.Delay(promise, TimeSpan.FromSeconds(seconds));
            return promise;
        }

        /// <summary>
        /// Tap, Catch, CatchAny, Error and Finally only register a callback on the given promise
        /// and return that same promise, so callbacks chained this way all watch the original
        /// promise and not a derived one.
        /// </summary>
        public static IFuture Tap(this IFuture promise, Action onResolved)
        {
            promise.Done(onResolved);
            return promise;
        }

        public static IFuture<T> Tap<T>(this IFuture<T> promise, Action onResolved)
        {
            promise.Done(onResolved);
            return promise;
        }

        public static IFuture<T> Tap<T>(this IFuture<T> promise, Action<T> onResolved)
        {
            promise.Done(onResolved);
            return promise;
        }

        public static IFuture Catch(this IFuture promise, Action onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture Catch(this IFuture promise, Action<object> onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture<T> Catch<T>(this IFuture<T> promise, Action onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture<T> Catch<T>(this IFuture<T> promise, Action<object> onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture CatchAny(this IFuture promise, Action<object> onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture<T> CatchAny<T>(this IFuture<T> promise, Action<object> onRejected)
        {
            promise.Fail(onRejected);
            return promise;
        }

        public static IFuture Error<TError>(this IFuture promise, Action<TError> onRejected)
        {
            promise.FailType<TError>(onRejected);
            return promise;
        }

        public static IFuture<T> Error<T, TError>(this IFuture<T> promise, Action<TError> onRejected)
        {
            promise.FailType<TError>(onRejected);
            return promise;
        }

        public static IFuture Finally(this IFuture promise, Action always)
        {
            promise.Always(always);
            return promise;
        }

        public static IFuture<T> Finally<T>(this IFuture<T> promise, Action always)
        {
            promise.Always(always);
            return promise;
        }

        /// <summary>
        /// The resource is disposed once the promise settles either way.
        /// </summary>
        public static IFuture<T> Using<T>(IFuture<T> promise, IDisposable resource)
        {
            // A null resource attaches nothing, and the promise is returned as is.
            if (resource != null)
                promise.Always(resource.Dispose);
            return promise;
        }

        /// <summary>
        /// Both callbacks are registered on the same promise, which is then returned; no new
        /// promise follows their results.
        /// </summary>
        public static IFuture<T> Then<T>(this IFuture<T> promise, Action<T> onResolved, Action<object> onRejected)
        {
            promise.Done(onResolved);
            promise.Fail(onRejected);
            return promise;
        }

        /// <summary>
        /// Blocks execution until the promise is resolved or rejected, or until msTimeout elapses if it's not -1.
        /// </summary>
        /// <param name="thenable"></param>
        /// <param name="msTimeout"></param>
        /// <returns>whether the promise is done (true) or timed out</returns>
        public static bool Wait(this IThenable thenable, int msTimeout = -1)
        {
            if (thenable == null)
                return false;

            IFuture promise = thenable.Then();
            if (promise == null)
                return false;

            // A promise that is already settled returns true without touching its wait handle;
            // only a pending one blocks on Process.Current.Wait.
            if (promise.State != PromiseState.Pending)
                return true;

            return Process.Current.Wait(promise.WaitHandle, msTimeout);
        }

        public static bool Wait(this IFuture promise, int msTimeout = -1)
        {
            if (promise == null)
                return false;

            if (promise.State != PromiseState.Pending)
                return true;

            return Process.Current.Wait(promise.WaitHandle, msTimeout);
        }

        public static IFuture All(IEnumerable<IFuture> promises)
        {
            if (promises == null)
                return Resolve();

            // Lists go straight to the IList overload; any other sequence is first copied into a
            // pooled DynamicArray.
            IList<IFuture> list = promises as IList<IFuture>;
            if (list != null)
            {
                return All(list);
            }

            // The pooled buffer is read only by the registration loop of the IList overload and is
            // not captured by its callbacks, so releasing it when the using block ends leaves the
            // handlers working on the promises themselves.
            using (DynamicArray<IFuture> buffer = DynamicArray<IFuture>.Get())
            {
                buffer.AddRange(promises);
                return All((IList<IFuture>)buffer);
            }
        }

        public static IFuture All(IList<IFuture> promises)
        {
            // count is captured by onResolved and counts down once per resolved input: with three
            // inputs, the third resolution takes it from 1 to 0 and resolves retVal. An empty list
            // resolves at once with the shared instance.
            int count = promises.Count;
            if (count < 1)
                return Resolve();
            Future retVal = Create();
            Action onResolved = () =>
            {
                if (--count <= 0)
                    retVal.Resolve();
            };
            // The first rejection rejects retVal; the Pending check turns any later rejection, or
            // one that arrives after everything resolved, into a no-op.
            Action<object> onRejected = e =>
            {
                if (retVal.State == PromiseState.Pending)
                    retVal.Reject(e);
            };
            // The loop bound is copied to n, so decrements of count made by onResolved cannot
            // shorten the loop.
            for (int i = 0, n = count; i < n; i++)
            {
                IFuture item = promises[i];
                item.Fail(onRejected);
                item.Done(onResolved);
            }
            return retVal;
        }

        public delegate TResult ListFunction<T, TResult>(T value, int index, int count);

        /// <summary>
        /// Calls func once per value, passing its index and the total, and collects each result at
        /// that index in a new array. An empty or null list resolves with the shared empty array.
        /// </summary>
        public static IFuture<TResult[]> All<T, TResult>(IList<T> values, ListFunction<T, IThenable<TResult>> func)
        {
            int count = values == null ? 0 : values.Count;
            if (count < 1)
                return Resolve(Arrays<TResult>.Empty);

            var retVal = Create<TResult[]>();
            Action<object> onRejected = e =>
                {
                    if (retVal.State == PromiseState.Pending)
                        retVal.Reject(e);
                };
            TResult[] results = new TResult[count];
            for (int i = 0, n = count; i < n; i++)
            {
                // index is copied on each pass so that every Done callback writes into its own
                // slot.
                int index = i;
                T value = values[i];

                IThenable<TResult> result = func(value, index, count);
                // A null thenable counts as finished with default(TResult): for three values where
                // the second returns null, results[1] stays default and count drops from 3 to 2.
                if (result == null)
                {
                    count--;
                    results[index] = default(TResult);
                    if (count == 0)
                        retVal.Resolve(results);
                    continue;
                }

                var promise = result.Then();

                switch (promise.State)
                {
                    case PromiseState.Pending:
                        promise.Done(x =>
                            {
                                count--;
                                results[index] = x;
                                if (count == 0)
                                    retVal.Resolve(results);
                            });
                        promise.Fail(onRejected);
                        break;
                    // An already rejected thenable rejects retVal right away, but the loop still
                    // calls func for the remaining values.
                    case PromiseState.Rejected:
                        onRejected(promise.Reason);
                        break;
                    // An already resolved thenable is stored directly; when it is the last one
                    // outstanding, count reaches 0 and retVal resolves with the full array.
                    case PromiseState.Resolved:
                        count--;
                        results[index] = promise.Result;
                        if (count == 0)
                            retVal.Resolve(results);
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Calls func for each value in order; once a call returns a pending thenable,
        /// the remaining calls are chained after it.
        /// </summary>
        public static IFuture Each<T>(IList<T> values, ListFunction<T, object> func)
        {
            IFuture promise = null;
            int i = 0;
            int count = values == null ? 0 : values.Count;
            for (; i < count; i++)
            {
                int index = i;
                T value = values[i];

                object retVal = func(value, index, count);

                if (retVal == null)
                    continue;

                IThenable thenable = retVal as IThenable;
                if (thenable == null)
                    continue;

                promise = thenable.Then();

                if (promise.State == PromiseState.Rejected)
                    return promise;
                if (promise.State == PromiseState.Pending)
                    break;
            }

            i++; // skip 'i' because it was already called
            // If the first loop ran to the end, i is now count + 1 and this loop does not run, so
            // promise is only dereferenced here after a pending one was found.
            for (; i < count; i++)
            {
                int index = i;
                T value = values[i];
                // Each later call is chained with Then onto the previous link, and the per-pass
                // copies of value and index give every lambda its own item.
                promise = promise.Then(() =>
                    {
                        return func(value, index, count);
                    });
            }
            // When no thenable was returned, the shared resolved Future is given; otherwise the
            // last future obtained is returned.
            return promise ?? Resolve();
        }
    }
}
