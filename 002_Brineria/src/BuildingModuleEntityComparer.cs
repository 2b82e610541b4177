using UnityEngine;
using System.Collections.Generic;
using Brineria.Game;

/// <summary>
/// Building module entity comparer, works same as comparing by ID
/// </summary>
public class BuildingModuleEntityComparer : IComparer<BuildingModuleEntity>
{
    /// <summary>
    /// Uses the shared default; replacing it here affects only this comparer instance.
    /// </summary>
    public HaveIDComparer haveIdComparer = HaveIDComparer.Default;

    /// <summary>
    /// Returns default comparer
    /// </summary>
    public static readonly BuildingModuleEntityComparer Default = new BuildingModuleEntityComparer();

    /// <summary>
    /// Empty constructor
    /// </summary>
    public BuildingModuleEntityComparer() 
    {
    }

    /// <summary>
    /// Compares by first ID
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(BuildingModuleEntity x, BuildingModuleEntity y)
    {
        // Same ordering as HaveIDComparer: null first, then ID 0, then ascending ID, e.g. null, 0,
        // 3, 7.
        return haveIdComparer.Compare(x, y);
    }
}
