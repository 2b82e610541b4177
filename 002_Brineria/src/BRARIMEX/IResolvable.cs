/*
 * Adds a no-argument Resolve to the Reject inherited from IRejectable.
 */
namespace BRARIMEX
{
	public interface IResolvable : IRejectable
	{
		void Resolve();
	}
}
