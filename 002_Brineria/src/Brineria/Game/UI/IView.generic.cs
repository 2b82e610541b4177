namespace Brineria.Game.UI
{
	/// <summary>
	/// A view that renders the data it holds.
	/// </summary>
	public interface IView<T>
	{
		T Data { get; set; }

		void UpdateState();
	}
}
