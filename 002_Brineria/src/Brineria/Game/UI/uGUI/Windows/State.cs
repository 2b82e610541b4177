namespace Brineria.Game.UI.uGUI.Windows
{
	/// <summary>
	/// One state of a view, shown for one kind of data.
	/// </summary>
	public class State<T> : View, IView<T>
	{
		public T Data { get; set; }

		public virtual void UpdateState()
		{
		}
	}
}
