namespace Brineria.Game.UI
{
	/// <summary>
	/// States of views, switched through the views themselves.
	/// </summary>
	public class ViewCollection : StateCollection
	{
		public void MapState(object key, object view)
		{
			SubmitViewState(key, view);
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
