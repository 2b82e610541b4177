/*
 * Holds animation item settings loaded from the configured path and looks up an item name by
 * building and action.
 */
using System.Collections.Generic;
using Brineria.IO;
using BRARIMEX.Extensions;
using UnityEngine;

[ConfigPath("Resources/Settings/FlowSettingsConfig")]
public class FlowSettingsConfig : ConfigFile<FlowSettingsConfig>
{
    public List<AnimationItemSetting> animationItemSettings;

    [System.Serializable]
    public class AnimationItemSetting
    {
        public string action;
        public string buildingName;
        public string itemName;
    }

    public FlowSettingsConfig()
    {
    }

    public string ItemNameByBuildingAction(string building, string action)
    {
        // Returns null when no entry matches both the building name and the action.
        var r = animationItemSettings.TryFind(x => x.buildingName == building && x.action == action);
        return r != null ? r.itemName : null;
    }
}
