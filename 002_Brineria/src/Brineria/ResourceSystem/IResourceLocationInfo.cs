/*
 * Exposes the URL where a resource is located.
 */
namespace Brineria.ResourceSystem
{
    public interface IResourceLocationInfo
    {
        AssetUrl Url { get; }
    }
}
