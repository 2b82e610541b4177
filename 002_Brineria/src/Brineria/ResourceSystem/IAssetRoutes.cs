/*
 * Tries to resolve an asset URI to a URL.
 */
namespace Brineria.ResourceSystem 
{
    public interface IAssetRoutes {
        bool TryGetUrl(AssetUri uri, out AssetUrl url);
    }
}
