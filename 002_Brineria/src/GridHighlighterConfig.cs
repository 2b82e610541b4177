/*
 * Holds the highlight prefab and a list that maps highlight types to colors.
 */
using System;
using System.Collections.Generic;
using Brineria.IO;
using UnityEngine;

[ConfigPath("Resources/Settings/GridHighlighterConfig")]
public class GridHighlighterConfig : ConfigFile<GridHighlighterConfig>
{
    public GameObject Asset;

    [Serializable]
    public class GridHighlighterEntry
    {
        public GridHighlightType type;
        public Color color;
    }

    public List<GridHighlighterEntry> gridHighlighters = new List<GridHighlighterEntry> ();
    
    /// <summary>
    /// Returns the color of the first entry with the type, or white when no entry matches.
    /// </summary>
    public Color ColorByType(GridHighlightType type)
    {
        for (int i = 0; i < gridHighlighters.Count; i++)
        {
            if (gridHighlighters[i].type == type)
            {
                return gridHighlighters[i].color;
            }
        }

        return Color.white;
    }
}
