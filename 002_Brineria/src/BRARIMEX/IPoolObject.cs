/*
 * Hooks a pooled object gets on acquire, return and destroy.
 */
namespace BRARIMEX
{
	public interface IPoolObject
	{
		void OnAcquire();

		void OnReturn();

		void OnDestroy();
	}
}
