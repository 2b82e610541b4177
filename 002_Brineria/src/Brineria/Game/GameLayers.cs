/*
 * Declares named layers as UnityLayer values built from layer name strings; three fields have
 * names that differ from their strings, such as UI_3D for 3D-UI and FG for 2D-FG.
 */
using BRARIMEX;

namespace Brineria.Game 
{
    public class GameLayers : Layers
    {
        public static readonly UnityLayer
        Terrain     = "Terrain",
        Atmosphere  = "Atmosphere",
        Clouds      = "Clouds",
        Space       = "Space",
        Grid        = "Grid",
        GridError   = "GridError",
        Camera      = "Camera", 
        People      = "People",
        PeopleSensor = "PeopleSensor",
        Mouse       = "Mouse",
        ViewBlocker = "ViewBlocker",
        Transparent = "Transparent",
        SF          = "SF",
        UI_3D       = "3D-UI",
        FG          = "2D-FG",
        UI_2D       = "2D-UI";
    }
}
