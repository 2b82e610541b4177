namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
	using global::Brineria.Game.UI;

	/// <summary>
	/// A HUD event widget that works out by itself whether it is shown and asks the list through its
	/// dispatcher.
	/// </summary>
	public interface IEventWidget : IView
	{
		void ResolveState();
	}
}
