/*
 * Read-only keyed pack with key enumeration, an indexer, ContainsKey and TryGetValue, on top of
 * IPackInfo's Count.
 */
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface IPackReadOnly : IPackInfo
	{
		IEnumerable<PackKey> Keys { get; }

		PackValue this[PackKey key] { get; }

		bool ContainsKey(PackKey key);

		bool TryGetValue(PackKey key, out PackValue value);
	}
}
