/*
 * Exposes a single read-only object Value and nothing else.
 */
namespace BRARIMEX
{
	public interface IValue
	{
		object Value { get; }
	}
}
