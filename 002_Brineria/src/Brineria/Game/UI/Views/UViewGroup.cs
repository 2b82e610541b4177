using System.Collections;

namespace Brineria.Game.UI.Views
{
	/// <summary>
	/// A data group over a fixed set of views.
	/// </summary>
	public abstract class UViewGroup<T> : UDataGroup<T>
	{
		protected abstract override IList GetViews();
	}
}
