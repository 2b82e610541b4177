/*
 * Answers height, terrain type and raycast queries through static methods on TerrainManager, which
 * chooses an implementation on every call. UnityTerrainManager is used when an active Unity
 * Terrain draws its heightmap. Otherwise MeshTerrainManager is used, which raycasts down against
 * physics layers. Both implementations are created lazily and kept in static fields shared by all
 * callers. The component registers itself with the service locator in Awake, and Mono fetches it
 * back lazily. StaticHeight adds 0.72 to the ground height, except on the Unity path when
 * includeWater gets a hit.
 */
using System;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class TerrainManager : MonoBehaviour
{
    protected static TerrainManager mono;
    protected static UnityTerrainManager unityTerrainManager;
    protected static MeshTerrainManager meshTerrainManager;

    public static TerrainManager Mono
    {
        // The lookup is cached only once it returns non-null, so a null result is retried on the
        // next access.
        get { if (mono == null) { mono = Services.Get<TerrainManager>(); } return mono; }
    }

    public static bool HasTerrain => true;
    /// <summary>
    /// A terrain that exists but has drawHeightmap off falls back to the mesh implementation.
    /// </summary>
    public static bool IsUnityTerrainActive => Terrain.activeTerrain != null && Terrain.activeTerrain.drawHeightmap;

    public static UnityTerrainManager UnityTerrainManager => unityTerrainManager ?? (unityTerrainManager = new UnityTerrainManager());

    public static MeshTerrainManager MeshTerrainManager => meshTerrainManager ?? (meshTerrainManager = new MeshTerrainManager());

    protected void Awake()
    {
        // Mono depends on this binding to find the instance.
        Services.Bind<TerrainManager>().ToConstant(this);
    }

    public static float StaticHeight(Vector3 position, bool includeWater = false)
    {
        return ResolveTerrainManager().StaticHeight(position, includeWater);
    }

    public static Vector3 HeightAdjusted(Vector3 position, bool includeWater = false)
    {
        // Keeps x and z and replaces only y with the resolved height.
        return new Vector3(position.x, StaticHeight(position, includeWater), position.z);
    }

    public static TerrainType GetTerrainType(Vector3 worldPos)
    {
        return ResolveTerrainManager().GetTerrainType(worldPos);
    }

    public static bool Raycast(Ray lookRay, out RaycastHit info, float maxDistance = Mathf.Infinity, bool includeWater = false)
    {
        return ResolveTerrainManager().Raycast(lookRay, out info, maxDistance, includeWater);
    }

    public static ITerrainManagerImpl ResolveTerrainManager()
    {
        // This is checked on every call, so switching terrain drawing on or off at runtime changes
        // which implementation answers.
        if (IsUnityTerrainActive)
            return UnityTerrainManager;

        return MeshTerrainManager;
    }
}

public class MeshTerrainManager
    : ITerrainManagerImpl
{
    /// <summary>
    /// Hits whose point lies below this world height count as sand in GetTerrainType.
    /// </summary>
    public static float WATER_COAST_LINE = 0.65f;

    public bool Raycast(Ray lookRay, out RaycastHit info, float maxDistance = Mathf.Infinity, bool includeWater = false)
    {
        // Only the Terrain layer is hit by default. includeWater adds the Water layer to the mask.
        int layerMask = 1 << (int)GameLayers.Terrain;
        if (includeWater)
            layerMask |= 1 << (int)Layers.Water;

        return Physics.Raycast(lookRay, out info, maxDistance, layerMask);
    }

    public TerrainType GetTerrainType(Vector3 worldPos)
    {
        if (Raycast(CreateRaycastRay(worldPos), out var hit))
        {
            // A hit below the coast line is sand. Above it, ground whose normal is within about 18
            // degrees of up (dot > 0.95) is grass, and steeper ground is sand. A miss counts as
            // grass.
            var dot = Vector3.Dot(Vector3.up, hit.normal);
            if (hit.point.y < WATER_COAST_LINE)
                return TerrainType.Sand;

            return dot > 0.95f ? TerrainType.Grass : TerrainType.Sand;
        }

        return TerrainType.Grass;
    }
    public float StaticHeight(Vector3 position, bool includeWater = false)
    {
        // A hit returns the hit height plus 0.72. A miss returns 0.
        if (Raycast(CreateRaycastRay(position), out var hit, includeWater: includeWater))
        {
            return hit.point.y + 0.72f;
        }

        return 0;
    }

    private Ray CreateRaycastRay(Vector3 position)
    {
        // The ray starts 1000 units above the position and points straight down, so it finds the
        // surface beneath the point, including ground higher than the point itself.
        return new Ray(position + Vector3.up * 1000f, Vector3.down);
    }
}

