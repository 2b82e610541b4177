/*
 * Promise chaining and coroutine bridging built on a base Future type. Deferred<TResult> chains
 * work through its Then overloads, each of which creates a fresh deferred, forwards success
 * through Done and forwards rejection through CatchAny. It also works as an IEnumerator, so a
 * coroutine can yield on it until it settles. PromiseHelpers wraps IEnumerators in a routine proxy
 * whose exit state settles a deferred; WhenFunc, While, Delay and TweenFloat are built on that
 * bridge. CancelableDeferred keeps the callbacks that Cancel runs, and PromiseIEnumerator builds
 * its promise only on the first MoveNext.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brineria;
using Brineria.Motion;
using BRARIMEX;

namespace Promises
{
	public class Deferred<TResult> : Future<TResult>, IEnumerator, IPromise<TResult> { 

		/// <summary>
		/// Shared rejected instance; the static constructor rejects it with a null reason before
		/// any code can read it, and `new` hides the base member of the same name.
		/// </summary>
		new public readonly static Deferred<TResult> Rejection = new Deferred<TResult>();

		static Deferred() {
			Rejection.Reject(null);
		}

		#region IEnumerator

		object IEnumerator.Current {
			get { return null; }
		}

		/// <summary>
		/// Returns true while pending, so a coroutine runner yielding on this deferred keeps
		/// waiting each step until it resolves or rejects; Current is always null.
		/// </summary>
		bool IEnumerator.MoveNext() {
			return State == PromiseState.Pending;
		}

		#endregion

		/// <summary>
		/// A null next returns this unchanged. Pending registers a then-handler and a
		/// reject-handler on a new Deferred. Resolved runs next at once, turning a null return into
		/// a resolved promise and a thrown exception into a rejected one. Rejected returns this so
		/// the rejection flows on.
		/// </summary>
		public IPromise Then(System.Func<IPromise> next) {
			
			if(next == null) {
				return this;
			}
			
			switch (State) {
				
				case PromiseState.Pending:
					
					Deferred deferred = new Deferred();
					
					AddHandler( Handler.Then(deferred, next) );
					AddHandler( Handler.Reject(deferred) );
					
					return deferred;
					
				case PromiseState.Resolved:

					IPromise returnedPromise;

					try { 
						returnedPromise = next();
						if(returnedPromise == null) {
							return Defer.Resolve();
						}
					} catch (System.Exception ex) {
						returnedPromise = Defer.Reject(ex);
					}

					return returnedPromise;
				
				case PromiseState.Rejected:
					return this;
					
				default:
					throw new PromiseStateException(this);
			}
		}

		/// <summary>
		/// Maps the result through doneFilter into a new deferred and forwards rejection; for
		/// example, a result of 3 with x =&gt; x * 2 resolves the returned promise with 6.
		/// </summary>
		public IPromise<TResult> Then(System.Func<TResult, TResult> doneFilter)
		{
			Deferred<TResult> nextDeferred = new Deferred<TResult>();

			Done((x) => nextDeferred.Resolve(doneFilter(x)));
			this.CatchAny(nextDeferred.Reject);

			return nextDeferred;
		}

		public IPromise<TNextResult> Then<TNextResult>(System.Func<TResult, TNextResult> doneFilter)
		{
			Deferred<TNextResult> nextDeferred = new Deferred<TNextResult>();

			Done((x) => nextDeferred.Resolve(doneFilter(x)));
			this.CatchAny(nextDeferred.Reject);

			return nextDeferred;
		}
			
		/// <summary>
		/// The promise returned by the factory drives nextDeferred, so the outer chain settles only
		/// when that inner promise settles, not when this one resolves.
		/// </summary>
		public IPromise Then(System.Func<TResult, IPromise> nextPromiseFactory)
		{
			Deferred nextDeferred = new Deferred();

			this.Done((x) => nextPromiseFactory(x).Tap(nextDeferred.Resolve).CatchAny(nextDeferred.Reject));
			this.CatchAny(nextDeferred.Reject);

			return nextDeferred;
		}

		public IPromise<TNextResult> Then<TNextResult>(System.Func<TResult, IPromise<TNextResult>> nextPromiseFactory)
		{
			Deferred<TNextResult> nextDeferred = new Deferred<TNextResult>();

			this.Done((x) => 
				nextPromiseFactory(x).Tap<TNextResult>((Value) => nextDeferred.Resolve(Value))
					.CatchAny(nextDeferred.Reject));
			
			this.CatchAny(nextDeferred.Reject);

			return nextDeferred;
		}

		/// <summary>
		/// Returns the instance to pending without touching registered handlers or the result;
		/// CreateOrRetryClear and RejectClear call Clear first, then this.
		/// </summary>
		public void Reset() {
			error = null;
			state = PromiseState.Pending;
		}

		/// <summary>
		/// Runs base cleanup, then drops the stored result so a reused instance holds no stale
		/// value.
		/// </summary>
		public override void Clear () {
			base.Clear ();
			result = default(TResult);
		}

	}

	public static class PromiseHelpers {
		/// <summary>
		/// Each Tap registers the callback and returns the same promise, so calls can be chained on
		/// one instance.
		/// </summary>
		public static IPromise Tap(this IPromise promise, System.Action onResolved)
		{
			promise.Done(onResolved);
			return promise;
		}

		public static IPromise<T> Tap<T>(this IPromise<T> promise, System.Action onResolved)
		{
			promise.Done(onResolved);
			return promise;
		}

		public static IPromise<T> Tap<T>(this IPromise<T> promise, System.Action<T> onResolved)
		{
			promise.Done(onResolved);
			return promise;
		}

		public static IPromise<T> Catch<T>(this IPromise<T> promise, System.Action<object> onRejected)
		{
			promise.Fail(onRejected);
			return promise;
		}

		/// <summary>
		/// Rejects when the promise or the resolved result is null; otherwise runs action with the
		/// result and passes the same result on.
		/// </summary>
		public static IPromise<T> ThenPerformAction<T>(this IPromise<T> promise, System.Action<T> action) where T : class
		{
			if (promise == null)
				return Defer.Reject<T>("Incoming promise was null");

			return promise.Then((T result) => {
				if (result == null)
					return Defer.Reject<T>("Param passed to perform action with is NULL");

				if (action != null)
					action(result);
				
				return Defer.Resolve<T>(result);
			});
		}

		public static IPromise ThenPerformAction(this IPromise promise, System.Action action) {
			// This check runs before the null promise check, so a null action hands back even a
			// null promise as it is.
			if (action == null) return promise; // If action is NULL, don't worry about the promise. Just pass it on.
			
			if (promise == null)
				return Defer.Reject("Incoming promise was null");

			promise.Done(action);
			return promise;
		}

		#region NewIfFail

		/// <summary>
		/// The first promise's value resolves def directly. On failure, secondPromise is called and
		/// its result must cast to IPromise&lt;T&gt;; a null function or a failed cast rejects def
		/// with a message.
		/// </summary>
		public static IPromise<T> NewIfFail<T>(this IPromise<T> firstPromise, System.Func<IPromise> secondPromise) {

			Deferred<T> def = new Deferred<T>();
			
			firstPromise.Tap((T a) => {def.Resolve(a);}).Fail((e) => {
				
				if (secondPromise == null) {
					def.Reject("Secondary promise function was null"); return;
				}
				
				IPromise<T> promise = secondPromise() as IPromise<T>;
				
				if (promise == null) {
					def.Reject("Failed to cast secondary promise to generic type T"); return;
				}

				promise.Tap((T a) => {def.Resolve(a);}).Fail((s) => {def.Reject(s);});
				});
			
			return def;
		}
		
		/// <summary>
		/// A rejection of firstPromise runs secondPromise, and def then follows the promise it
		/// returns.
		/// </summary>
		public static IPromise NewIfFail(this IPromise firstPromise, System.Func<IPromise> secondPromise) {
			Deferred def = new Deferred();
			
			firstPromise.Done(def.Resolve);
			firstPromise.Catch((e) => {

				IPromise promise = secondPromise();
				
				if (promise == null) {
					def.Reject("Failed to cast secondary promise to generic type T"); return;
				} else {
					promise.Done(def.Resolve);
					promise.CatchAny(def.Reject);
				}
			});

			return def;
		}

		/// <summary>
		/// Plays the coroutine through a proxy. A Stop exit rejects with "STOP" and a Complete exit
		/// resolves; any other exit state leaves the deferred pending.
		/// </summary>
		public static IPromise AsPromise(this IEnumerator coroutine) {
			// If nothing is passed, then just reject immediately.
			if (coroutine == null) return Defer.Reject();
			
			// If it's already a promise, return it now.
			if (coroutine is IPromise) return coroutine as IPromise;

			var def = new Deferred();
			var proxy = coroutine.AsProxy();

			System.Action<Brineria.Routine> onCoroutineExit = (r) => {
				switch (r.State) {
				case Brineria.RoutineState.Stop:
					def.Reject("STOP");
					break;
				case Brineria.RoutineState.Complete:
					def.Resolve();
					break;
				}
			};
			// The listener is removed once def settles, so the proxy holds no handler after the
			// result is known.
			def.Always(() => proxy.OnExitEvents -= onCoroutineExit);
			proxy.OnExitEvents += onCoroutineExit;
			proxy.Play(replay : true);

			return def;
		}

		/// <summary>
		/// On Stop, IsCanceled tells a cancel-driven stop apart from a plain stop; a Complete exit
		/// resolves even after a cancel.
		/// </summary>
		public static ICancelablePromise AsCancelable(this IEnumerator coroutine) {
			
			// It is possible for coroutine to be passed as a cancelable promise instead of just an enumerator
			// If so, just return the cancelable promise.
			if (coroutine is ICancelablePromise) return coroutine as ICancelablePromise;
			
			var def = new CancelableDeferred();
			var proxy = coroutine.AsProxy();
			
			System.Action<Brineria.Routine> onCoroutineExit = (r) => {
				switch (r.State) {
					case Brineria.RoutineState.Stop:
						// Only reject this promise, when we did not cancel it. A coroutine may exit with Stop however, if we canceled it.
						if (def.IsCanceled) def.Cancel(); else def.Reject("STOP");
						break;
					case Brineria.RoutineState.Complete:
						// Yes its possible for coroutines to complete even when they have been canceled.
						def.Resolve();
						break;
				}
			};
			
			
			def.Always(() => proxy.OnExitEvents -= onCoroutineExit); // Clean up the listener when this promise completes/rejects/cancels.
			
			// This cancels the coroutine from within the promise context.
			def.Canceled(() => proxy.Stop());
			
			proxy.OnExitEvents += onCoroutineExit;
			proxy.Play(replay : true);
			
			return def;
		}

		/// <summary>
		/// Calls func once per coroutine step and finishes on the first step where it returns true.
		/// </summary>
		static IEnumerator WaitForEvent(System.Func<bool> func) {
			while (func() == false) {
				yield return null;
			}
		}

		/// <summary>
		/// Runs action on each step while func stays true; a null action only makes it wait.
		/// </summary>
		static IEnumerator DoWhile(System.Func<bool> func, System.Action action) {
			while (func()) {
				if(action != null)
					action();
				yield return null;
			}
		}

		#endregion

		#region WHEN FUNC(S)

		public static IPromise WhenFunc(System.Func<bool> func) {
			return WaitForEvent(func).AsPromise();
		}

		public static ICancelablePromise WhenFuncCancelable(System.Func<bool> func) {
			return WaitForEvent(func).AsCancelable();
		}

		/// <summary>
		/// Resolves on whichever comes first, the condition or the timeout, and never rejects. For
		/// example, with timeout 2 and a func that stays false, it resolves after 2 seconds. The
		/// IsResolved guard keeps the later path from resolving again.
		/// </summary>
		public static IPromise WhenFunc(System.Func<bool> func, float timeout) {
			
			Deferred deferred = new Deferred();
			
			WaitForEvent(func).AsPromise().Done(() => {
				if(deferred != null && !deferred.IsResolved())
					deferred.Resolve();
			});

			Delay(timeout).Done(() => {
				if(deferred != null && !deferred.IsResolved())
					deferred.Resolve();
			});

			return deferred;
		}

		#endregion
			
		#region STATEMENTCHECK

		/// <summary>
		/// func is evaluated once, right away, and the promise returned is already settled.
		/// </summary>
		public static IPromise StatementCheck (System.Func<bool> func, string error = "") {
			if(func()) {
				return Defer.Resolve();
			}
			else {
				return Defer.Reject(error);
			}
		}

		public static IPromise<T> StatementCheck<T>(System.Func<bool> func, T parameter) {
			if(func()) {
				return Defer.Resolve(parameter);
			}
			else {
				return Defer.Reject<T>("Statement failed. Rejecting");
			}
		}
		#endregion

		/// <summary>
		/// The condition is read when IfStatement is called, not when the returned function is
		/// later invoked.
		/// </summary>
		public static System.Func<IPromise> IfStatement(System.Func<bool> func, System.Func<IPromise> promise) {
			if(func()) {
				return promise;
			}
			return () => {
				return Defer.Resolve();
			};
		}
		
		/// <summary>
		/// A null parameter rejects before func is evaluated; value-type parameters never hit this
		/// check.
		/// </summary>
		public static IPromise<T> IfStatement<T>(System.Func<bool> func, System.Func<IPromise<T>> promise, T parameter) {

			if(parameter == null)
				return Defer.Reject<T>("IfStatement error: Parameter is null");

			if(func()) {
				return promise();
			}
			return Defer.Resolve(parameter);
		}

		/// <summary>
		/// Waits for next when func is true and then resolves with parameter, discarding next's own
		/// outcome; a rejection is forwarded.
		/// </summary>
		public static IPromise<T> IfStatement<T>(System.Func<bool> func, System.Func<IPromise> next, T parameter) {

			if(func()) {
				IPromise N = next();
				
				Deferred<T> deferred = new Deferred<T>();
				
				N.Done(() => deferred.Resolve(parameter));
				N.CatchAny(deferred.Reject);

				return deferred;
			}
			else {
				return Defer.Resolve(parameter);
			}
		}

		/// <summary>
		/// Replays a two-step MultiplyWork: a WaitForSeconds of time, then resolving def. For
		/// example, 1.5f.Delay() resolves about 1.5 seconds later.
		/// </summary>
		public static IPromise Delay (this float time) {

			Deferred def = new Deferred();

			new MultiplyWork() {
				() => new WaitForSeconds(time),
				() => def.Resolve()
			}.Replay(true);
			
			return def;
		}

		/// <summary>
		/// Replaces input's completion with a fixed value, so input resolving yields subject and
		/// input rejecting rejects the result.
		/// </summary>
		public static IPromise<T> Transform<T>(this IPromise input, T subject) {
			Deferred<T> deferred = new Deferred<T>();
			
			input.Done(() => deferred.Resolve(subject));
			input.CatchAny(deferred.Reject);

			return deferred;
		}

		public static IPromise While( System.Func<bool> statement, System.Action action) {
			return DoWhile(statement, action).AsPromise();
		}
			
		/// <summary>
		/// Runs action every step until def is canceled; this code only ever cancels def, never
		/// resolves it.
		/// </summary>
		public static ICancelablePromise While( System.Action action ) {
			CancelableDeferred def = new CancelableDeferred();
			
			While(() => !def.IsCanceled, action);

			return def;
		}

		/// <summary>
		/// A null instance yields a new deferred. A pending one is rejected first so waiting
		/// handlers settle, then it is cleared and set back to pending.
		/// </summary>
		public static Deferred<T> CreateOrRetryClear <T>(this Deferred<T> instance) {
			if(instance == null)
				return new Deferred<T>();
			
			if(instance.IsPending())
				instance.Reject(null);
			
			instance.Clear();
			instance.Reset();

			return instance;
		}

		public static Deferred RejectClear (this Deferred instance) {
			if(instance == null)
				return null;
			
			if(instance.IsPending())
				instance.Reject("RejectClear");
			
			instance.Clear();
			instance.Reset();

			return instance;
		}
		
		public static Deferred<T> RejectClear <T>(this Deferred<T> instance) {
			if(instance == null)
				return null;
			
			if(instance.IsPending())
				instance.Reject("RejectClear");
			
			instance.Clear();
			instance.Reset();
			
			return instance;
		}
		
		/// <summary>
		/// Resolves only a pending instance and reports whether it did.
		/// </summary>
		public static bool TryResolve(this Deferred instance) {
			if(instance == null) return false;
			if(instance.State != PromiseState.Pending) return false;

			instance.Resolve();
			return true;
		}

		public static bool TryResolve<T>(this Deferred<T> instance, T result) {
			if(instance == null) return false;
			if(instance.State != PromiseState.Pending) return false;
			
			instance.Resolve(result);
			return true;
		}

		/// <summary>
		/// A null promise counts as not working.
		/// </summary>
		public static bool IsWorking (this IPromise instance) {
			if(instance == null)
				return false;
			return instance.IsPending();
		}

		/// <summary>
		/// Resolves with the same list once every promise has settled, whether resolved or
		/// rejected; a null or empty list resolves at once. Each Always callback rechecks the whole
		/// list, and the IsPending guard stops later callbacks from resolving twice. For example,
		/// with three promises, the third one to settle triggers the resolve.
		/// </summary>
		public static IPromise<IList<IPromise>> WhenAll(this IList<IPromise> promises) {
			var def = new Deferred<IList<IPromise>>();
			
			if(promises == null || promises.Count == 0) {
				def.Resolve(promises);
			} else {
				foreach (var p in promises) {
					p.Always(() => {
						if(promises.All(p_ => !p_.IsPending()) && def.IsPending())
							def.Resolve(promises);
					});
				}
			}
			
			return def;
		}
		
		// This is a barebones version. Manually adding them after could lead to strange results if they resolve while some were not added yet.
		public static IPromise<List<IPromise>> WhenAllSucceed(List<IPromise> promises) {
			var def = new Deferred<List<IPromise>>();
			
			foreach (var p in promises) {
				p.Done(() => {
					lock(promises) {
						if(promises.All(p_ => p_.IsResolved()) && !def.IsResolved())
							def.Resolve(promises);
					}
				});
			}
			
			return def;
		}

		/// <summary>
		/// Each step advances the timeline by Time.deltaTime, eases the progress and maps it into
		/// from..to. For example, from 0 to 10 with an eased value of 0.25 gives 2.5. The loop ends
		/// when Advance returns false, on cancel, or at once when actionWithFloat is null, and it
		/// resolves only if not canceled.
		/// </summary>
		public static ICancelablePromise TweenFloat(float from, float to, float duration, System.Action<float> actionWithFloat, IEasing ease = null) {
			Timeline tl = new Timeline() { Duration = duration }; tl.Play();
			
			CancelableDeferred promise = new CancelableDeferred();
			
			WhenFunc(() => {
				if(actionWithFloat == null) return true;
				if(promise.IsCanceled) return true;
				
				bool status = tl.Advance(Time.deltaTime);
				
				float value = tl.Evaluate(ease);
				float realvalue = from + (to-from) * value;
				
				actionWithFloat(realvalue);
				if(!status) return true;
				return false;

			}).Done(() => { 
				if(!promise.IsCanceled) promise.Resolve(); 
			});
			
			// Return a promise, when the tween is done.
			return promise;
		}

	}

	/// <summary>
	/// Wraps a promise factory for coroutine use; Current is the promise, and Reset does nothing,
	/// so the factory runs once per instance.
	/// </summary>
	public class PromiseIEnumerator : IEnumerator {

		public IFuture Promise { get; protected set; }
		public System.Func<IFuture> PromiseFunc { get; protected set; }
		public bool MovedOnce { get; protected set; }

		public PromiseIEnumerator (System.Func<IFuture> promiseFunc) {
			this.PromiseFunc = promiseFunc;
		}

		#region IEnumerator implementation

		/// <summary>
		/// The first call builds the promise unless one is already set. A null factory result ends
		/// iteration at once; otherwise iteration continues while the promise is pending.
		/// </summary>
		public bool MoveNext () {
			if(!MovedOnce) {
				MovedOnce = true;
				if(Promise == null) {
					Promise = this.PromiseFunc();
				}
			}
			
			if (Promise == null) {
				return false;
			} else {
				return Promise.State == PromiseState.Pending;
			}
		}

		public void Reset () {
			// Nope.
		}

		public object Current {
			get { return Promise; }
		}

		#endregion
	}

	/// <summary>
	/// Adds cancel callbacks on top of Deferred; cancelling sets a flag and runs callbacks but does
	/// not change the promise state itself.
	/// </summary>
	public class CancelableDeferred : Deferred, IEnumerator, ICancelablePromise {

		protected List<System.Action> onCancel = new List<System.Action> ();

		public CancelableDeferred() {
			// Nothing to do here.
		}

		/// <summary>
		/// Sets canceled to true and calls all onCancel events.
		/// </summary>
		public void Cancel() {
			// The flag is set before the callbacks run, so a callback that checks IsCanceled sees
			// true; callbacks run in registration order and null entries are skipped.
			IsCanceled = true;
			if(onCancel != null) {
				for(int i = 0; i < onCancel.Count; i++) {
					System.Action act = onCancel[i];
					if(act != null) {
						act();
					}
				}
			}
		}

		#region ICancelablePromise implementation

		public bool IsCanceled { get; private set; }

		/// <summary>
		/// Only stores the callback, so one added after Cancel has run is not called until Cancel
		/// runs again.
		/// </summary>
		public IPromise Canceled (System.Action callback) {
			this.onCancel.Add(callback);
			return this;
		}

		#endregion
	}

	public static class CancelablePromiseHelpers {
	
		/// <summary>
		/// Returns false for null or an already canceled promise, so repeated calls cancel only
		/// once.
		/// </summary>
		public static bool TryCancel (this ICancelablePromise cancelable) {
			if(cancelable == null) {
				return false;
			}
			if(cancelable.IsCanceled) {
				return false;
			}
			cancelable.Cancel();
			return true;
		}

	}

}
