using System.Collections.Generic;

namespace Brineria.Game.UI.uGUI.Windows
{
	/// <summary>
	/// Views mapped to keys; setting a state hides the other views and shows the mapped one with
	/// the data.
	/// </summary>
	public class DataViewCollection<T>
	{
		protected readonly Dictionary<object, IView<T>> states = new Dictionary<object, IView<T>>();

		public void MapState(object key, IView<T> view)
		{
			states[key] = view;
		}

		public void SubmitViewState(object key, IView<T> view)
		{
			MapState(key, view);
		}

		public void SetState(object key, T data)
		{
			IView<T> active;
			states.TryGetValue(key, out active);

			foreach (var view in states.Values)
			{
				if (view != active)
				{
					SetVisible(view, false);
				}
			}

			if (active == null)
			{
				return;
			}

			active.Data = data;
			SetVisible(active, true);
			active.UpdateState();
		}

		public void ActivateState(object key, T data)
		{
			SetState(key, data);
		}

		private static void SetVisible(IView<T> view, bool visible)
		{
			var switchable = view as IView;
			if (switchable != null)
			{
				switchable.SetVisible(visible);
			}
		}
	}
}
