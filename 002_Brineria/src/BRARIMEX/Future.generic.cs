/*
 * Implements a typed promise that starts pending and settles once, either resolved with a value or
 * rejected with an arbitrary reason object. Each chaining method checks the current state. On a
 * settled promise it runs the callback at once and returns a new settled promise. On a pending
 * promise it registers a pair of handlers, one for each outcome, and returns a fresh promise that
 * those handlers will settle. Resolve stores the value, runs every eligible registered handler in
 * order, clears the list and signals waiters. If any handler throws, the resolution turns into a
 * rejection.
 */
using System;

namespace BRARIMEX {
    public class Future<T> : Future, IResolvable<T>, IThenable<T>, IFuture<T> {
        /// <summary>
        /// Shared instance that the static constructor rejects with a null reason, giving callers a
        /// ready-made failed future.
        /// </summary>
        public static readonly Future<T> Rejection = new Future<T>();
        static Future() {
            Rejection.Reject( null );
        }

        /// <summary>
        /// Written only by Resolve and read through Result, so it holds default(T) while the
        /// promise is pending or rejected.
        /// </summary>
        protected T result;

        /// <summary>
        /// Initializes a new instance of the <see cref="Future{T}"/> class in pending state.
        /// </summary>
        public Future() : base() { }

        /// <summary>
        /// The executer runs synchronously inside the constructor, and any exception it throws
        /// becomes this promise's rejection reason.
        /// </summary>
        public Future( PromiseExecuter<T> executer ) {
            try {
                executer( Resolve, Reject );
            } catch ( Exception error ) {
                Reject( error );
            }
        }

        public T Result {
            get {
                // Throwing here keeps a default(T) value from being mistaken for a real result
                // while the promise is pending or rejected.
                if ( state != PromiseState.Resolved )
                    throw new PromiseStateException( this, "Can't access result if promise is not resolved!" );

                return result;
            }
        }

        /// <summary>
        /// Returns the instance itself so that an IThenable&lt;T&gt; can be turned into an
        /// IFuture&lt;T&gt;; the catch and transform overloads that take promise-returning
        /// callbacks rely on this.
        /// </summary>
        public IFuture<T> Then() {
            return this;
        }

        public void Done( Action<T> onResolved ) {
            // A null callback is ignored; on a rejected promise nothing is invoked and no error
            // callback is offered.
            if ( onResolved == null )
                return;

            switch ( state ) {
                case PromiseState.Pending:
                    AddHandler( Handler.Action( onResolved, true, false ) );
                    break;
                case PromiseState.Resolved:
                    onResolved( result );
                    break;
            }
        }

        public void Always( IResolvable<T> resolvable ) {
            if ( resolvable == null )
                return;

            // Forwards whichever outcome occurs to the resolvable: immediately if already settled,
            // or later through one Always handler if pending.
            switch ( state ) {
                case PromiseState.Pending:
                    AddHandler( Handler.Always( resolvable ) );
                    break;
                case PromiseState.Resolved:
                    resolvable.Resolve( result );
                    break;
                case PromiseState.Rejected:
                    resolvable.Reject( error );
                    break;
            }
        }

        /// <summary>
        /// Chains an action-function, which will be called if the state is resolved or wait for future state transition.
        /// This method must be used in case where an action-function returns <see cref="ValueType"/>s or <see cref="object"/>s.
        /// </summary>
        /// <param name="function">On resolved function to chain.</param>
        /// <returns>Returns new promise.</returns>
        public IFuture<T> Then( Func<T, T> function ) {
            switch ( state ) {
                case PromiseState.Pending:
                    // The new promise gets two handlers: the resolve side runs the function and
                    // settles the promise with its output, and the reject side passes the
                    // rejection through unchanged.
                    var promise = Promise.Create<T>();
                    AddHandler( Handler.Then<T, T>( promise, function, true, false ) );
                    AddHandler( Handler.Reject( promise ) );

                    return promise;

                case PromiseState.Rejected:
                    // A rejection skips the function entirely, so this same rejected instance is
                    // returned instead of a new promise.
                    return this;

                case PromiseState.Resolved:
                    // An exception from the function becomes a rejected promise rather than
                    // propagating to the caller.
                    try { return Promise.Resolve<T>( function( result ) ); } catch ( Exception ex ) { return Promise.Reject<T>( ex ); }

                default:
                    throw new PromiseStateException( this );
            }
        }

