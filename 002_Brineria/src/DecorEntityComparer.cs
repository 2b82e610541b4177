using UnityEngine;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.Config;

/// <summary>
/// Decor entity comparer, works same as comparing by ID
/// </summary>
public class DecorEntityComparer : IComparer<DecorEntity>
{
    /// <summary>
    /// Shared with every comparer that holds the default, so ordering stays identical to plain ID
    /// ordering unless a different instance is assigned here.
    /// </summary>
    public HaveIDComparer haveIdComparer = HaveIDComparer.Default;

    /// <summary>
    /// Returns default comparer
    /// </summary>
    public static readonly DecorEntityComparer Default = new DecorEntityComparer();

    /// <summary>
    /// Empty constructor
    /// </summary>
    public DecorEntityComparer() 
    {
    }

    /// <summary>
    /// Compares by first ID
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(DecorEntity x, DecorEntity y)
    {
        // Relies on DecorEntity being an IHaveID; nulls and zero IDs sort first.
        return haveIdComparer.Compare(x, y);
    }
}
