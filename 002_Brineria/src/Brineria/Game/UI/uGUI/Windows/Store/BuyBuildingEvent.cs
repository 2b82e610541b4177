/*
 * Event payload carrying the building entity chosen for purchase.
 */
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    public struct BuyBuildingEvent
    {
        public BuildingEntity item;
    }
}
