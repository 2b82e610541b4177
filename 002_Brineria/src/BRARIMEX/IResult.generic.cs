/*
 * Typed result that adds a T Value to IResult's flag and Error.
 */
namespace BRARIMEX
{
	public interface IResult<T> : IResult
	{
		T Value { get; }
	}
}
