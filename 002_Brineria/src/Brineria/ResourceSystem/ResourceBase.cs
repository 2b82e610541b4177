/*
 * Common state for loadable handles: status, async state and error. Subscribe and notify plumbing
 * hands this handle to subscribers as IResourceHandle or IResourceInfo. Subclasses supply the
 * loading steps and Free, while this class applies the shared rules for progress, rejection and
 * disposal. Both rejection and disposal release the loaded result and then notify subscribers.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public abstract class ResourceBase :
        Referable,
        IResourceHandle,
        IResourceLocationInfo
    {
        protected object error;
        protected ResourceStatus status;
        protected ResourceAsyncState asyncState;


        public abstract AssetUri Uri { get; }
        public abstract AssetUrl Url { get; }

        public abstract Type ResourceType { get; }

        public abstract IResourceProvider Provider { get; }


        public ResourceStatus Status { get { return status; } }
        public object Error { get { return error; } }

        public ResourceAsyncState AsyncState { get { return asyncState; } }

        /// <summary>
        /// True only while a load is Active and AreDependenciesReady reports that something is
        /// still pending.
        /// </summary>
        public bool WaitsDependencies
        {
            get
            {
                if (asyncState != ResourceAsyncState.Active) return false;
                if (AreDependenciesReady()) return false;
                return true;
            }
        }

        public float Progress
        {
            get
            {
                switch (asyncState)
                {
                    case ResourceAsyncState.None: return 0f;
                    // An Active load that already has an error reports full progress; otherwise
                    // the subclass estimate is used.
                    case ResourceAsyncState.Active: return error != null ? 1f : GetProgress();
                    case ResourceAsyncState.Done: return 1f;
                }
                return 0f;
            }
        }


        public abstract bool CanRetry(bool async);
        public abstract void Retry(bool async);
        public abstract void Resolve();
        public abstract void Cancel();
        public abstract void Release();

        protected abstract bool AreDependenciesReady();
        protected abstract float GetProgress();


        public void Reject(object errorInfo) { Reject(errorInfo, true); }


        /// <summary>
        /// Returns 0 without a provider. Otherwise it appends to buffer through
        /// ManifestUtility.GetRecursiveReferences for this URI in the provider's manifest.
        /// </summary>
        public virtual int GatherDependencies(System.Collections.Generic.IList<ResourceDependency> buffer)
        {
            IResourceProvider provider = Provider;

            return provider == null ? 0 :
                ManifestUtility.GetRecursiveReferences(provider.Manifest, Uri, buffer);
        }


        protected abstract void Free();


        /// <summary>
        /// Ignored for a handle that never started (Void with state None), one already in Error, or
        /// one disposed, so the first rejection's error is kept. Otherwise the result is freed, the
        /// error stored and the handle marked Done. Subscribers are notified only when asked.
        /// </summary>
        protected virtual void Reject(object errorInfo, bool notify)
        {
            switch (status)
            {
                case ResourceStatus.Void:
                    if (asyncState == ResourceAsyncState.None)
                        return;
                    break;

                case ResourceStatus.Error:
                    return;

                case ResourceStatus.Dispose:
                    return;
            }

            Free();
            error = errorInfo;
            status = ResourceStatus.Error;
            asyncState = ResourceAsyncState.Done;

            if (notify) NotifyReferences();
        }


        /// <summary>
        /// A successful handle frees its result. A failed one only clears its error and keeps the
        /// Error status.
        /// </summary>
        protected void FreeByStatus()
        {
            switch (status)
            {
                case ResourceStatus.Success:
                    Free();
                    break;

                case ResourceStatus.Error:
                    error = null;
                    break;
            }
        }


        /// <summary>
        /// A subscriber that SubmitReference accepts is notified right away with the current state.
        /// DependentHandle guards this call with its silence counter.
        /// </summary>
        public void Subscribe(IReference<IResourceHandle> reference)
        {
            if (SubmitReference(reference))
                reference.Notify(this);
        }


        public void Subscribe(IReference<IResourceInfo> reference)
        {
            if (SubmitReference(reference))
                reference.Notify(this);
        }


        public void Subscribe(Action<IResourceHandle> reference)
        {
            if (SubmitReference(reference))
                reference.Invoke(this);
        }


        public void Subscribe(Action<IResourceInfo> reference)
        {
            if (SubmitReference(reference))
                reference.Invoke(this);
        }


        /// <summary>
        /// Interfaces are tried before delegates, and the IResourceHandle view before
        /// IResourceInfo, so an object that implements both is notified once.
        /// </summary>
        protected override bool NotifyReference(object instance)
        {
            IReference<IResourceHandle> r0 = instance as IReference<IResourceHandle>;
            if (r0 != null)
            {
                r0.Notify(this);
                return true;
            }

            IReference<IResourceInfo> r1 = instance as IReference<IResourceInfo>;
            if (r1 != null)
            {
                r1.Notify(this);
                return true;
            }

            Action<IResourceHandle> a0 = instance as Action<IResourceHandle>;
            if (a0 != null)
            {
                a0.Invoke(this);
                return true;
            }

            Action<IResourceInfo> a1 = instance as Action<IResourceInfo>;
            if (a1 != null)
            {
                a1.Invoke(this);
                return true;
            }

            return false;
        }


        protected override void Dispose(bool dispose)
        {
            error = ResourceError.ERR_DISPOSE;
            status = ResourceStatus.Dispose;
            asyncState = ResourceAsyncState.None;

            // Free runs directly on explicit disposal, or when the result is not a
            // UnityEngine.Object. During finalization, a Unity object is handed to
            // AssetSystem.JobService for scheduled disposal instead.
            if (dispose || !(AsObject() is UnityEngine.Object))
            {
                Free();
            }
            else
            {
                AssetSystem.JobService.ScheduleDispose(this);
            }

            NotifyReferences();
            base.Dispose(true);
        }
    }
}
