/*
 * A file cache that also exposes a manifest and a total cache size.
 */
using Brineria.Game.ResourceSystem;
using Brineria.ResourceSystem;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface IDirectoryCache<TKey> : 
        IFileCache<TKey>
    {
        IManifest Manifest {get;}
        long TotalCacheSize ();
    } 
}