public class UnityTerrainManager
    : ITerrainManagerImpl

{
    /// <summary>
    /// Alphamap layer indices whose dominance makes a spot count as sand.
    /// </summary>
    protected int[] sandTextires = new int[] { 1, 5, 6 };

    public bool Raycast(Ray lookRay, out RaycastHit info, float maxDistance = Mathf.Infinity, bool includeWater = false)
    {
        // includeWater goes through CameraService. Otherwise the ray is tested against the active
        // terrain only.
        if (includeWater)
            return CameraService.RaycastTerrainOnly(lookRay, out info, maxDistance);

        return UnityTools.Raycast(Terrain.activeTerrain, lookRay, out info, maxDistance);
    }
    /// <summary>
    /// Converts the terrain-local offset to normalized 0..1 coordinates by dividing by heightmap
    /// resolution times scale. For example, width 513 and scale 2 give a span of 1026, so a local x
    /// of 513 maps to 0.5. Returns 0 when there is no active terrain.
    /// </summary>
    private float Steepness(Vector3 position)
    {
        var terrain = Terrain.activeTerrain;
        if (terrain == null)
            return 0;

        var terrainTransform = terrain.transform;
        var terrainData = terrain.terrainData;

        Vector3 TerrainLocalTest = position - terrainTransform.position;
        float XCoord = TerrainLocalTest.x / (terrainData.heightmapWidth * terrainData.heightmapScale.x);
        float YCoord = TerrainLocalTest.z / (terrainData.heightmapHeight * terrainData.heightmapScale.z);

        return Terrain.activeTerrain.terrainData.GetSteepness(XCoord, YCoord);

    }

    /// <summary>
    /// Maps world x and z to an alphamap pixel by normalizing against terrain size and scaling by
    /// alphamap resolution, truncating the result. For example, a local x of 250 on a 1000-wide
    /// terrain with a 512 alphamap gives pixel 128. It then reads a 1x1 block, whose third
    /// dimension holds one weight per layer.
    /// </summary>
    protected float[] GetTextureMix(Vector3 worldPos)
    {
        var terrain = Terrain.activeTerrain;
        var terrainData = terrain.terrainData;
        var terrainPosition = terrain.transform.position;
        var mapX = (int)(((worldPos.x - terrainPosition.x) / terrainData.size.x) * terrainData.alphamapWidth);
        var mapZ = (int)(((worldPos.z - terrainPosition.z) / terrainData.size.z) * terrainData.alphamapHeight);
        var mix = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        var cellMix = new float[mix.GetUpperBound(2) + 1];
        for (int n = 0; n < cellMix.Length; ++n)
            cellMix[n] = mix[0, 0, n];

        return cellMix;
    }

    /// <summary>
    /// Returns the index of the highest weight. Because the comparison is strict, a tie keeps the
    /// earlier index: {0.2, 0.5, 0.5} gives 1. All-zero weights give 0.
    /// </summary>
    protected int GetMainTexture(Vector3 worldPos)
    {
        var mix = GetTextureMix(worldPos);
        var maxMix = 0f;
        var maxIndex = 0;

        for (int n = 0; n < mix.Length; ++n)
        {
            if (mix[n] <= maxMix) continue;
            maxIndex = n;
            maxMix = mix[n];
        }

        return maxIndex;
    }
    public TerrainType GetTerrainType(Vector3 worldPos)
    {
        var mainTexture = GetMainTexture(worldPos);

        return (Array.IndexOf(sandTextires, mainTexture) >= 0) ? TerrainType.Sand : TerrainType.Grass;
    }

    public float StaticHeight(Vector3 position, bool includeWater = false)
    {
        if (includeWater)
        {
            // The ray starts 228 units up and goes through CameraService. A hit returns the raw
            // hit height with no offset, and a miss falls through to sampling the terrain.
            var ray = new Ray(position + Vector3.up * 228f, Vector3.down);
            if (CameraService.RaycastTerrain(ray, out var hit, out var layer))
                return hit.point.y;
        }

        var terrain = Terrain.activeTerrain;
        if (terrain == null)
            return 0;

        var waterLevel = 0.72f;
        // SampleHeight is relative to the terrain's origin, so the transform's y is added to get
        // world height, and then 0.72 is added on top.
        return terrain.SampleHeight(position) + terrain.transform.position.y + waterLevel;
    }
}
