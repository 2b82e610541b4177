/*
 * Fixed data group that binds chest item views to player chests for the chests window.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class ChestItemsDataGrpoup : ConstDataGroup<ChestItemView, PlayerChest>
    {
    } 
}
