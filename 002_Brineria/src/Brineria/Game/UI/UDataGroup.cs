using System.Collections;
using System.Collections.Generic;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Renders a list of values, one view a value; views come from the factory as the list grows
	/// and the ones left over are hidden.
	/// </summary>
	public class UDataGroup<T> : UState<IList<T>>
	{
		protected IFactory<IState<T>> viewFactory;
		protected readonly List<IState<T>> createdViews = new List<IState<T>>();

		protected virtual IList GetViews()
		{
			return createdViews;
		}

		protected override void OnRender()
		{
			var count = data != null ? data.Count : 0;
			var views = GetViews();

			if (views == createdViews && viewFactory != null)
			{
				while (createdViews.Count < count)
				{
					createdViews.Add(viewFactory.Create());
				}
			}

			for (int i = 0, viewCount = views != null ? views.Count : 0; i < viewCount; i++)
			{
				var view = views[i] as IState<T>;
				if (view == null)
				{
					continue;
				}

				if (i < count)
				{
					view.SetData(data[i]);
					view.SetVisible(true);
				}
				else
				{
					view.SetVisible(false);
				}
			}
		}
	}
}
