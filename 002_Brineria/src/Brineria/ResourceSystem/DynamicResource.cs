/*
 * Stands as a fixed front for a resource handle that can be swapped: subscribers attach to the
 * DynamicResource once, and SetHandle can later point it at another handle. It subscribes to its
 * current handle and copies that handle's status and error into its own. Subscribers are notified
 * only when its own status actually changes. Disposing it detaches it from the handle and reports
 * the Dispose status.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class DynamicResource :
        Referable,
        IReference<IResourceHandle>,
        IDynamicResource,
        IProxyResource
    {
        public readonly AssetUri uri;
        public readonly Type systemType;

        protected object error;
        protected ResourceStatus status;
        protected IResourceHandle handle;


        public DynamicResource(AssetUri uri, Type systemType)
        {
            this.uri = uri;
            this.systemType = systemType;
        }


        public AssetUri Uri { get { return uri; } }
        public ResourceStatus Status { get { return status; } }
        public object Error { get { return error; } }


        public override object AsObject() { return handle?.AsObject(); }


        public IResourceHandle GetHandle() { return handle; }


        public bool SetHandle(IResourceHandle value) { return SetHandle(value, false); }


        /// <summary>
        /// Setting the handle it already has returns false and only sends a notification if one is
        /// forced. A new non-null handle is subscribed, and Subscribe calls Notify at once, which
        /// updates the status. Clearing the handle turns only a Success state into an Error with
        /// notification. A Void or Error state is left as it is.
        /// </summary>
        public bool SetHandle(IResourceHandle value, bool forceNotify)
        {
            if (handle == value)
            {
                if (forceNotify)
                    NotifyReferences();

                return false;
            }

            if( handle != null ) handle.Unsubscribe(this);

            error = null;
            handle = value;

            if( handle != null )
            {
                handle.Subscribe(this);
                return true;
            }

            if (status != ResourceStatus.Success) return true;

            error = ResourceError.ERR_HANDLE_NULL;
            status = ResourceStatus.Error;
            NotifyReferences();

            return true;
        }


        /// <summary>
        /// Only when SubmitReference accepts the subscriber does it receive the current state
        /// immediately.
        /// </summary>
        public void Subscribe(IReference<IResourceInfo> reference)
        {
            if( SubmitReference(reference) )
                reference.Notify(this);
        }


        public void Subscribe(Action<IResourceInfo> reference)
        {
            if (SubmitReference(reference))
                reference.Invoke(this);
        }


        public void Subscribe(IReference<IDynamicResource> reference)
        {
            if (SubmitReference(reference))
                reference.Notify(this);
        }


        public void Subscribe(Action<IDynamicResource> reference)
        {
            if (SubmitReference(reference))
                reference.Invoke(this);
        }


        /// <summary>
        /// The IDynamicResource interface is tried before IResourceInfo, and interfaces before
        /// delegates, so an object that implements several is called once. Any other object type
        /// returns false.
        /// </summary>
        protected override bool NotifyReference(object instance)
        {
            IReference<IDynamicResource> r0 = instance as IReference<IDynamicResource>;
            if( r0 != null )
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

            Action<IDynamicResource> a0 = instance as Action<IDynamicResource>;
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
            if (handle != null) { handle.Unsubscribe(this); handle = null; }

            NotifyReferences();
            base.Dispose(dispose);
        }


        /// <summary>
        /// Void becomes an error with a marker, Error keeps the handle as the error object, Success
        /// clears the error, and Dispose drops the handle. For example, a handle that goes from
        /// Success to Dispose moves this resource from Success to Error and notifies its
        /// subscribers. A second Error from the handle sends nothing, because the status is
        /// unchanged.
        /// </summary>
        public void Notify(IResourceHandle source)
        {
            ResourceStatus oldStatus = status;
            ResourceStatus newStatus = source.Status;

            switch (newStatus)
            {
                case ResourceStatus.Void:
                    error = ResourceError.ERR_HANDLE_VOID;
                    status = ResourceStatus.Error;
                    break;

                case ResourceStatus.Error:
                    error = source;
                    status = ResourceStatus.Error;
                    break;

                case ResourceStatus.Success:
                    error = null;
                    status = ResourceStatus.Success;
                    break;

                case ResourceStatus.Dispose:
                    handle = null;
                    error = ResourceError.ERR_HANDLE_DISPOSE;
                    status = ResourceStatus.Error;
                    break;

            }

            if( oldStatus != status )
                NotifyReferences();
        }
    }
}
