/*
 * Base for resource handles that can load only after a set of other handles, their dependencies,
 * have finished. A retry first retries dependencies that are unstarted or failed, then records in
 * a promise whether this handle should load synchronously or asynchronously. Each finishing
 * dependency calls Notify, which runs RetrySelf once all of them are done or a failure is found.
 * RetrySelf runs the subclass request and, if it completes at once, reads the result and notifies
 * subscribers. Retry, Notify, Resolve and Reject share the promise byte, the silence counter and
 * the error field.
 */
using System;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public abstract class DependentHandle : ResourceBase, IReference<IResourceHandle>
    {
        /// <summary>
        /// The none value means no load is waiting. The sync and async values record the mode Retry
        /// asked for, so Notify can resume in that same mode.
        /// </summary>
        protected const byte PROMISE_RETRY_NONE = 0x00;
        protected const byte PROMISE_RETRY_SYNC = 0x01;
        protected const byte PROMISE_RETRY_ASYNC = 0x02;

        /// <summary>
        /// Is above zero while SubmitDependency subscribes. The immediate notification from
        /// Subscribe then skips the load and disposal handling in Notify.
        /// </summary>
        protected byte silence;
        protected byte promise;
        protected ObjectOrArray<object> dependencies;

        protected abstract bool CanRetryRequest(bool @async);
        protected abstract ResourceAsyncState ExecuteRequest(bool @async);
        protected abstract ResourceStatus Retrieve();
        protected abstract void OnDependencyUpdate(IResourceHandle dependency);


        public int DependencyCount { get { return dependencies.Count; } }


        /// <summary>
        /// Dependencies that already succeeded are not checked. Every other dependency must itself
        /// be retryable. With no dependencies, only the subclass check counts.
        /// </summary>
        public override bool CanRetry(bool @async)
        {
            if (CanRetryRequest(@async) == false) return false;
            if (dependencies.HasAny == false) return true;

            dependencies.Reset();

            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;

                ResourceStatus depStatus = dependency.Status;
                if( depStatus == ResourceStatus.Success ) continue;

                if (dependency.CanRetry(@async) == false) return false;
            }

            return true;
        }


        /// <summary>
        /// The promise is set before dependencies are retried because a dependency that finishes
        /// synchronously calls Notify during that call, and Notify needs the promise to resume this
        /// handle.
        /// </summary>
        public override void Retry(bool @async)
        {
            if (status == ResourceStatus.Success) return;
            if (asyncState == ResourceAsyncState.Active) return;

            error = null;
            status = ResourceStatus.Void;
            promise = @async ? PROMISE_RETRY_ASYNC : PROMISE_RETRY_SYNC;
            asyncState = ResourceAsyncState.Active;

            if (dependencies.HasAny)
            {
                JobRetryType retryType = @async
                    ? JobRetryType.ScheduleAsync
                    : JobRetryType.Now;

                ResourceAsyncState depState = RetryDependencies(retryType);
                // A dependency that finished synchronously may already have resumed this handle.
                if (promise == PROMISE_RETRY_NONE) return;
                // At least one dependency is still loading, so Notify finishes the work when it
                // completes.
                if (depState == ResourceAsyncState.Active) return;

                // When every dependency is done, a void or failed one becomes the error, and
                // RetrySelf then marks this handle Error instead of loading it.
                error = ValidateDependencySuccess();
            }

            RetrySelf(@async);
        }


        /// <summary>
        /// Finishes a request that ran asynchronously. The result is read only when no error was
        /// recorded, then subscribers are notified.
        /// </summary>
        public override void Resolve()
        {
            promise = PROMISE_RETRY_NONE;

            if (error == null) status = Retrieve();
            else status = ResourceStatus.Error;

            asyncState = ResourceAsyncState.Done;
            NotifyReferences();
        }


        public override void Cancel() { Reject(ResourceError.ERR_CANCEL, true); }
        public override void Release() { Reject(ResourceError.ERR_RELEASE, true); }


        /// <summary>
        /// OnDependencyUpdate runs even while silence is raised. A disposed dependency is removed
        /// and fails this handle. Otherwise nothing happens unless a retry is pending and no error
        /// is set. Validation stops at the first unfinished dependency, so a failure is caught
        /// early only if it comes before every unfinished one in list order. If not, the load waits
        /// until all are done.
        /// </summary>
        public void Notify(IResourceHandle source)
        {
            OnDependencyUpdate(source);

            if (silence > 0) return;

            if (source.Status == ResourceStatus.Dispose)
            {
                OnDependencyDispose(source);
                return;
            }

            if (promise == PROMISE_RETRY_NONE) return;
            if (error != null) return;

            error = ValidateDependencySuccess();
            if (error == null && AllDependenciesDone() == false) return;

            switch (promise)
            {
                case PROMISE_RETRY_SYNC: RetrySelf(false); break;
                case PROMISE_RETRY_ASYNC: RetrySelf(true); break;
            }
        }


        private bool AllDependenciesDone()
        {
            dependencies.Reset();
            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;
                if (dependency.AsyncState != ResourceAsyncState.Done) return false;
            }
            return true;
        }


        protected override void Reject(object errorInfo, bool notify)
        {
            promise = PROMISE_RETRY_NONE;

            base.Reject(errorInfo, notify);
        }


        /// <summary>
        /// Walks the dependencies in order and returns null at the first one not yet done. A void
        /// dependency returns a marker error, and any status other than Success returns the
        /// dependency itself as the error object. Null therefore means either that all succeeded or
        /// that some are still pending.
        /// </summary>
        protected object ValidateDependencySuccess()
        {
            dependencies.Reset();
            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;

                ResourceAsyncState depAsyncState = dependency.AsyncState;
                if (depAsyncState != ResourceAsyncState.Done) return null;

                ResourceStatus depStatus = dependency.Status;

                switch( depStatus )
                {
                    case ResourceStatus.Success: continue;
                    case ResourceStatus.Void: return ResourceError.ERR_DEPENDENCY_VOID;
                    default: return dependency;
                }
            }
            return null;
        }


        /// <summary>
        /// The promise is cleared first, so a re-entrant Notify cannot start the load a second
        /// time. If ExecuteRequest does not return Done, completion arrives later through Resolve.
        /// </summary>
        protected void RetrySelf(bool async)
        {
            promise = PROMISE_RETRY_NONE;

            if (error == null)
            {
                asyncState = ExecuteRequest(async);
                if (asyncState != ResourceAsyncState.Done) return;

                status = Retrieve();
            }
            else
            {
                status = ResourceStatus.Error;
                asyncState = ResourceAsyncState.Done;
            }

            NotifyReferences();
        }


        /// <summary>
        /// Retries dependencies that never started or that finished Void or Error, and counts the
        /// ones still unfinished afterwards. Active dependencies also count, and succeeded ones are
        /// skipped. For example, one active and two successful dependencies give Active.
        /// </summary>
        protected ResourceAsyncState RetryDependencies(JobRetryType retryType)
        {
            int activeCount = 0;

            dependencies.Reset();
            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;

                ResourceAsyncState depAsyncState = dependency.AsyncState;

                switch (depAsyncState)
                {
                    case ResourceAsyncState.None:
                        AssetSystem.Retry(dependency, retryType);
                        if (dependency.AsyncState != ResourceAsyncState.Done)
                            ++activeCount;
                        break;

                    case ResourceAsyncState.Active:
                        ++activeCount;
                        break;

                    case ResourceAsyncState.Done:
                        ResourceStatus depStatus = dependency.Status;
                        switch (depStatus)
                        {
                            case ResourceStatus.Void:
                            case ResourceStatus.Error:
                                AssetSystem.Retry(dependency, retryType);
                                if (dependency.AsyncState != ResourceAsyncState.Done)
                                    ++activeCount;
                                break;
                        }
                        break;
                }
            }

            if (activeCount > 0)
                return ResourceAsyncState.Active;

            return ResourceAsyncState.Done;
        }


        /// <summary>
        /// Silence is raised around Subscribe because Subscribe notifies the new subscriber at
        /// once, and that notification must not start a load or treat the dependency as disposed.
        /// </summary>
        protected void SubmitDependency(IResourceHandle instance)
        {
            dependencies.SubmitUnique(instance);
            ++silence;
            instance.Subscribe(this);
            --silence;
        }


        protected bool RemoveDependency(IResourceHandle instance)
        {
            if (dependencies.Remove(instance) == false)
                return false;

            instance.Unsubscribe(this);
            return true;
        }


        /// <summary>
        /// Only an Active dependency blocks. One in state None does not hold this handle back.
        /// </summary>
        protected override bool AreDependenciesReady()
        {
            dependencies.Reset();
            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;

                ResourceAsyncState depAsyncState = dependency.AsyncState;

                if (depAsyncState == ResourceAsyncState.Done) continue;
                if (depAsyncState == ResourceAsyncState.Active) return false;
            }
            return true;
        }


        /// <summary>
        /// Cancels only dependencies that have a single subscriber, which is then this handle, so
        /// shared dependencies keep loading for their other users.
        /// </summary>
        protected void CancelDependencies()
        {
            dependencies.Reset();
            while (dependencies.MoveNext())
            {
                IResourceHandle dependency = dependencies.now as IResourceHandle;
                if (dependency.Refs == 1) dependency.Cancel();
            }
        }


        protected void ClearDependencies()
        {
            if (dependencies.IsEmpty) return;

            dependencies.Reset();
            while(dependencies.MoveNext())
                (dependencies.now as IReferable).Unsubscribe(this);
            dependencies.Clear();
        }


        /// <summary>
        /// A handle that never started just drops the dependency. Any other handle becomes Error
        /// with a dispose error, but its own subscribers are not notified here.
        /// </summary>
        protected void OnDependencyDispose(IResourceHandle dependency)
        {
            dependencies.Remove(dependency);

            if (asyncState == ResourceAsyncState.None) return;

            error = ResourceError.ERR_DEPENDENCY_DISPOSE;
            status = ResourceStatus.Error;
            asyncState = ResourceAsyncState.Done;
        }


        protected override void Dispose(bool dispose)
        {
            if (dispose) ClearDependencies();

            base.Dispose(dispose);
        }
    }
}
