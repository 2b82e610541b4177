/*
 * Resolve takes a T value; this interface does not extend the untyped IResolvable.
 */
namespace BRARIMEX
{
	public interface IResolvable<T> : IRejectable
	{
		void Resolve(T value);
	}
}
