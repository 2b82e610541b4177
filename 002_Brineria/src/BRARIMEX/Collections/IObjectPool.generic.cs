/*
 * Typed pool contract that adds Get, returning T instead of object.
 */
namespace BRARIMEX.Collections
{
	public interface IObjectPool<T> : IObjectPool
	{
		T Get();
	}
}
