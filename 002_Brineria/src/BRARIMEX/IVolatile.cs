/*
 * Read-only typed Value, the same shape as IValue<T> but a separate type.
 */
namespace BRARIMEX
{
	public interface IVolatile<T>
	{
		T Value { get; }
	}
}
