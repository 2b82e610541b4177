using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;

namespace Project.Game.UI.uGUI.Windows.BankWindow
{
	/// <summary>
	/// An offer in the bank's offers tab, shown and bought like any bank item.
	/// </summary>
	public class BankWindowOfferItemView : BankWindowElementItem
	{
	}
}