        public IFuture<T> Catch<TError>( Func<TError, T> onRejected ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<T>();
                    // Resolution passes straight through to the new promise, and only the
                    // rejection side runs the handler.
                    AddHandler( Handler.Resolve<T>( promise ) );
                    AddHandler( Handler.Then<TError, T>( promise, onRejected, false, true ) );

                    return promise;

                case PromiseState.Resolved:
                    return this;

                case PromiseState.Rejected:
                    // The handler runs only when the reason's type matches; a null reason never
                    // matches, so Catch<Exception> on Rejection returns Rejection unchanged.
                    if ( !(error is TError) )
                        return this;

                    try { return Promise.Resolve<T>( onRejected( (TError)error ) ); } catch ( Exception ex ) { return Promise.Reject<T>( ex ); }

                default:
                    throw new PromiseStateException( this );
            }
        }

        public IFuture<T> CatchThen( Func<object, T> onRejected ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<T>();
                    AddHandler( Handler.Resolve<T>( promise ) );
                    AddHandler( Handler.Then<object, T>( promise, onRejected, false, true ) );

                    return promise;

                case PromiseState.Resolved:
                    return this;

                case PromiseState.Rejected:
                    // Unlike Catch<TError>, this catches every reason, including null, and
                    // resolves the new promise with the handler's value.
                    try { return Promise.Resolve<T>( onRejected( error ) ); } catch ( Exception ex ) { return Promise.Reject<T>( ex ); }

                default:
                    throw new PromiseStateException( this );
            }
        }

        public IFuture<T> CatchThen( Func<object, IThenable<T>> function ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<T>();
                    AddHandler( Handler.Resolve<T>( promise ) );
                    AddHandler( Handler.Then<object, T>( promise, function, false, true ) );

                    return promise;

                case PromiseState.Resolved:
                    return this;

                case PromiseState.Rejected:
                    // The returned thenable is adopted through its Then(), so the chain follows
                    // the inner promise's eventual outcome.
                    try { return function( error ).Then(); } catch ( Exception ex ) { return Promise.Reject<T>( ex ); }

                default:
                    throw new PromiseStateException( this );
            }
        }

        public IFuture<T> CatchThen<TError>( Func<TError, IThenable<T>> function ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<T>();
                    AddHandler( Handler.Resolve<T>( promise ) );
                    AddHandler( Handler.Then<TError, T>( promise, function, false, true ) );

                    return promise;

                case PromiseState.Resolved:
                    return this;

                case PromiseState.Rejected:
                    // As in Catch<TError>, a reason that does not match TError (null included)
                    // leaves this rejected promise as the result.
                    if ( !(error is TError) )
                        return this;

                    try { return function( (TError)error ).Then(); } catch ( Exception ex ) { return Promise.Reject<T>( ex ); }

                default:
                    throw new PromiseStateException( this );
            }
        }

        /// <summary>
        /// Chains a transforming function, which will be called if the state is resolved or wait for future state transition.
        /// This method must be used in case where a transform-function returns <see cref="ValueType"/>s or <see cref="object"/>s.
        /// </summary>
        /// <typeparam name="TR">Resolved value type expected.</typeparam>
        /// <param name="transform">The transform function to chain.</param>
        /// <returns>Returns new promise containing the transformed data. </returns>
        public IFuture<TR> Transform<TR>( Func<T, TR> transform ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<TR>();
                    AddHandler( Handler.Then( promise, transform, true, false ) );
                    AddHandler( Handler.Reject( promise ) );

                    return promise;

                case PromiseState.Resolved:
                    try { return Promise.Resolve<TR>( transform( result ) ); } catch ( Exception ex ) { return Promise.Reject<TR>( ex ); }

                case PromiseState.Rejected:
                    // This instance cannot be returned as IFuture<TR>, so a new TR-typed promise
                    // is rejected with the same reason.
                    return Promise.Reject<TR>( error );

                default:
                    throw new PromiseStateException( this );
            }
        }

        public IFuture Then( Func<T, object> function ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create();
                    AddHandler( Handler.Then( promise, function, true, false ) );
                    AddHandler( Handler.Reject( promise ) );

                    return promise;

                case PromiseState.Rejected:
                    return this;

                case PromiseState.Resolved:
                    try {
                        // If the function returns a promise, the chain follows it; any other
                        // return value, including null, is dropped and an untyped resolved promise
                        // is returned.
                        var thenable = function( result ) as IThenable;
                        return thenable != null ? thenable.Then() : Promise.Resolve();
                    } catch ( Exception ex ) {
                        return Promise.Reject( ex );
                    }

                default:
                    throw new PromiseStateException( this );
            }
        }

        /// <summary>
        /// Chains a transforming function, which will be called if the state is resolved or wait for future state transition.
        /// This method must be used in case where a transform-function returns other promises.
        /// </summary>
        /// <typeparam name="TR">Resolved value type expected.</typeparam>
        /// <param name="transform">The transform function to chain.</param>
        /// <returns>Returns new promise containing the transformed data. </returns>
        public IFuture<TR> TransformThen<TR>( Func<T, IThenable<TR>> transform ) {
            switch ( state ) {
                case PromiseState.Pending:
                    var promise = Promise.Create<TR>();
                    AddHandler( Handler.Then( promise, transform, true, false ) );
                    AddHandler( Handler.Reject( promise ) );

                    return promise;

                case PromiseState.Resolved:
                    // The transform's promise is adopted as the result, so its type TR and its
                    // eventual outcome carry through the chain.
                    try { return transform( result ).Then(); } catch ( Exception ex ) { return Promise.Reject<TR>( ex ); }

                case PromiseState.Rejected:
                    return Promise.Reject<TR>( error );

                default:
                    throw new PromiseStateException( this );
            }
        }

        /// <summary>
        /// Resolves the promise and invokes all chained onResolved and always-handlers.
        /// If this handlers (or one of the chained promises) fails with an exception, this method will call
        /// <see cref="IRejectable.Reject( object )"/> internally and state will be changed to <see cref="PromiseState.Rejected"/>.
        /// </summary>
        /// <param name="value">Resolved value.</param>
        public void Resolve( T value ) {
            // Settling is one-shot: a second Resolve, or a Resolve after a rejection, throws.
            if ( state != PromiseState.Pending ) throw new PromiseStateException( this, "Promise must have pending state before calling Resolve!" );

            // Result and state are set before any handler runs, so handlers that read Result or
            // chain further see a resolved promise.
            result = value;
            state = PromiseState.Resolved;

            try {
                if ( handlers != null && handlers.size > 0 ) {
                    var array = handlers.array;
                    for ( int i = 0; i < handlers.size; i++ ) {
                        // Entries without bit 4 in their state are skipped; these include the
                        // reject-only handlers added by the chaining methods.
                        if ( (array[i].state & 4) == 0 )
                            continue;

                        var type = array[i].type;
                        var instance = array[i].instnace;

                        switch ( type ) {
                            case HandlerType.Action:
                                // Each entry is marked with state 0 before its callback runs, so
                                // an entry is consumed even if its callback throws.
                                array[i].state = 0;
                                (instance as System.Action)();
                                break;
                            case HandlerType.ObjectAction:
                                array[i].state = 0;
                                (instance as System.Action<object>)( value );
                                break;
                            case HandlerType.GenericAction:
                                array[i].state = 0;
                                (instance as System.Action<T>)( value );
                                break;
                            case HandlerType.Promise:
                                array[i].state = 0;
                                (instance as IResolvable).Resolve();
                                break;
                            case HandlerType.GenericPromise:
                                array[i].state = 0;
                                (instance as IResolvable<T>).Resolve( value );
                                break;
                            case HandlerType.TransformPromise:
                                array[i].state = 0;
                                // Transform handlers carry their own invoker, which applies the
                                // stored transform to the value and settles the target promise.
                                array[i].invoker( instance, array[i].transform, value );
                                break;
                            default:
                                throw new InvalidProgramException( "Can't resolve action: " + instance );
                        }
                    }

                    // The list is cleared only after the whole loop completes, so a throwing
                    // handler leaves the remaining entries in place.
                    handlers.Clear();
                }

                // Waiters are signalled only after all handlers have run.
                NotifyWaitEvent();
            } catch ( Exception ex ) {
                // A throwing handler turns the resolution into a rejection: the state goes back to
                // Pending, then Reject receives the exception, and later handlers in the list are
                // not reached by this loop.
                state = PromiseState.Pending;
                Reject( ex );
            }
        }

    }
}
