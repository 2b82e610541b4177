/*
 * A plain holder that pairs a player contract with its player building; it has no behaviour of its
 * own.
 */
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using UnityEngine;
using Brineria.Game.Jobs;
using CityBuilder.Buildings.Data;
using Brineria.Game.Config;
using Brineria.Game.Plants;
using BRARIMEX.Extensions;
using BRARIMEX;
using Brineria.Collections;

namespace Brineria.Game {
    class PlantContractInfo {
        public PlayerContract contract;
        public PlayerBuilding bulding;
    }
}
