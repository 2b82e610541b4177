/*
 * Callback taking a cache key and a file path.
 */
namespace Brineria.ResourceSystem
{
    public delegate void FileCacheEvent<TKey>(TKey key, string path);
}
