/*
 * Terrain kinds and a terrain backend contract: raycast against terrain, with water optional, get
 * the terrain type at a world point, and sample the static height.
 */
using UnityEngine;

public enum TerrainType
{
    Sand,
    Grass,
}

/// <summary>
/// General stuff for terrain implementation
/// </summary>
public interface ITerrainManagerImpl
{
    bool Raycast(Ray lookRay, out RaycastHit info, float maxDistance = Mathf.Infinity, bool includeWater = false);
    TerrainType GetTerrainType(Vector3 worldPos);
    float StaticHeight(Vector3 position, bool includeWater = false);
}
