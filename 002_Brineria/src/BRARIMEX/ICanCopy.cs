/*
 * Contract with one method, Copy, that receives another instance of T.
 */
namespace BRARIMEX
{
	public interface ICanCopy<T>
	{
		void Copy(T other);
	}
}
