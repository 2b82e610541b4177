/*
 * Obsolete contract that decides, per key, pack and file, whether a cached pack file may be used.
 */
using System;


namespace Brineria.ResourceSystem
{
	[Obsolete("BAD DESIGN, packs that should not be used have to excluded otherwise")]
	public interface IBinaryPackCacheAuditor<TKey>
	{
		bool CanUseFileOfPack(TKey key, Brineria.Game.ResourceSystem.BinaryPack pack, AssetUri file);
	}
}
