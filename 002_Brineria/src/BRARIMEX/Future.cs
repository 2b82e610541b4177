/*
 * Implements an untyped promise: an operation with no value that starts pending and settles once,
 * either resolved or rejected with a reason object. While it is pending, the subscription and
 * chaining methods queue Handler records in a growable array. Once it has settled, they run the
 * callback at once or return a promise derived from the current state. Resolve and Reject walk the
 * queue and run each handler whose flag matches the outcome, zeroing that flag first; they then
 * clear the queue and signal the optional wait event. Chaining methods create a child promise and
 * queue one handler per outcome, so the child settles when this one does, while each Handler
 * carries a cached Invoker that performs the typed casts and reports whether the argument fit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BRARIMEX.Collections;

namespace BRARIMEX
{
	public class Future : IPromiseInfo, IFuture
	{
		/// <summary>
		/// Shared no-op delegates that callers can pass where a callback is required.
		/// </summary>
		public static readonly Action EmptyHandler = delegate { };

		public static readonly Action<Exception> EmptyExceptionHandler = delegate { };

		/// <summary>
		/// Rejection reason, written only by Reject, so it stays null while pending, after Resolve,
		/// or after Reject(null).
		/// </summary>
		protected object error;
		protected PromiseState state;

		/// <summary>
		/// Queued handlers, created on the first AddHandler; null or empty means nothing is
		/// waiting. Resolve and Reject clear it after dispatch.
		/// </summary>
		protected DynamicArray<Handler> handlers;
		/// <summary>
		/// Created lazily by WaitHandle and disposed by NotifyWaitEvent once the promise settles;
		/// volatile so readers see the latest reference.
		/// </summary>
		protected volatile ManualResetEvent waitEvent;

		public Future() { }

		/// <summary>
		/// Runs the executer synchronously with Resolve and Reject as its callbacks; an exception
		/// escaping it rejects the promise with that exception.
		/// </summary>
		public Future(PromiseExecuter executer)
		{
			try
			{
				executer(Resolve, Reject);
			}
			catch (Exception e)
			{
				Reject(e);
			}
		}

		public int ID
		{
			get { return 0; }
		}

		public object Reason
		{
			get { return error; }
		}

		public PromiseState State
		{
			get { return state; }
		}

		public bool IsPending
		{
			get { return state == PromiseState.Pending; }
		}

		public WaitHandle WaitHandle
		{
			get
			{
				// A handle is only handed out while pending; after settlement the event has
				// already been set and disposed by NotifyWaitEvent.
				if (state != PromiseState.Pending)
				{
					throw new PromiseStateException(this, "Promise has to be pending to use WaitHandle!");
				}

				// The volatile field is read once so the null check and the return use the same
				// instance.
				var handle = waitEvent;

				if (handle == null)
				{
					handle = new ManualResetEvent(false);

					waitEvent = handle;
				}

				return handle;
			}
		}

		/// <summary>
		/// Already a future, so no wrapper is needed.
		/// </summary>
		public IFuture Then()
		{
			return this;
		}

		public void Done(Action onResolved)
		{
			if (onResolved == null)
			{
				return;
			}

			// A rejected promise ignores the callback; a resolved one runs it at once on the
			// calling thread.
			switch (state)
			{
				case PromiseState.Pending:
					AddHandler(Handler.Action(onResolved, true, false));
					break;
				case PromiseState.Resolved:
					onResolved();
					break;
			}
		}

		public void Fail(Action onRejected)
		{
			if (onRejected == null)
			{
				return;
			}

			// Mirror of Done for the rejected outcome; this callback receives no reason.
			switch (state)
			{
				case PromiseState.Pending:
					AddHandler(Handler.Action(onRejected, false, true));
					break;
				case PromiseState.Rejected:
					onRejected();
					break;
			}
		}

		public void Fail(Action<object> onRejected)
		{
			if (onRejected == null)
			{
				return;
			}

			switch (state)
			{
				// Overload resolution picks the non-generic Action<object> factory, so this is
				// stored as ObjectAction, and Reject passes it the reason and always counts it as
				// handled.
				case PromiseState.Pending:
					AddHandler(Handler.Action(onRejected, false, true));
					break;
				case PromiseState.Rejected:
					onRejected(error);
					break;
			}
		}

		public void FailType<T>(Action<T> onRejected)
		{
			if (onRejected == null)
			{
				return;
			}

			switch (state)
			{
				case PromiseState.Pending:
					// Stored as a reject-only GenericAction whose invoker returns false when the
					// reason is not a T, so such a reason is neither delivered nor counted as
					// handled; for example, an InvalidOperationException reason skips a
					// FailType<ArgumentException> callback.
					AddHandler(Handler.Reject(onRejected));
					break;
				case PromiseState.Rejected:
					// Same type test for a promise that is already rejected.
					if (error is T) onRejected((T) error);
					break;
			}
		}

		public void Always(Action always)
		{
			switch (state)
			{
				// With a null action the handler's instance is null, so AddHandler drops it.
				case PromiseState.Pending:
					AddHandler(Handler.Action(always, true, true));
					break;
				case PromiseState.Rejected:
				case PromiseState.Resolved:
					// Exceptions from an immediate call are written to standard error rather than
					// thrown.
					try
					{
						always();
					}
					catch (Exception e)
					{
						Console.Error.Write("Unhanded promise exception: " + e);
					}

					break;
			}
		}

		public void Always(IResolvable resolvable)
		{
			if (resolvable == null)
			{
				return;
			}

			switch (state)
			{
				case PromiseState.Pending:
					// One handler with both flags: Resolve calls resolvable.Resolve(), and Reject
					// casts the same object to IRejectable and passes it the reason.
					AddHandler(Handler.Always(resolvable));
					break;
				case PromiseState.Resolved:
					resolvable.Resolve();
					break;
				case PromiseState.Rejected:
					resolvable.Reject(error);
					break;
			}
		}

		public IFuture Then(Func<object> function)
		{
			if (function == null)
			{
				return this;
			}

			switch (state)
			{
				case PromiseState.Pending:
					// Rejection is not passed to the function; the new promise is rejected by a
					// second handler that forwards the rejection.
					var promise = Promise.Create();

					AddHandler(Handler.Then<object>(promise, function));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					// Rejection passes through unchanged: the same promise is returned rather than
					// a new rejected one.
					return this;
				case PromiseState.Resolved:
					try
					{
						// A result that is not an IThenable, including null, yields a fresh
						// resolved promise; a thenable result is adopted through its Then().
						var value = function() as IThenable;

						if (value == null)
						{
							return Promise.Resolve();
						}

						return value.Then();
					}
					catch (Exception e)
					{
						return Promise.Reject(e);
					}
			}

			// Reached only for a state value outside the three handled cases.
			throw new PromiseStateException(this);
		}

		public IFuture Then(Func<IThenable> function)
		{
			if (function == null)
			{
				return this;
			}

			switch (state)
			{
				case PromiseState.Pending:
					var promise = Promise.Create();

					// T is IThenable here, so the invoker takes its Func<TR> branch and then
					// adopts the returned thenable; a null result just resolves the child,
					// matching the resolved case below.
					AddHandler(Handler.Then<IThenable>(promise, function));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					return this;
				case PromiseState.Resolved:
					try
					{
						var value = function();

						if (value == null)
						{
							return Promise.Resolve();
						}

						return value.Then();
					}
					catch (Exception e)
					{
						return Promise.Reject(e);
					}
			}

			throw new PromiseStateException(this);
		}

		public IFuture<T> Return<T>(Func<T> function)
		{
			if (function == null)
			{
				// Unlike the untyped Then overloads, a null function yields a rejected promise
				// instead of this one.
				return Promise.Reject<T>("Function is null!");
			}

			switch (state)
			{
				case PromiseState.Pending:
					var promise = Promise.Create<T>();

					// On resolution the invoker runs function and hands its result to the new
					// promise.
					AddHandler(Handler.Then(promise, function));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					// The reason is copied into a fresh typed rejected promise because the result
					// must be an IFuture<T>.
					return Promise.Reject<T>(error);
				case PromiseState.Resolved:
					try
					{
						return Promise.Resolve(function());
					}
					catch (Exception e)
					{
						return Promise.Reject<T>(e);
					}
			}

			throw new PromiseStateException(this);
		}

		public IFuture<T> Then<T>(IThenable<T> thenable)
		{
			if (thenable == null)
			{
				return Promise.Reject<T>("Thenable is null!");
			}

			switch (state)
			{
				case PromiseState.Pending:
					var promise = Promise.Create<T>();

					// The thenable is started through Then() only once this promise resolves;
					// rejection is forwarded by the second handler.
					AddHandler(Handler.Then(promise, thenable));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					return Promise.Reject<T>(error);
				case PromiseState.Resolved:
					try
					{
						return thenable.Then();
					}
					catch (Exception e)
					{
						return Promise.Reject<T>(e);
					}
			}

			throw new PromiseStateException(this);
		}

		public IFuture<T> Thenf<T>(Func<IThenable<T>> function)
		{
			if (function == null)
			{
				return Promise.Reject<T>("Function is null!");
			}

			switch (state)
			{
				case PromiseState.Pending:
					var promise = Promise.Create<T>();

					// On resolution the invoker calls function and wires the returned thenable to
					// the new promise with Always.
					AddHandler(Handler.Then(promise, function));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					return Promise.Reject<T>(error);
				case PromiseState.Resolved:
					try
					{
						var value = function();

						if (value == null)
						{
							// A null thenable rejects here, whereas the untyped
							// Then(Func<IThenable>) resolves on a null result.
							return Promise.Reject<T>("Thenable is null!");
						}

						return value.Then();
					}
					catch (Exception e)
					{
						return Promise.Reject<T>(e);
					}
			}

			throw new PromiseStateException(this);
		}

		public IFuture CatchThen(Func<object, IFuture> function)
		{
			switch (state)
			{
				case PromiseState.Pending:
					// Mirror of Then: success is forwarded unchanged by a resolve-only handler,
					// while a reject-only transform handler passes the reason to function.
					var promise = Promise.Create();

					AddHandler(Handler.Resolve(promise));
					AddHandler(Handler.Then(promise, function, false, true));

					return promise;
				case PromiseState.Rejected:
					try
					{
						// A null result counts as recovery and yields a resolved promise.
						IFuture value = function(error);

						if (value == null)
						{
							return Promise.Resolve();
						}

						return value.Then();
					}
					catch (Exception e)
					{
						return Promise.Reject(e);
					}
				case PromiseState.Resolved:
					// There is nothing to recover from, so this promise is returned as is.
					return this;
			}

			throw new PromiseStateException(this);
		}

		public IFuture<T> Return<T>(T value)
		{
			switch (state)
			{
				case PromiseState.Pending:
					var promise = Promise.Create<T>();

					// The value is stored as the handler's transform, and the invoker resolves the
					// new promise with it, or with default(T) when it is null. A value that is
					// itself a Func or a thenable is matched by the invoker's earlier branches
					// rather than passed through.
					AddHandler(Handler.Return(promise, value));
					AddHandler(Handler.Reject(promise));

					return promise;
				case PromiseState.Rejected:
					return Promise.Reject<T>(error);
				case PromiseState.Resolved:
					return Promise.Resolve(value);
			}

			throw new PromiseStateException(this);
		}

		public void Resolve()
		{
			if (state != PromiseState.Pending)
			{
				throw new PromiseStateException(this, "Promise must have pending state before calling Resolve!");
			}

			// The state changes before dispatch, so a callback that subscribes to this promise
			// through Done or Fail runs at once instead of being queued.
			state = PromiseState.Resolved;

			try
			{
				if (handlers != null && handlers.size > 0)
				{
					// Handler is a struct, so each flag is cleared through the array element
					// itself; a copy would leave the stored flag set.
					var items = handlers.array;

					for (int i = 0; i < handlers.size; i++)
					{
						// Only handlers with the resolve flag (value 4) run; reject-only entries,
						// such as the forwarding Reject handlers, are skipped.
						if ((items[i].state & (1 << Handler.RESOLVE_BIT)) == 0) continue;

						var type = items[i].type;
						var callback = items[i].instnace;

						switch (type)
						{
							case HandlerType.Action:
								// Clearing the flag before the call means that, if the callback
								// throws and the catch below rejects, Reject skips this handler
								// instead of running it a second time.
								items[i].state = 0;

								(callback as Action)();

								break;
							// An untyped promise has no value, so object and generic callbacks
							// receive null; a generic invoker built with canUseNull maps null to
							// default(T).
							case HandlerType.ObjectAction:
								items[i].state = 0;

								(callback as Action<object>)(null);
								break;
							case HandlerType.GenericAction:
								items[i].state = 0;

								items[i].invoker(callback, items[i].transform, null);
								break;
							case HandlerType.Promise:
								items[i].state = 0;

								(callback as IResolvable).Resolve();
								break;
							case HandlerType.GenericPromise:
							case HandlerType.TransformPromise:
								items[i].state = 0;

								// With a null param, the invoker's Func<T,...> branches receive
								// default(T).
								items[i].invoker(callback, items[i].transform, null);
								break;
							default:
								throw new InvalidProgramException("Can't resolve action: " + items[i].instnace);
						}
					}

					// The queue is cleared only when every handler returned normally; otherwise
					// the catch below still needs the remaining entries.
					handlers.Clear();
				}

				NotifyWaitEvent();
			}
			catch (Exception e)
			{
				// Reverting to Pending lets Reject pass its pending check. Handlers that already
				// ran have a zero flag and are not repeated, and Reject also signals the wait
				// event that was skipped above.
				state = PromiseState.Pending;
				Reject(e);
			}
		}

		/// <summary>
		/// Typed counterpart of the dispatch loop for callers holding a value: GenericAction and
		/// GenericPromise callbacks are cast straight to Action&lt;T&gt; and IResolvable&lt;T&gt;
		/// instead of going through their invokers. It neither clears the buffer nor catches
		/// exceptions, leaving both to the caller.
		/// </summary>
		protected static void Resolve<T>(DynamicArray<Handler> buffer, T value)
		{
			var items = buffer.array;

			for (int i = 0; i < buffer.size; i++)
			{
				if ((items[i].state & (1 << Handler.RESOLVE_BIT)) == 0) continue;

				var type = items[i].type;
				var callback = items[i].instnace;

				switch (type)
				{
					case HandlerType.Action:
						items[i].state = 0;

						(callback as Action)();

						break;
					case HandlerType.ObjectAction:
						items[i].state = 0;

						(callback as Action<object>)(value);
						break;
					case HandlerType.GenericAction:
						items[i].state = 0;

						(callback as Action<T>)(value);
						break;
					case HandlerType.Promise:
						items[i].state = 0;

						(callback as IResolvable).Resolve();
						break;
					case HandlerType.GenericPromise:
						items[i].state = 0;

						(callback as IResolvable<T>).Resolve(value);
						break;
					case HandlerType.TransformPromise:
						items[i].state = 0;

						items[i].invoker(callback, items[i].transform, value);
						break;
					default:
						throw new InvalidProgramException("Can't resolve action: " + callback);
				}
			}
		}

		public void Reject(object reason = null)
		{
			if (state != PromiseState.Pending)
			{
				throw new PromiseStateException(this, "Promise must have pending state before calling Reject!");
			}

			// The reason is stored before the state changes, so handlers and Reason can read it.
			error = reason;

			state = PromiseState.Rejected;

			try
			{
				// буффер существует?
				if (handlers != null && handlers.size > 0)
				{
					// кол-во обработанных ошибок
					int rej = 0;

					// список коллбеков
					var items = handlers.array;

					// проверка на пустую ошибку
					bool emptyError = error == null;

					for (int i = 0; i < handlers.size; i++)
					{
						// пропускаем тех кто не реджектится
						if ((items[i].state & (1 << Handler.REJECT_BIT)) == 0) continue;

						// тип коллбека
						var type = items[i].type;

						// содержимое колбека
						var callback = items[i].instnace;

						// разные способы отработать ошибку
						switch (type)
						{
							// A plain Action counts as handling only when the reason is null.
							case HandlerType.Action:
								// если ошибка не пришла то учитываем ее
								if (emptyError) rej++;

								// флаг на выполнение убирает
								items[i].state = 0;

								// выполняем
								(callback as Action)();

								break;
							case HandlerType.ObjectAction:
								// учитываем
								rej++;

								// флаг на выполнение убирает
								items[i].state = 0;

								// выполняем
								(callback as Action<object>)(error);
								break;
							// The invoker returns false when the reason does not match the
							// callback's type, so a type-filtered FailType handler neither runs
							// nor counts.
							case HandlerType.GenericAction:
								// флаг на выполнение убирает
								items[i].state = 0;

								// применяем к фанкшену сообщение об ошибке
								if (items[i].invoker(callback, items[i].transform, error))
								{
									// учитываем что ошибка была обработана
									rej++;
								}

								break;
							// A forwarding child promise always counts as handling, so chaining
							// suppresses the unhandled report for this promise.
							case HandlerType.Promise:
							case HandlerType.GenericPromise:
								// флаг на выполнение убирает
								items[i].state = 0;

								// пишет ошибку
								(callback as IRejectable).Reject(error);

								// учитываем что ошибка была обработана
								rej++;

								break;
							case HandlerType.TransformPromise:
								// флаг на выполнение убирает
								items[i].state = 0;

								// применяем к фанкшену сообщение об ошибке
								if (items[i].invoker(callback, items[i].transform, error))
								{
									// учитываем что ошибка была обработана
									rej++;
								}

								break;
							default:
								throw new InvalidProgramException("Can't reject action: " + callback);
						}
					}

					// When no handler counted, an Exception reason is written to standard error; a
					// reason of any other type is not reported. With an empty queue, the size
					// check above skips this report entirely.
					if (rej < 1)
					{
						var exception = error as Exception;

						if (exception != null)
						{
							Console.Error.Write("Unhanded promise exception: " + exception);
						}
					}

					handlers.Clear();
				}
			}
			catch (Exception e)
			{
				// An exception thrown by a handler ends the loop and is logged here; Reject never
				// rethrows it.
				Console.Error.Write("Unhanded promise exception: " + e);
			}

			try
			{
				// Kept in its own try so the wait event is signalled even when dispatch threw.
				NotifyWaitEvent();
			}
			catch (Exception e)
			{
				Console.Error.Write("Unhanded promise exception: " + e);
			}
		}

		/// <summary>
		/// Drops queued handlers without running them; state and reason are unchanged.
		/// </summary>
		public virtual void Clear()
		{
			if (handlers != null)
			{
				handlers.Clear();
			}
		}

		protected void AddHandler(Handler handler)
		{
			// Handlers may only be queued while pending; the public methods check the state first
			// and call the callback directly otherwise.
			if (state != PromiseState.Pending)
			{
				throw new PromiseStateException(this, "Promise must have pending state to submit handler!");
			}

			// A handler built from a null callback is silently ignored.
			if (handler.instnace == null)
			{
				return;
			}

			if (handlers == null)
			{
				handlers = new DynamicArray<Handler>();
			}
			 
			handlers.Add(handler);
		}

		protected void NotifyWaitEvent()
		{
			// Waiters are released by Set before the event is disposed.
			var we = waitEvent;

			if (we == null)
			{
				return;
			}

			we.Set();

			if (state == PromiseState.Pending)
			{
				return;
			}

			// Disposes the event held in the field and then clears the field; a later WaitHandle
			// call throws on the state check instead.
			using (waitEvent)
			{
				waitEvent = null;
			}
		}

		/// <summary>
		/// Selects how Resolve and Reject call a handler's instance; 0 is not a member, and no
		/// dispatch case accepts it.
		/// </summary>
		protected enum HandlerType : byte
		{
			Action = 1,
			ObjectAction = 2,
			GenericAction = 3,
			Promise = 4,
			GenericPromise = 5,
			TransformPromise = 6
		}

		/// <summary>
		/// Performs the typed call for a handler and returns false when param does not fit the
		/// callback's type, which Reject treats as not handled and Resolve ignores.
		/// </summary>
		protected delegate bool Invoker(object callback, object transform, object param);

		/// <summary>
		/// Queue entry pairing a callback or child promise with its flags, dispatch kind, cached
		/// invoker and optional transform.
		/// </summary>
		protected struct Handler
		{
			/// <summary>
			/// The constants are shifted again wherever they are used, so the reject flag is 1
			/// &lt;&lt; 1 = 2 and the resolve flag is 1 &lt;&lt; 2 = 4.
			/// </summary>
			public const int REJECT_BIT = 1 << 0;
			public const int RESOLVE_BIT = 1 << 1 ;

			/// <summary>
			/// Invoker cache shared by every Handler and keyed by delegate type plus salt, so each
			/// type combination builds its closure once.
			/// </summary>
			private static readonly Dictionary<InvokerKey, Invoker> invocations = new Dictionary<InvokerKey, Invoker>(InvokerKeyEquality.Default);

			/// <summary>
			/// Dispatch flags, set to 0 once the handler has run so that a later pass skips it.
			/// </summary>
			public byte state;

			public readonly object instnace;
			public readonly object transform;

			public readonly HandlerType type;
			public readonly Invoker invoker;

			/// <summary>
			/// Infers the dispatch kind with ResolveType; the other constructors take it
			/// explicitly.
			/// </summary>
			public Handler(object instnace, byte state)
			{
				this.state = state;
				this.instnace = instnace;

				type = ResolveType(instnace);
				invoker = null;
				transform = null;
			}

			public Handler(object instnace, byte state, HandlerType type)
			{
				this.state = state;
				this.instnace = instnace;

				this.type = type;
				invoker = null;
				transform = null;
			}

			public Handler(object instnace, byte state, HandlerType type, Invoker invoker)
			{
				this.state = state;
				this.instnace = instnace;

				this.type = type;
				this.invoker = invoker;
				transform = null;
			}

			public Handler(object instnace, byte state, HandlerType type, Invoker invoker, object transform)
			{
				this.state = state;
				this.instnace = instnace;

				this.type = type;
				this.invoker = invoker;
				this.transform = transform;
			}

			/// <summary>
			/// Cache key whose hash is computed once at construction; salt separates invoker
			/// variants built for the same type.
			/// </summary>
			private struct InvokerKey
			{
				public readonly Type type;

				public readonly int salt;
				public readonly int hash;

				public InvokerKey(Type type)
				{
					salt = 0;
					this.type = type;
					hash = type.GetHashCode();
				}

				public InvokerKey(Type type, int salt)
				{
					this.salt = salt;
					this.type = type;
					// For example, salt 1 gives the type hash XOR 31.
					hash = type.GetHashCode() ^ (salt * 31);
				}
			}

			static Handler()
			{
				// Marks Handler's type metadata as holding reference fields, which it does:
				// instnace, transform and invoker.
				TypeMeta.Require(typeof(Handler)).HasReferenceTypes = true;
			}

			public bool OnReject
			{
				get { return (state & (1 << REJECT_BIT)) != 0; }
			}

			public bool OnResolve
			{
				get { return (state & (1 << RESOLVE_BIT)) != 0; }
			}

			public static Handler Action(Action action, bool onResolve, bool onReject)
			{
				return new Handler(action, State(onResolve, onReject), HandlerType.Action);
			}

			public static Handler Action(Action<object> action, bool onResolve, bool onReject)
			{
				return new Handler(action, State(onResolve, onReject), HandlerType.ObjectAction);
			}

			public static Handler Action<T>(Action<T> action, bool onResolve, bool onReject)
			{
				// Generic actions registered here accept null, so Resolve's null param becomes
				// default(T).
				return new Handler(action, State(onResolve, onReject), HandlerType.GenericAction, Action<T>(true));
			}

			public static Handler Reject(IRejectable rejectable)
			{
				return new Handler(rejectable, State(false, true), HandlerType.Promise);
			}

			public static Handler Reject<T>(Action<T> action)
			{
				// The reject-only variant sets canUseNull to false, so a null reason does not call
				// the action and returns false.
				return new Handler(action, State(false, true), HandlerType.GenericAction, Action<T>(false));
			}

			public static Handler Resolve(IResolvable resolvable)
			{
				return new Handler(resolvable, State(true, false), HandlerType.Promise);
			}

			public static Handler Resolve<T>(IResolvable<T> resolvable)
			{
				return new Handler(resolvable, State(true, false), HandlerType.GenericPromise, Resolve<T>());
			}

			public static Handler Always(IResolvable resolvable)
			{
				return new Handler(resolvable, State(true, true), HandlerType.Promise);
			}

			public static Handler Always<T>(IResolvable<T> resolvable)
			{
				return new Handler(resolvable, State(true, true), HandlerType.GenericPromise, Resolve<T>());
			}

			public static Handler Return<T>(IResolvable<T> resolvable, T value)
			{
				// The value travels in transform; the Then<object, T> invoker resolves the promise
				// from it.
				return new Handler(resolvable, State(true, false), HandlerType.TransformPromise, Then<object, T>(), value);
			}

			public static Handler Then<T>(IResolvable resolvable, Func<T> provider)
			{
				return new Handler(resolvable, State(true, false), HandlerType.TransformPromise, Then<object, T>(), provider);
			}

			public static Handler Then<T>(IResolvable resolvable, IThenable<T> thenable)
			{
				return new Handler(resolvable, State(true, false), HandlerType.TransformPromise, Then<object, T>(), thenable);
			}

			public static Handler Then<T>(IResolvable resolvable, Func<IThenable<T>> thenableProvider)
			{
				return new Handler(resolvable, State(true, false), HandlerType.TransformPromise, Then<object, T>(), thenableProvider);
			}

			public static Handler Then<T, TR>(IResolvable promise, Func<T, TR> transform, bool onResolve, bool onReject)
			{
				// onResolve and onReject let CatchThen queue a transform that fires only on
				// rejection, where param is the reason.
				return new Handler(promise, State(onResolve, onReject), HandlerType.TransformPromise, Then<T, TR>(), transform);
			}

			public static Handler Then<T, TR>(IResolvable promise, Func<T, IThenable<TR>> transformThenable, bool onResolve, bool onReject)
			{
				return new Handler(promise, State(onResolve, onReject), HandlerType.TransformPromise, Then<T, TR>(), transformThenable);
			}

			private static Invoker Action<T>(bool canUseNull)
			{
				Invoker handler;

				// Salt 1 for canUseNull keeps the two Action<T> variants apart in the cache.
				int salt = canUseNull ? 1 : 0;

				var key = new InvokerKey(typeof(Action<T>), salt);

				if (invocations.TryGetValue(key, out handler))
				{
					return handler;
				}

				handler = delegate(object callback, object transform, object param)
				{
					Action<T> action = (Action<T>) callback;

					if (canUseNull && param == null)
					{
						action(default(T));
					}
					else if (param is T)
					{
						action((T) param);
					}
					else
					{
						return false;
					}

					return true;
				};

				invocations[key] = handler;

				return handler;
			}

			/// <summary>
			/// Invoker that resolves an IResolvable&lt;T&gt; with param, substituting default(T)
			/// for null and refusing other types.
			/// </summary>
			private static Invoker Resolve<T>()
			{
				Invoker handler;

				var key = new InvokerKey(typeof(IResolvable<T>));

				if (invocations.TryGetValue(key, out handler))
				{
					return handler;
				}

				handler = delegate(object promise, object transform, object param)
				{
					IResolvable<T> resolvable = (IResolvable<T>) promise;

					if (param == null)
					{
						resolvable.Resolve(default(T));
					}
					else if (param is T)
					{
						resolvable.Resolve((T) param);
					}
					else
					{
						return false;
					}

					return true;
				};

				invocations[key] = handler;

				return handler;
			}

			/// <summary>
			/// Invoker behind every TransformPromise. It tests transform in a fixed order: thenable
			/// factories with and without a parameter, plain Func&lt;T, TR&gt; and Func&lt;TR&gt;,
			/// thenables, and finally a raw TR value. The value test must stay last because for TR
			/// = object it matches anything. Thenable branches hand the callback to Always and
			/// return, so the child settles later rather than here.
			/// </summary>
			private static Invoker Then<T, TR>()
			{
				Invoker handler;

				var key = new InvokerKey(typeof(Func<T, IThenable<TR>>));

				if (invocations.TryGetValue(key, out handler))
				{
					return handler;
				}

				handler = delegate(object callback, object transform, object param)
				{
					TR result;

					// A null transform, such as from Return(null), resolves with default(TR).
					if (transform == null)
					{
						result = default(TR);
					}
					else if (transform is Func<T, IThenable<TR>>)
					{
						// param is null on resolution and the reason on rejection; anything that
						// is not a T becomes default(T).
						var thenable = (transform as Func<T, IThenable<TR>>)(param is T ? (T) param : default(T));

						if (callback is IResolvable<TR>)
						{
							thenable.Then().Always(callback as IResolvable<TR>);
						}
						else if (callback is IResolvable)
						{
							thenable.Then().Always(callback as IResolvable);
						}
						else
						{
							throw new ArgumentException("Unknown type of callback: " + callback);
						}

						return true;
					}
					else if (transform is Func<IThenable<TR>>)
					{
						var thenable = (transform as Func<IThenable<TR>>)();

						if (callback is IResolvable<TR>)
						{
							thenable.Then().Always(callback as IResolvable<TR>);
						}
						else if (callback is IResolvable)
						{
							thenable.Then().Always(callback as IResolvable);
						}
						else
						{
							throw new ArgumentException("Unknown type of callback: " + callback);
						}

						return true;
					}
					else if (transform is Func<T, TR>)
					{
						result = (transform as Func<T, TR>)(param is T ? (T) param : default(T));
					}
					else if (transform is Func<TR>)
					{
						result = (transform as Func<TR>)();
					}
					else if (transform is IThenable<TR>)
					{
						var thenable = transform as IThenable<TR>;

						if (callback is IResolvable<TR>)
						{
							thenable.Then().Always(callback as IResolvable<TR>);
						}
						else if (callback is IResolvable)
						{
							thenable.Then().Always(callback as IResolvable);
						}
						else
						{
							throw new ArgumentException("Unknown type of callback: " + callback);
						}

						return true;
					}
					else if (transform is IThenable)
					{
						(transform as IThenable).Then().Always(callback as IResolvable);

						return true;
					}
					else if (transform is TR)
					{
						// Example: Return<int>(5) reaches here with TR = int and resolves the
						// child with 5.
						result = (TR) transform;
					}
					else
					{
						throw new ArgumentException("Unknown type of thenable: " + transform);
					}

					// A typed child receives the result; an untyped child is only resolved, unless
					// the result is a thenable it can adopt.
					if (callback is IResolvable<TR>)
					{
						(callback as IResolvable<TR>).Resolve(result);
					}
					else if (result is IThenable)
					{
						// An untyped promise adopts a returned thenable, as the settled paths do.
						(result as IThenable).Then().Always(callback as IResolvable);
					}
					else if (callback is IResolvable)
					{
						(callback as IResolvable).Resolve();
					}
					else
					{
						throw new ArgumentException("Unknown type of callback: " + callback);
					}

					return true;
				};

				invocations[key] = handler;

				return handler;
			}

			/// <summary>
			/// Example: State(true, true) = 2 | 4 = 6, and State(false, true) = 2.
			/// </summary>
			private static byte State(bool onResolve, bool onReject)
			{
				byte state = 0;

				if (onReject) state |= (byte) (1 << REJECT_BIT);
				if (onResolve) state |= (byte) (1 << RESOLVE_BIT);

				return state;
			}

			public static HandlerType ResolveType(object instance)
			{
				// Null maps to 0, a kind no dispatch case accepts.
				if (instance == null)
				{
					return (HandlerType) 0;
				}
				if (instance is Delegate)
				{
					// Plain Action is matched before the generic-definition lookup.
					if (instance is Action) return HandlerType.Action;

					var def = instance.GetType().GetGenericTypeDefinition();

					if (def == null) return (HandlerType) 0;

					if (def == typeof (Action<>)) return HandlerType.GenericAction;
				}
				else
				{
					var def = instance.GetType().GetGenericTypeDefinition();

					if (def == null)
					{
						if (instance is IFuture) return HandlerType.Promise;
					}
					else if (def == typeof (IFuture<>)) return HandlerType.GenericPromise;
				}
				return (HandlerType) 0;
			}

			private sealed class InvokerKeyEquality : IEqualityComparer<InvokerKey>
			{
				public bool Equals(InvokerKey x, InvokerKey y)
				{
					// The hash is compared first as a cheap mismatch test before salt and type.
					return x.hash == y.hash && x.salt == y.salt && x.type == y.type;
				}

				public int GetHashCode(InvokerKey x)
				{
					return x.hash;
				}

				public static readonly InvokerKeyEquality Default = new InvokerKeyEquality();
			}
		}
	}
}
