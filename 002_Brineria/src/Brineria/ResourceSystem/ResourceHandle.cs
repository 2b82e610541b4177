/*
 * Handle with no dependencies: Retry runs the subclass request directly. When that request
 * completes synchronously, the result is read and subscribers are notified. An asynchronous
 * request finishes later through Resolve.
 */
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public abstract class ResourceHandle :
        ResourceBase
    {
        protected abstract ResourceAsyncState ExecuteRequest(bool async);
        protected abstract ResourceStatus Retrieve();


        public override void Retry(bool async)
        {
            if (status == ResourceStatus.Success) return;
            if (asyncState == ResourceAsyncState.Active) return;

            // The status is not reset to Void here, so a failed handle keeps the Error status
            // until its new request completes.
            error = null;

            asyncState = ExecuteRequest(async);
            if (asyncState != ResourceAsyncState.Done) return;

            if (error == null) status = Retrieve();
            else status = ResourceStatus.Error;

            NotifyReferences();
        }


        public override void Resolve()
        {
            if (error == null) status = Retrieve();
            else status = ResourceStatus.Error;

            asyncState = ResourceAsyncState.Done;
            NotifyReferences();
        }


        public override void Cancel() { Reject(ResourceError.ERR_CANCEL); }
        public override void Release() { Reject(ResourceError.ERR_RELEASE); }
    }
}
