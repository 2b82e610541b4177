/*
 * Read-only typed Value; this interface does not inherit from IValue.
 */
namespace BRARIMEX
{
	public interface IValue<T>
	{
		T Value { get; }
	}
}
