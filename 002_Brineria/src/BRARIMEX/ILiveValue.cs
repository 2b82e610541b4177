/*
 * Untyped read access to a value, with HasValue and IsDynamic flags.
 */
namespace BRARIMEX
{
	public interface ILiveValue
	{
		object Value { get; }

		bool HasValue { get; }

		bool IsDynamic { get; }
	}
}
