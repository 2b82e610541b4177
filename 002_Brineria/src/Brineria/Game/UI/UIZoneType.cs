/*
 * Names the UI zones as string constants and lists all four in Zones, in the order Default,
 * Camera, Workspace, ProfFocus.
 */
using UnityEngine;
using Brineria.UI;

namespace Brineria.Game.UI
{
    public static class UIZoneType
    {
        public static readonly string Default = "default";
        public static readonly string Camera = "camera";
        public static readonly string Workspace = "workspace";
        public static readonly string ProfFocus = "prof-focus";

        public static readonly string[] Zones = new string[]
        {
            Default,
            Camera,
            Workspace,
            ProfFocus,
        };
    }
}
