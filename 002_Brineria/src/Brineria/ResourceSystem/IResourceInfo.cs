/*
 * Identity and outcome of a resource: its URI, status and error, with listeners that can
 * subscribe.
 */
using System;

namespace Brineria.ResourceSystem
{
    public interface IResourceInfo
        : IReferable<System.Action<IResourceInfo>>,
        IReferable<IReference<IResourceInfo>>,
        IResource
    {
        AssetUri Uri {get;}
        ResourceStatus Status {get;}
        object Error {get;}
    }
}
