using UnityEngine;
using System;
using System.Collections.Generic;
using Brineria.Game;

/// <summary>
/// Entity with ID comparer
/// </summary>
public class HaveIDComparer : IComparer<IHaveID>
{
    /// <summary>
    /// Returns the default comparer
    /// </summary>
    public static readonly HaveIDComparer Default = new HaveIDComparer();

    /// <summary>
    /// Empty constructor
    /// </summary>
    public HaveIDComparer() 
    {
    }

    /// <summary>
    /// Compares by IDs
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(IHaveID x, IHaveID y)
    {
        // Null sorts before everything, and two nulls compare equal.
        if(x == null) return y != null ? -1 : 0;
        if(y == null) return 1;

        // ID 0 sorts before any positive ID and equals another 0. A negative y.ID also yields 0
        // here, so this is not a strict total order when negative IDs exist.
        if(x.ID == 0) return y.ID > 0 ? -1 : 0;
        if(y.ID == 0) return 1;

        // Only reached when neither ID is 0, so normal ascending order applies, e.g. 4 vs 9 gives
        // a negative result.
        return x.ID.CompareTo(y.ID);
    }
}
