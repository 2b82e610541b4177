/*
 * A single Reset method that takes no arguments.
 */
namespace BRARIMEX.Serialization
{
	public interface IResetable
	{
		void Reset();
	}
}
