namespace Brineria.Game.UI
{
	/// <summary>
	/// A view that shows one value of T.
	/// </summary>
	public interface IState<T> : IView, System.IDisposable
	{
		T GetData();

		void SetData(T value);
	}
}
