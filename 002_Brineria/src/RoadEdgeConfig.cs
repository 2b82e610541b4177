/*
 * Holds the road edge configuration and the set arithmetic that picks edge pieces. Get finds a
 * road's side settings by its material type and then by the road type behind its index, returning
 * null when either level has no match. Each SideSetting pairs a set of free side offsets with the
 * prefabs to show when those sides are free. FindBest covers a road's free sides greedily with
 * settings, using Subtract both to test that a setting fits and to remove its sides from what
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Roads;
using Brineria.Game;
using Brineria.IO;
using BRARIMEX.Extensions;
using UnityEngine;

// ReSharper disable once CheckNamespace
[Serializable]
[ConfigPath("Resources/Settings/RoadEdgeConfig")]
public class RoadEdgeConfig : ConfigFile<RoadEdgeConfig>
{
    public List<RoadEdgeSetting> roadEdgeSettings;

    public static List<SideSetting> Get(IPlacingRoad road)
    {
        RoadEdgeSetting materialTypeEntity = ConfigFile<RoadEdgeConfig>.Lazy.roadEdgeSettings.TryFind(x => x.materialType == road.RoadMaterialType);
        if (materialTypeEntity == null)
            return null;
        RoadType roadTypeEntity = ConfigService.RoadsConfig.GetRoadTypeByIndex(road.RoadIndex);

        var sideEntity = materialTypeEntity.settings.TryFind(x => x.roadType == roadTypeEntity);
        if (sideEntity == null)
            return null;

        return sideEntity.sideSettings;
    }


    [Serializable]
    public class RoadEdgeSetting
    {
        public RoadMaterialType materialType;
        public List<SettingEntity> settings;
    }

    [Serializable]
    public class SettingEntity
    {
        public RoadType roadType;
        public List<SideSetting> sideSettings;
    }

}

[Serializable]
public class SideSetting
{
    public CellOffsetEntity cellOffsetEntity;
    public List<GameObject> prefabs;
}

[Serializable]
public class CellOffsetEntity : IEquatable<CellOffsetEntity>
{
    public List<CellOffset> freeSides;

    /// <summary>
    /// Order is ignored: the counts must match and every side of this list must appear in the
    /// other, so [A,B] equals [B,A].
    /// </summary>
    public bool Equals(CellOffsetEntity other)
    {
        if (this.freeSides == null || other == null)
            return false;
        if (this.freeSides.Count != other.freeSides.Count)
            return false;

        for (int i = 0; i < this.freeSides.Count; i++)
        {
            if (!other.freeSides.Contains(freeSides[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Succeeds only when every side in second is also in first; result then holds first's sides
    /// minus second's, and Except also drops duplicates.
    /// </summary>
    public static bool Subtract(CellOffsetEntity first, CellOffsetEntity second, out CellOffsetEntity result)
    {
        result = null;
        // If our offsets is less then another one she cant check them all
        if (first.freeSides.Count < second.freeSides.Count)
            return false;

        for (int i = 0; i < second.freeSides.Count; i++)
        {
            if (!first.freeSides.Contains(second.freeSides[i]))
                return false;
        }

        result = new CellOffsetEntity()
        {
            freeSides = first.freeSides.Except(second.freeSides).ToList()
        };
        return true;
    }

    /// <summary>
    /// Sorts the passed list in place, fewest free sides first, then takes each setting whose sides
    /// all still remain. Example: free {A,B,C} with settings {A}, {C}, {A,B}: {A} leaves {B,C}, {C}
    /// leaves {B}, and {A,B} no longer fits, giving [{A},{C}].
    /// </summary>
    public static List<SideSetting> FindBest(CellOffsetEntity thisEntity, List<SideSetting> otherEntity)
    {
        otherEntity.Sort(new SideSettingComparer());

        var list = new List<SideSetting>();
        var current = thisEntity;
        for (int i = 0; i < otherEntity.Count; i++)
        {
            CellOffsetEntity revers;
            bool dis = Subtract(current, otherEntity[i].cellOffsetEntity, out revers);
            if (dis)
            {
                current = revers;
                list.Add((otherEntity[i]));
            }
        }
        return list;
    }
}

public class SideSettingComparer : IComparer<SideSetting>
{
    /// <summary>
    /// Orders by free side count only; List.Sort is not stable, so settings with equal counts may
    /// come out in any order.
    /// </summary>
    public int Compare(SideSetting x, SideSetting y)
    {
        if (x.cellOffsetEntity.freeSides.Count > y.cellOffsetEntity.freeSides.Count)
            return 1;
        if (x.cellOffsetEntity.freeSides.Count == y.cellOffsetEntity.freeSides.Count)
            return 0;
        return -1;
    }
}
