/*
 * Holds one shared read-only string key for the building hover factory.
 */
using UnityEngine;

namespace Brineria.Game
{
    public static class GameServices
    {
        // BuildingPlot Placement Services
        public static readonly string BUILDING_HOVER_FACTORY = "building-hover-factory";
    }
}
