/*
 * Base for resources that are derived from one parent handle and can load only after that parent
 * has succeeded. Setting Parent subscribes to it. Retry records the requested mode as a promise,
 * then retries the parent if it is idle or failed, and otherwise loads at once. Notifications from
 * the parent drive the rest: success runs the pending load through RetrySelf, while a void, failed
 * or disposed parent rejects this resource. Asynchronous loads finish through Resolve.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public abstract class NestedResource : 
        ResourceBase,
        IReference<IResourceHandle>,
        INestedResource
    {
        protected const int PROMISE_NONE = 0;
        protected const int PROMISE_RETRY = 1;
        protected const int PROMISE_RETRY_ASYNC = 2;

        /// <summary>
        /// Holds the mode requested by the last Retry until the parent succeeds. PROMISE_NONE means
        /// no load is waiting.
        /// </summary>
        protected int promise = PROMISE_NONE;
        protected IResourceHandle parent;

        protected abstract bool CanExecuteRequest(bool async);
        protected abstract ResourceAsyncState ExecuteRequest(bool async);
        protected abstract ResourceStatus Retrieve();


        public IResourceHandle Parent
        {
            get { return parent; }
            // If an old parent existed, unsubscribing from it rejects this resource without
            // notification, which frees its result. Subscribing to the new parent notifies at
            // once, so that parent's current status is applied immediately. Clearing the parent
            // only notifies subscribers.
            set
            {
                if (parent == value) return;

                if ( this.UnsubscribeFrom(ref parent) )
                    Reject(ResourceError.ERR_PARENT_MODIFY, false);

                parent = value;

                if (parent != null) parent.Subscribe(this);
                else NotifyReferences();
            }
        }


        /// <summary>
        /// No retry is possible without a parent. If the parent has succeeded, only the subclass
        /// check applies; otherwise the parent must be retryable too.
        /// </summary>
        public override bool CanRetry(bool async)
        {
            if (parent == null) return false;

            ResourceStatus parentStatus = parent.Status;

            if (parentStatus == ResourceStatus.Success)
                return CanExecuteRequest(async);

            return parent.CanRetry(async) && CanExecuteRequest(async);
        }


        /// <summary>
        /// The promise is set before the parent is retried, so a parent that finishes synchronously
        /// can start the load from inside AssetSystem.Retry. A parent that is done but Void or
        /// disposed falls into the default branch and loads directly.
        /// </summary>
        public override void Retry(bool async)
        {
            if (status == ResourceStatus.Success) return;
            if (asyncState == ResourceAsyncState.Active) return;

            error = null;
            status = ResourceStatus.Void;
            asyncState = ResourceAsyncState.Active;
            promise = async ? PROMISE_RETRY_ASYNC : PROMISE_RETRY;


            JobRetryType parentRetryType = async ? JobRetryType.ScheduleAsync : JobRetryType.Now;

            ResourceAsyncState parentAsyncState = parent.AsyncState;

            switch (parentAsyncState)
            {
                case ResourceAsyncState.None:
                    AssetSystem.Retry(parent, parentRetryType);
                    break;

                case ResourceAsyncState.Active: break;

                case ResourceAsyncState.Done:
                    ResourceStatus parentStatus = parent.Status;

                    switch (parentStatus)
                    {
                        case ResourceStatus.Error:
                            AssetSystem.Retry(parent, parentRetryType);
                            break;

                        default:
                            RetrySelf(async);
                            break;
                    }
                    break;
            }
        }


        public override void Resolve()
        {
            if (error == null) status = Retrieve();
            else status = ResourceStatus.Error;

            promise = PROMISE_NONE;
            asyncState = ResourceAsyncState.Done;
            NotifyReferences();
        }


        public override void Cancel() { Reject(ResourceError.ERR_CANCEL, true); }
        public override void Release() { Reject(ResourceError.ERR_RELEASE, true); }


        /// <summary>
        /// No error check comes before ExecuteRequest. Any result other than Active is read and
        /// announced at once.
        /// </summary>
        protected void RetrySelf(bool async)
        {
            promise = PROMISE_NONE;

            asyncState = ExecuteRequest(async);
            if (asyncState == ResourceAsyncState.Active) return;

            status = Retrieve();
            NotifyReferences();
        }


        protected override bool AreDependenciesReady()
        {
            if (parent.AsyncState == ResourceAsyncState.Done) return true;
            return false;
        }


        protected override void Dispose(bool dispose)
        {
            promise = PROMISE_NONE;
            this.UnsubscribeFrom(ref parent);

            base.Dispose(dispose);
        }


        protected override void Reject(object errorInfo, bool notify)
        {
            promise = PROMISE_NONE;
            base.Reject(errorInfo, notify);
        }


        /// <summary>
        /// A successful parent resumes only a pending promise; if none is waiting, nothing happens.
        /// Reject ignores a resource that is Void and never started. Subscribing a fresh resource
        /// to a void parent therefore leaves it untouched.
        /// </summary>
        public void Notify(IResourceHandle source)
        {
            ResourceStatus newStatus = source.Status;
            switch (newStatus)
            {
                case ResourceStatus.Void:
                    Reject(ResourceError.ERR_PARENT_VOID);
                    break;

                case ResourceStatus.Success:
                    switch (asyncState)
                    {
                        case ResourceAsyncState.Active:
                        case ResourceAsyncState.Done:
                            switch (promise)
                            {
                                case PROMISE_RETRY: RetrySelf(false); break;
                                case PROMISE_RETRY_ASYNC: RetrySelf(true); break;
                            }
                            break;
                    }
                    break;

                case ResourceStatus.Error:
                    Reject(parent, true);
                    break;

                case ResourceStatus.Dispose:
                    this.UnsubscribeFrom(ref parent);
                    Reject(ResourceError.ERR_PARENT_DISPOSE, true);
                    break;
            }
        }


        /// <summary>
        /// A parent that is a Resource is written in full through its own ToString(ITextWriter).
        /// Any other parent object goes through the writer's plain Write.
        /// </summary>
        public override void ToString(BRARIMEX.IO.ITextWriter buffer)
        {
            base.ToString(buffer);


            Resource instance = parent as Resource;

            buffer.WriteLine();
            buffer.Write("parent: ");
            if (instance == null) buffer.Write(parent);
            else instance.ToString(buffer);
        }
    }
}
