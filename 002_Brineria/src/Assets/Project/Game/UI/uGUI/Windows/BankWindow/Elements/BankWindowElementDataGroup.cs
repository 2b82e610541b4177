/*
 * Pairs the bank window item renderer with its data type through the generic DataGroup base.
 */
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
	public class BankWindowElementDataGroup : DataGroup<BankWindowElementItem, BankWindowElementData>
	{ }
}
