/*
 * Seven state values for a flow, from None to Finished.
 */
namespace Brineria.Game.AI
{
	public enum FlowState
	{
		None,
		Default,
		Initializing,
		Initialized,
		Running,
		WaitingForUserInput,
		Finished
	}
}
