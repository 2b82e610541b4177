/*
 * Supplies random skin and hair colors from a config loaded lazily through Mono. When a list is
 * null or empty, the matching default color is returned instead.
 */
using System.Collections.Generic;
using Brineria.Game;
using Brineria.IO;
using BRARIMEX.Extensions;
using UnityEngine;

[ConfigPath("Resources/Settings/NpcOutlookConfig")]
public class NpcOutlookConfig : ConfigFile<NpcOutlookConfig>
{
    protected static NpcOutlookConfig mono;
    public List<Color> skinColors;
    public List<Color> hairColors;
    public Color defaultSkinColor;
    public Color defaultHairColor;

    /// <summary>
    /// Creates empty color lists when none exist yet.
    /// </summary>
    protected NpcOutlookConfig()
    {
        if (skinColors == null)
            skinColors = new List<Color>();

        if (hairColors == null)
            hairColors = new List<Color>();
    }

    public static NpcOutlookConfig Mono
    {
        get
        {
            // Lazy loading of configs
            return mono ?? (mono = Brineria.IO.ConfigFile<NpcOutlookConfig>.SafeLoad());
        }
    }

    /// <summary>
    /// Picks a random entry from the skin list.
    /// </summary>
    public Color GetRandomSkinColor()
    {
        return skinColors != null && skinColors.Count > 0 ? skinColors.GetRandom() : defaultSkinColor;
    }

    public Color GetRandomHairColor()
    {
        return hairColors != null && hairColors.Count > 0 ? hairColors.GetRandom() : defaultHairColor;
    }
}
