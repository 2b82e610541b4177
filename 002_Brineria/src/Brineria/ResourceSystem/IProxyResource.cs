/*
 * A resource and resource info that can return a handle.
 */
namespace Brineria.ResourceSystem
{
    public interface IProxyResource : 
        IResource,
        IResourceInfo,
        IReferable<IReference<IResourceInfo>>
    {
        IResourceHandle GetHandle();
    }
}
