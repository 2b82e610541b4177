/*
 * A single flag telling whether the implementer holds a value.
 */
namespace BRARIMEX
{
	public interface INullable
	{
		bool HasValue { get; }
	}
}
