/*
 * Switches a building's night lights and attaches torch sounds by walking the transforms of its
 * complex building. Init takes the complex building from the wrapper and initializes once modules
 * exist. Children named with night_light are lit when the level is above zero, and children whose
 * names hold the word fire get a sound component. Setting LightingLevel first tries any
 * initialization still pending.
 */
using System;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Extensions;
using UnityEngine;
using BRARIMEX.Utility;

public class PlacingLighting
    : DisposableObject
{

    protected bool lightInitialized;
    protected PlacingWrapper placingWrapper;
    protected ComplexBuilding complexBuilding;
    /// <summary>
    /// Starts at 1, so lights come on at the first initialization unless another level is set.
    /// </summary>
    protected float lightingLevel = 1f;

    public PlacingLighting(PlacingWrapper placingWrapper)
    {
        this.placingWrapper = placingWrapper;
    }

    #region public  members

    public float LightingLevel
    {
        get { return lightingLevel; }
        // Initialization already applies the current level; after it, an unchanged value returns
        // early and a new value is stored and applied.
        set
        {
            if (!lightInitialized) {
                InitializeLight();
            }

			if (lightingLevel == value) {
				return;
			}

			lightingLevel = value;

			UpdateLight ();
        }
    }

    public void Init()
    {
        complexBuilding = placingWrapper.complexBuilding;
        InitializeLight();
    }

    protected void UpdateLight()
    {
        if (complexBuilding == null || complexBuilding.modules == null) {
            return;
        }

        bool isLightActive = lightingLevel > 0f;
        // Matches any transform up to seven levels below each module whose name contains
        // night_light, ignoring case.
        for (int m = 0, mc = complexBuilding.modules.Count; m < mc; m++) {
            var module = complexBuilding.modules.GetByIndex(m);
            if (module == null || module.GameObject == null) {
                continue;
            }

            var tlbl = new TransformLevelByLevel (module.GameObject.transform, TraverseDepth.Level7);
            while (tlbl.MoveNext()) {
                //移动 首次返回根
                var child = tlbl.Current;
                if (child == null) continue;

                var name = child.name;

                var match = name.IndexOf("night_light", StringComparison.OrdinalIgnoreCase);
                if (match < 0) continue;

                child.gameObject.SetActive (isLightActive);
            }
        }
    }

    /// <summary>
    /// Waits a random 0 to 0.5 seconds, then skips the change if the object has been disposed by
    /// then.
    /// </summary>
    public void SetLightingLevel(float level)
    {
        (0.5f * UnityEngine.Random.value).Delay().Done(() => {
            if (IsDisposed) return;
            LightingLevel = level;
        });
    }
    #endregion

    protected void InitSfx()
    {
        if (complexBuilding == null) return;
        var root = complexBuilding.rootGameObject;
        if (root == null) return;

        var tlbl = new TransformLevelByLevel(root.transform, TraverseDepth.Level6);
        while (tlbl.MoveNext())
        {
            //移动 首次返回根
            var tr = tlbl.Current;
            var name = tr.name;

            if (HasWord(name, "fire"))
            {
                var ec = tr.RequireComponent<SfxComponent>();
                ec.onEnable = ec.onDisable = new SfxEvent {name = "sfx/environment/torch"};
                ec.onEnable.action = SfxEventAction.Play;
				ec.onDisable.action = SfxEventAction.Stop;
                // Turning the component off and on makes Unity run its disable and enable
                // callbacks right away.
                ec.enabled = false;
                ec.enabled = true;
            }
        }
    }


    /// <summary>
    /// Tests only the first case-insensitive occurrence, which counts when bordered by the string's
    /// ends, spaces or hyphens. Examples: "torch-fire" gives true, "Fireplace" gives false because
    /// 'p' follows.
    /// </summary>
    static bool HasWord(string text, string word)
    {
        if (String.IsNullOrEmpty(text)) return false;
        var i = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
        if (i < 0) return false;
        if (i > 0)
        {
            var c = text[i - 1];
            if (c != ' ' && c != '-')
                return false;
        }
        var k = i + word.Length;
        if (k < text.Length)
        {
            var c = text[k];
            if (c != ' ' && c != '-')
                return false;
        }
        return true;
    }

    /// <summary>
    /// The flag is set only once modules exist, so earlier calls are retried later. Sound setup
    /// runs once, with the first light update.
    /// </summary>
    protected void InitializeLight()
    {
        if (lightInitialized)
            return;

        if (complexBuilding == null) return;

        if (complexBuilding.modules.IsEmpty()) return;

        lightInitialized = true;
        UpdateLight();
        InitSfx();

    }
}
