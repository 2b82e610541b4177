/*
 * Declares a typed copy operation whose Clone returns T instead of object.
 */
namespace System
{
	public interface ICloneable<T>
	{
		T Clone();
	}
}
