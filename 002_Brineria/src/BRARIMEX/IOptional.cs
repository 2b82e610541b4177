/*
 * Optional T with a Value, and a TryGetValue that takes a default value.
 */
namespace BRARIMEX
{
	public interface IOptional<T> : INullable
	{
		T Value { get; }

		bool TryGetValue(out T value, T defaultValue);
	}
}
