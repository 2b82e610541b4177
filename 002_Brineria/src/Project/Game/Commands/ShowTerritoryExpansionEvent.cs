/*
 * Event payload carrying the building entity for a territory expansion request.
 */
using Project.Game.Commands;

using BRARIMEX;
using BRARIMEX.ServiceLocation.Activation;

using Brineria.MVCS;
using Brineria.MVCS.Routing;

using Brineria.Game;
using Brineria.Game;

using Brineria.ResourceSystem;

using UnityEngine;

using Brineria.Game.UI.uGUI.Windows;

namespace Project.Game.Commands
{   
    public struct ShowTerritoryExpansionEvent
    {
        public BuildingEntity building;
    }
}
