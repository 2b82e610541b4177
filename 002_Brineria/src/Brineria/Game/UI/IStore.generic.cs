namespace Brineria.Game.UI
{
	/// <summary>
	/// A view that holds a value of T.
	/// </summary>
	public interface IStore<T> : IView
	{
		T GetData();
	}
}
