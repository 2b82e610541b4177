/*
 * Typed get and set of a value of type T, without access flags.
 */
namespace BRARIMEX
{
	public interface IAccessor<T>
	{
		T Get();

		void Set(T value);
	}
}
