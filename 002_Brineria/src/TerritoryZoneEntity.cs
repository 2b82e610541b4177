/*
 * Serializable zone descriptors: a build zone keyed by purpose, and a territory by id and colour.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildZoneEntity
{
    #region Fields

    public AreaPurpose purpose;

    #endregion
};
[Serializable]
public class TerritoryZoneEntity
{
    #region Fields

    public int territoryId;
    public Color Color;
    #endregion

}
