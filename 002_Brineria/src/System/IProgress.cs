/*
 * Minimal progress-reporting contract: Report receives each new value of T.
 */
namespace System
{
	public interface IProgress<T>
	{
		void Report(T value);
	}
}
