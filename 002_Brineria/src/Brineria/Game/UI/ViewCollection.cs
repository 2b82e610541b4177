using System;

namespace Brineria.Game.UI
{
	/// <summary>
	/// States keyed by any value that converts to an integer (enums, bools), switching views.
	/// </summary>
	public class ViewCollection : StateCollection
	{
		public void MapState(object key, object view)
		{
			SubmitViewState(Convert.ToInt32(key), view);
		}

		public bool ActivateState(object key)
		{
			return ActivateState(Convert.ToInt32(key));
		}

		protected override bool SwitchViewVisibility(object view, bool visible)
		{
			var switchable = view as IView;
			if (switchable == null)
			{
				return false;
			}

			switchable.SetVisible(visible);
			return true;
		}
	}
}
