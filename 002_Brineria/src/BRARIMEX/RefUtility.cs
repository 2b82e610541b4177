/*
 * Swaps two variables through a temporary copy of the first.
 */
namespace BRARIMEX
{
	public static class RefUtility
	{
		public static void Swap<T>( ref T x, ref T y )
		{
			var t = x;

			x = y;

			y = t;
		}
	}
}
