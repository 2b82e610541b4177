using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    public struct ConstructionSelectedEvent
    {
        public BuildingEntity item;

        //// false, if constructioEvent: not double click and not drag'n'drop
        public bool isDraggedOut;

        public bool blockReturn;
    }
}
