/*
 * Flags for a building's state; Open (1) and HasBase (2) can be set together, giving 3.
 */
using System;

namespace Brineria.Game
{
    /// <summary>
    /// 建筑状态.
    /// </summary>
    [Flags]
    public enum BuildingState : byte
    {
        None = 0,
        Open = 1,
        HasBase = 1 << 1,
    }
}
