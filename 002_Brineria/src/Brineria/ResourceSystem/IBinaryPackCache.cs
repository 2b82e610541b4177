/*
 * A file cache that also holds binary packs: it can test for or fetch a pack by key, find a pack
 * by asset URI along with its key, or move a pack file in under a key.
 */
using Brineria.Game.ResourceSystem;
using Brineria.ResourceSystem;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface IBinaryPackCache<TKey> : 
        IFileCache<TKey>
    {
        int PackCount { get; }
        bool HasPack (TKey key);

		Fact GetPack (TKey key, out BinaryPack pack);
		bool GetPackWithFile (AssetUri uri, out TKey key, out BinaryPack pack);
		Fact MovePack (TKey key, string filePath, bool overwrite, out string cachePath);
    } 
}
