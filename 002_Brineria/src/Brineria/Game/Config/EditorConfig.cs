/*
 * Editor settings loaded from Resources/Settings/EditorConfig, holding one waypoint template
 * object.
 */
using Brineria.IO;
using UnityEngine;

namespace Brineria.Game.Config
{
    [ConfigPath("Resources/Settings/EditorConfig")]
    public class EditorConfig : ConfigFile<EditorConfig>
    {
        public GameObject waypointTemplate;
    }
}
