namespace Brineria.Game.UI.uGUI.Windows
{
	/// <summary>
	/// One state of a view, shown for one kind of data.
	/// </summary>
	public class State<T> : View, IView<T>
	{
		protected T data;

		public T Data
		{
			get { return data; }
			set { data = value; }
		}

		public virtual void UpdateState()
		{
		}
	}
}
