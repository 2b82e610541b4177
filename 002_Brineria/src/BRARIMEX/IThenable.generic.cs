/*
 * Typed counterpart that returns IFuture<T>; it does not extend IThenable.
 */
namespace BRARIMEX
{
	public interface IThenable<T>
	{
		IFuture<T> Then();
	}
}
