/*
 * A resource handle combines info, location and several listener kinds with load control: it
 * reports async state and progress, can retry, cancel, resolve and release, and gathers
 * dependencies into a buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using Object = UnityEngine.Object;

namespace Brineria.ResourceSystem
{
    public interface IResourceHandle
        : IResourceInfo,
        IReferable<System.Action<IResourceHandle>>,         
        IReferable<IReference<IResourceInfo>>,        
        IReferable<IReference<IResourceHandle>>,
        IResourceLocationInfo,
        IResource
    {
        Type ResourceType { get; }
        ResourceAsyncState AsyncState { get; }
        bool WaitsDependencies { get; }
        float Progress { get; }

        /// <summary>
        /// Retry takes the same async flag that CanRetry checks.
        /// </summary>
        bool CanRetry (bool async);
        void Retry (bool async);
        void Cancel ();

        void Resolve();
        void Release ();

        int GatherDependencies (IList<ResourceDependency> buffer);
    }
}
