/*
 * A disk cache rooted at the given directory, adding nothing to FileSystemCache.
 */
namespace Brineria.ResourceSystem
{
    public class AssetsCache : FileSystemCache
    {
        public AssetsCache(string rootDirectoryPath) : base(rootDirectoryPath)
        {
        }
    }
}
