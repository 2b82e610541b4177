/*
 * Anything that hands out an untyped IFuture through Then.
 */
namespace BRARIMEX
{
	public interface IThenable
	{
		IFuture Then();
	}
}
