namespace Brineria.Game.UI
{
	/// <summary>
	/// A view that holds a piece of game data.
	/// </summary>
	public interface IStore : IView
	{
		object GetData();
	}
}
