using Brineria.MVCS;

namespace Brineria.Game.UI
{
	/// <summary>
	/// A state view kept as a remote component of its game object: setting data initialises it
	/// once and renders the data at once.
	/// </summary>
	public abstract class RState<TState> : RemoteComponent, IState<TState>
	{
		protected TState data;
		private IEventDispatcher dispatcher;

		public IEventDispatcher Dispatcher
		{
			get { return dispatcher ?? (dispatcher = new EventDispatcher()); }
		}

		protected abstract void OnRender();

		public TState GetData()
		{
			return data;
		}

		public virtual void SetData(TState value)
		{
			Initialize();
			data = value;
			OnRender();
		}

		public virtual void SetVisible(bool value)
		{
			if (gameObject != null && gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}
	}
}
