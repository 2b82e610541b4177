/*
 * Exposes only the number of entries in a pack.
 */
namespace BRARIMEX.Serialization
{
	public interface IPackInfo
	{
		int Count { get; }
	}
}
