/*
 * Four loading states: none, loading, loaded, or failed with an error.
 */
namespace Brineria.Game.AI
{
	public enum LoadingStatus
	{
		None,
		Loading,
		Loaded,
		Error
	}
}
