/*
 * A proxy resource whose handle can be set, with listeners added as references or as actions.
 */
using System;

namespace Brineria.ResourceSystem
{
    public interface IDynamicResource
        : IProxyResource,
        IReferable<IReference<IDynamicResource>>,
        IReferable<System.Action<IDynamicResource>>
    {
        bool SetHandle(IResourceHandle value, bool forceNotify);
    }
}
