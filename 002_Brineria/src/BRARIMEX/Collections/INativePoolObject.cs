/*
 * Callbacks an object implements to be told when it is acquired and returned.
 */
namespace BRARIMEX.Collections
{
	public interface INativePoolObject
	{
		void OnAcquire();

		void OnReturn();
	}
}
