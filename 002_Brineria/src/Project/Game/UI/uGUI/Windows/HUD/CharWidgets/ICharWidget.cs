namespace Project.Game.UI.uGUI.Windows.HUD.CharWidgets
{
	/// <summary>
	/// Marks the character widgets of the HUD.
	/// </summary>
	public interface ICharWidget
	{
	}
}
