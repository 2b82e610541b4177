/*
 * Steps through rendering categories one per Toggle call, turning each off in turn: overlay,
 * skybox, named scene objects, buildings, all renderers and finally UI. Each step caches what it
 * disabled. Returning to None re-enables every cached item, restores the skybox and clears the
 * caches. From a fresh instance, twelve calls complete a cycle: eleven reach GUI, and the twelfth
 * wraps past Max to None.
 */
using Brineria.Game.UI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class RenderBenchmark
{
    private State currentState;
    private Renderer[] rendrerers;
    private Terrain[] activeTerrains;
    private CanvasRenderer[] canvases;
    private Material skybox;
    private GameObject env;
    private GameObject waves;
    private GameObject dynamic;
    private GameObject waterfall;
    private GameObject terrainObjects;
    private GameObject waterObjects;
    private DoubleScreenOverlay overlay;
    private UIBuildingControl[] buildings;

    /// <summary>
    /// The declaration order is the step order; Max marks the end and is turned back into None
    /// before the switch.
    /// </summary>
    private enum State
    {
        None,
        Overlay,
        Skybox,
        Waves,
        Dynamic,
        Waterfall,
        Water,
        Environment,
        Buildings,
        TerrainObjects,
        Renrerers,
        GUI,
        Max
    }

    public void Toggle()
    {
        currentState++;
        if (currentState == State.Max)
        {
            currentState = State.None;
        }

        // Stays false for every disabling step; only None sets it true to re-enable.
        bool switcher = false;
        switch (currentState)
        {
            case State.None: 
                switcher = true;

                // Each item is re-enabled before its cache is cleared; the array toggles return
                // early when their cache was never filled.
                ToggleTerrain(switcher);
                activeTerrains = null;

                ToggleCanvases(true);
                canvases = null;

                ToggleEnvironment(switcher);
                env = null;

                ToggleWaterObjects(switcher);
                waterObjects = null;

                ToogleWaves(switcher);
                waves = null;

                ToogleDynamic(switcher);
                dynamic = null;

                ToogleWaterfall(switcher);
                waterfall = null;

                ToogleTerrainObjects(switcher);
                terrainObjects = null;

                ToggleRenderers(switcher);
                rendrerers = null;

                ToggleBuildings(switcher);
                buildings = null;

                // Restores the skybox saved in the Skybox step.
                RenderSettings.skybox = skybox;

                // Only re-enables the overlay if the Overlay step found one.
                if (overlay)
                {
                	overlay.enabled = true;
                }

                overlay = null;
                break;

            case State.Overlay:
                // Captures the overlay from the camera control when that control exists, so the
                // None step can turn it back on.
                overlay = CameraControl.Mono != null ? CameraControl.Mono.overlay : null;
                if (overlay != null)
                {
                    overlay.enabled = false;
                }
                break;

            case State.Skybox:
                // Saved before being cleared so None can put it back.
                skybox = RenderSettings.skybox;
                RenderSettings.skybox = null;
                break;

            case State.Waves:
                // Named objects are looked up by exact name or path; a missing one leaves its
                // cache null.
                waves = GameObject.Find("main_wave_city3");
                ToogleWaves(switcher);
                break;

            case State.Dynamic:
                dynamic = GameObject.Find("dynamic");
                ToogleDynamic(switcher);
                break;

            case State.Waterfall:
                waterfall = GameObject.Find("waterfalls");
                ToogleWaterfall(switcher);
                break;

            case State.Water:
                waterObjects = GameObject.Find("motanui_island_01/water");
                ToggleWaterObjects(switcher);
                break;

            case State.Environment:
                env = GameObject.Find("static");
                ToggleEnvironment(switcher);
                break;

            case State.Buildings:
                // Searches run at the moment of the step, so objects spawned later in the cycle
                // are not covered.
                buildings = Object.FindObjectsOfType<UIBuildingControl>();
                ToggleBuildings(switcher);
                break;

            case State.TerrainObjects:
                terrainObjects = GameObject.Find("motanui_island_01");
                ToogleTerrainObjects(switcher);
                break;


            case State.Renrerers:
                // Collected after the earlier steps, so it only picks up renderers that are still
                // active; ones already hidden with their objects are left to their own restore.
                rendrerers = Object.FindObjectsOfType<Renderer>();
                ToggleRenderers(switcher);
                break;

            case State.GUI:
                // UI is hidden by tinting each CanvasRenderer clear rather than by disabling it.
                canvases = Object.FindObjectsOfType<CanvasRenderer>();
                ToggleCanvases(switcher);
                break;
            case State.Max:
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private void ToogleTerrainObjects(bool value)
    {
        UnityTools.TrySetActive(terrainObjects, value);
    }

    private void ToggleWaterObjects(bool value)
    {
        UnityTools.TrySetActive(waterObjects, value);
    }

    private void ToogleWaves(bool value)
    {
        UnityTools.TrySetActive(waves, value);
    }

    private void ToogleDynamic(bool value)
    {
        UnityTools.TrySetActive(dynamic, value);
    }

    private void ToogleWaterfall(bool value)
    {
        UnityTools.TrySetActive(waterfall, value);
    }

    private void ToggleEnvironment(bool value)
    {
        UnityTools.TrySetActive(env, value);
    }

    private void ToggleCanvases(bool value)
    {
        if (canvases == null)
        {
            return;
        }

        for (int i = 0; i < canvases.Length; i++)
        {
	        var item = canvases[i];
	        // Visible sets white; hidden sets clear, which has zero alpha.
	        item.SetColor(value ? Color.white : Color.clear);
        }
    }

    private void ToggleTerrain(bool value)
    {
        if (activeTerrains == null)
        {
            return;
        }

        for (int i = 0; i < activeTerrains.Length; i++)
        {
            activeTerrains[i].enabled = value;
        }
    }

    private void ToggleRenderers(bool value)
    {
        if (rendrerers == null)
        {
            return;
        }

        for (int i = 0; i < rendrerers.Length; i++)
        {
	        var item = rendrerers[i];
            item.enabled = value;
        }
    }

    private void ToggleBuildings(bool value)
    {
        if (buildings == null)
        {
            return;
        }

        for (int i = 0; i < buildings.Length; i++)
        {
	        var item = buildings[i];
	        UnityTools.TrySetActive(item, value);
        }
    }
}
