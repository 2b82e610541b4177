/*
 * Typed view of ILiveValue, whose T Value hides the object property.
 */
namespace BRARIMEX
{
	public interface ILiveValue<T> : ILiveValue
	{
		new T Value { get; }
	}
}
