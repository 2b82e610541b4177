/*
 * Names scenes as UnityLevel values; Default is the same value as City3, not a separate scene.
 */
using BRARIMEX;

namespace Brineria.Game 
{
    public class GameLevels
    {
        public static readonly UnityLevel 
            City3           = "City-3",
            City4           = "City-4",
            Development     = "Development",
            SFX             = "sfx-scene",  
            Default         = City3;
    }
}
