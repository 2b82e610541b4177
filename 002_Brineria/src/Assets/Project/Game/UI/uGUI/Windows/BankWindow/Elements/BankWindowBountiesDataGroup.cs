/*
 * Binds bounty item views to bank element data, and exposes itself through IBankWindowDataGroup so
 * that BankWindowView can fill it.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Project.Game.UI.uGUI.Windows.BankWindow;

namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
    public class BankWindowBountiesDataGroup : DataGroup<BankWindowBountyItemView, BankWindowElementData>, IBankWindowDataGroup
    {
    }
}
