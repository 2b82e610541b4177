using UnityEngine;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.Config;

/// <summary>
/// Decor set comparer, works same as comparing by ID
/// </summary>
public class DecorSetComparer : IComparer<BuildingDecorSet>
{
    /// <summary>
    /// Holds the shared default instance; assigning another comparer changes how every
    /// DecorSetComparer user sorts.
    /// </summary>
    public HaveIDComparer haveIdComparer = HaveIDComparer.Default;

    /// <summary>
    /// Returns default comparer
    /// </summary>
    public static readonly DecorSetComparer Default = new DecorSetComparer();

    /// <summary>
    /// Empty constructor
    /// </summary>
    public DecorSetComparer() 
    {
    }

    /// <summary>
    /// Compares by first ID
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(BuildingDecorSet x, BuildingDecorSet y)
    {
        // Passes straight through, so a null set or a set with ID 0 sorts before any set with a
        // positive ID.
        return haveIdComparer.Compare(x, y);
    }
}
