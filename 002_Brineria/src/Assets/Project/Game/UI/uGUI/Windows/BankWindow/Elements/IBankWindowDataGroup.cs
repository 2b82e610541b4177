/*
 * Contract for a bank window group that receives a list of element data.
 */
namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
    using Brineria.Game.UI.uGUI.Windows.BankWindow;
    using System.Collections.Generic;

    public interface IBankWindowDataGroup
    {
        void SetData(IList<BankWindowElementData> data);
    }
}
