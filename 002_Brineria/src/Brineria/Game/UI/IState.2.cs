namespace Brineria.Game.UI
{
	/// <summary>
	/// A view that shows one value of T.
	/// </summary>
	public interface IState<T> : IView
	{
		T GetData();

		void SetData(T value);
	}
}
