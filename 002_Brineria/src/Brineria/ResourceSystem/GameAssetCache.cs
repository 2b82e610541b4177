/*
 * Resource cache that builds a plain GameAsset for a requested uri.
 */
using Brineria.ResourceSystem;

namespace Brineria.ResourceSystem
{
	public class GameAssetCache : ResourceCache<GameAsset>
	{
		public override GameAsset CreateNew(AssetUri uri)
		{
			return new GameAsset(uri);
		}
	}
}
