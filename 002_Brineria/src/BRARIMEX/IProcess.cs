/*
 * Anything advanced by calling Tick, which has no arguments or result.
 */
namespace BRARIMEX
{
	public interface IProcess
	{
		void Tick();
	}
}
