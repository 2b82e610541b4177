/*
 * Contract for objects that expose their own key of type TKey.
 */
namespace BRARIMEX.Collections
{
	public interface IHaveKey<TKey>
	{
		TKey Key { get; }
	}
}
