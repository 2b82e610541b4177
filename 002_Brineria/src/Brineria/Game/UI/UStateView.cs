using Brineria.UI;

namespace Brineria.Game.UI
{
	/// <summary>
	/// A state view whose links store is filled from its own object when it initialises.
	/// </summary>
	public abstract class UStateView<TState, TLinks> : UState<TState> where TLinks : UILinksStore, new()
	{
		public readonly TLinks @_ = new TLinks();

		protected override void OnInitialize()
		{
			UILinks.InitLinks(@_, gameObject);
			base.OnInitialize();
		}
	}
}
