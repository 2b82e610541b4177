/*
 * Holds one global light level and pushes it to placed buildings and to the night-only children of
 * spawned vehicles and segways. UpdateLight snaps an incoming value to 0 or 1, SwitchNight stores
 * it, and SetCityLight applies the stored level. The wrapper overload applies the same level to a
 * single building.
 */
using System;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria.Game.AI;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Brineria;
using BRARIMEX;
using BRARIMEX.Utility;


public class LightingService  {
    protected float lightingLevel = 1.0f;

    public bool IsNight;

    private static LightingService _mono;

    // Legacy -------------------------------------------------------------
    public static LightingService Mono { get { return _mono ?? (_mono = new LightingService()); } }

    public void UpdateLight(float now)
    {
        lightingLevel = now;
        // Snaps to two levels, e.g. 0.4 becomes 0, while 1.0 or 1.3 become 1.
        if (now < 1) SwitchNight(0);
        else SwitchNight(1);
    }

    public void SwitchNight(float level)
    {
        lightingLevel = level;
        
        SetCityLight();
    }



    public void SetCityLight()
    {
        float now = lightingLevel;
        BuildingDisplayer IsVisible = Services.Get<BuildingDisplayer>();

        if (IsVisible != null)
        {
            foreach (var wrapper in IsVisible.placedWrappers)
            {
                if (wrapper == null) continue;
                if (wrapper.PlacingLighting == null) continue;
                FlowFocusObject ffo = wrapper.placingBuilding.FlowFocusObject;
                // A building whose settle-professionals flow is currently running keeps its
                // lighting instead of receiving the new level.
                if (ffo != null && ffo.Name == "FLOW_SETTLE_PROFESSIONALS" && ffo.IsRunning())
                    continue;
                wrapper.PlacingLighting.SetLightingLevel(now);
            }
        }

        Spawner spawn = Spawner.Mono;
        if (spawn == null) return;
        // IsNight is refreshed only when a spawner exists and is true for any level above zero, so
        // level 1 activates the night children and level 0 deactivates them.
        IsNight = (now > 0);
        foreach (var car in spawn.vehicles)
        {
            SwitchLight(car.transform, IsNight);
        }
        foreach (var segKick in spawn.segways)
        {
            SwitchLight(segKick.transform, IsNight);
        }
    }

    public void SwitchLight(Transform transform, bool value)
    {
        UnityTools.ForEach(transform, (child) =>
        {
            // Only children whose name begins with "night" are toggled; all other children keep
            // their active state.
            if (!child.name.StartsWith("night")) return;

            child.gameObject.SetActive(value);
        }, true);
    }

    public void SetCityLight(PlacingWrapper placingWrapper)
    {
        if (placingWrapper != null) placingWrapper.PlacingLighting.SetLightingLevel(lightingLevel);
    }
}
