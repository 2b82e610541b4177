/*
 * Lets an object free the resources it holds when asked.
 */
namespace Brineria.Game.UI
{
	public interface IReleaseResource
	{
		void ReleaseResources();
	}
}
