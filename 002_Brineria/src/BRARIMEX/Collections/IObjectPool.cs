/*
 * Untyped pool contract: hands out an object and takes one back, which yields an int.
 */
namespace BRARIMEX.Collections
{
	public interface IObjectPool
	{
		object GetObject();

		int ReturnObject(object value);
	}
}
