/*
 * Two flag enums for waypoints, a type mask and a layer code mask; both combine with bitwise OR
 * and use 0 for None.
 */
using System;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game.Waypoints
{
    [Flags]
    public enum WaypointType
    {
        None = 0,
        Entrance = 1<<0,
        Exit = 1<<1,
        Path = 1<<2,
        Spawn = 1<<3,
        /// <summary>
        /// Bit 4 (value 16) is not assigned, so Portal moves on to 1&lt;&lt;5 = 32 and the later
        /// members follow from there.
        /// </summary>
        Portal = 1<<5,
        ModuleExit = 1<<6,
        ModuleEntrance = 1<<7,
        BuildingFront = 1 << 8,
        BuildingRoof = 1 << 9,
        WorkerInteraction = 1 << 10,
        ProfessionalInteracion = 1<<11,
        MainBuildingEntrance = 1<<12,
        Land = 1<<13
    }

    [Flags]
    public enum WaypointsLayerCode
    {
        None = 0,
        Pedestrian = 1<<0,
        Vehicle = 1<<1,
        Bike = 1<<2,
        Boat = 1<<3,
    }
}
