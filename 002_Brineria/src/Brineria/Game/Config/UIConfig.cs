/*
 * UI settings asset holding text and marker prefabs, a collect sound, a named prefab list, a
 * hover-highlight option and event trigger types to ignore. Static helpers map HoverType and
 * DropType values to the short object names in Name. BoolOption and the static GetValue/SetValue
 * pair implement a three-state flag in which Default defers to a fallback supplied by the caller.
 * CanHoverHighlight combines the two, so highlighting is on by default except on mobile platforms.
 */
using System;
using Brineria.IO;
using BRARIMEX.Extensions;
using UnityEngine;
using Collection = BRARIMEX.Collections.DynamicArray<UnityEngine.EventSystems.EventTriggerType>;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Brineria.Game.Config
{
    [ConfigPath("Resources/Settings/UIConfig")]
    public class UIConfig : ConfigFile<UIConfig>
    {
        /// <summary>
        /// Both name lookups return these strings, and the Material drop case also matches its
        /// extra argument against them, so changing one here changes both lookups.
        /// </summary>
        protected static class Name
        {
            public const string XP = "xp";
            public const string Money = "money";
            public const string Coins = "coins";
            public const string Contract = "contract";
            public const string Open = "open";
            public const string Road = "road";
            public const string Clock = "clock";
            public const string Advance = "advance";
            public const string Corn = "corn";
            public const string Ore = "ore";
            public const string Wood = "wood";
            public const string Oil = "oil";
            public const string Job = "job";
            public const string GameEntity = "gameEntity";
        }

        public enum BoolValue : byte
        {
            Default, Yes, No
        }

        [Serializable]
        public class BoolOption
        {
            [SerializeField]
            protected BoolValue option;

            /// <summary>
            /// This protected field has no SerializeField, so Unity does not serialize it. An
            /// override set at runtime therefore takes precedence over the saved option without
            /// being saved itself.
            /// </summary>
            protected BoolValue @override;

            public BoolValue Option
            {
                get { return option; }
                set { option = value; }
            }

            public bool GetValue(bool defaultValue = false)
            {
                // Example: override Default with option No gives false, and override Default with
                // option Default returns defaultValue. Once an override is set, option is ignored.
                if (@override == BoolValue.Default)
                {
                    return option == BoolValue.Default ? defaultValue : option == BoolValue.Yes;
                }
                return @override == BoolValue.Yes;
            }

            public void SetValue(bool? value)
            {
                // Passing null clears the override back to Default, so GetValue falls through to
                // the serialized option again.
                @override = value != null ? (value.Value ? BoolValue.Yes : BoolValue.No) : BoolValue.Default;
            }

            public void NextOption()
            {
                // Cycles Default, Yes, No and back again: (2+1)%3 wraps No around to Default.
                option = (BoolValue) ((byte) ((byte) option + 1)%3);
            }
        }

        public GameObject moneyText;
        public GameObject xpText;
        public GameObject materialText;
        public GameObject missingObject;
        public AudioClip collectAudio;
        public bool collectOnHover = true;
        public BoolOption enableHoverHighlight;
        public List<NameGameObject> prefabs;
        public Collection ignoreEventTriggers;

        /// <summary>
        /// NonSerialized keeps this value out of the asset, so each run starts from
        /// GameEnv.Develop.
        /// </summary>
        [NonSerialized]
        public bool showDebug = GameEnv.Develop;

        public bool CanHoverHighlight
        {
            get
            {
                // With the option unset and no override, this gives true on desktop and false on
                // mobile.
                return enableHoverHighlight.GetValue(!Application.isMobilePlatform);
            }
        }

        protected UIConfig()
        {
            // These guards keep prefabs and enableHoverHighlight non-null, so lookups work on an
            // instance before any serialized values are assigned.
            if (prefabs == null)
            {
                prefabs = new List<NameGameObject>();
            }
            if (enableHoverHighlight == null)
            {
                enableHoverHighlight = new BoolOption();
            }
        }

        public NameGameObject GetPrefab(string prefab)
        {
            // Returns the first entry whose name equals prefab under ordinal string comparison.
            return prefabs.TryFind(x => string.Equals(x.name, prefab));
        }

        public static string GetHoverObjectName(HoverType hoverType)
        {
            return GetHoverObjectName(hoverType, string.Empty);
        }

        public static string GetHoverObjectName(HoverType hoverType, string extra)
        {
            switch (hoverType)
            {
                case HoverType.Money:
                    return Name.Money;
                case HoverType.Coins:
                    return Name.Coins;
                case HoverType.Open:
                    return Name.Open;
                case HoverType.Road:
                    return Name.Road;
                case HoverType.Contract:
                    return Name.Contract;
                case HoverType.Clock:
                    return Name.Clock;
                case HoverType.Advance:
                    return Name.Advance;
                case HoverType.Wood:
                    return Name.Wood;
                case HoverType.Oil:
                    return Name.Oil;
                case HoverType.Ore:
                    return Name.Ore;
                case HoverType.Corn:
                    return Name.Corn;
                case HoverType.RuntimeJob:
                    return Name.Job;
                case HoverType.GameEntity:
                    return Name.GameEntity;
                // None and Worker have no hover object and return an empty string. Any value not
                // listed here throws ArgumentOutOfRangeException.
                case HoverType.None:
                case HoverType.Worker:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException("hoverType", hoverType, string.Empty);
            }
        }

        public static string GetDropObjectName(DropType dropType)
        {
            return GetDropObjectName(dropType, string.Empty);
        }

        public static string GetDropObjectName(DropType dropType, string extra)
        {
            switch (dropType)
            {
                case DropType.Money:
                    return Name.Money;
                case DropType.Coins:
                    return Name.Coins;
                case DropType.XP:
                    return Name.XP;
                case DropType.Material:
                    // The material name comes from extra: "oil" returns "oil", while any other
                    // unlisted material string returns an empty string.
                    if (extra == Name.Wood)
                    {
                        return Name.Wood;
                    }
                    if (extra == Name.Oil)
                    {
                        return Name.Oil;
                    }
                    if (extra == Name.Corn)
                    {
                        return Name.Corn;
                    }
                    if (extra == Name.Ore)
                    {
                        return Name.Ore;
                    }
                    return string.Empty;
                case DropType.Item:
                    return Name.GameEntity;
                // None is grouped with the unlisted values and throws.
                case DropType.None:
                default:
                    throw new ArgumentOutOfRangeException("dropType", dropType, string.Empty);
            }
        }

        /// <summary>
        /// Applies the same three-state rule as BoolOption.GetValue to a bare BoolValue that has no
        /// override.
        /// </summary>
        public static bool GetValue(BoolValue field, bool defaultValue)
        {
            return field == BoolValue.Default ? defaultValue : field == BoolValue.Yes;
        }

        public static void SetValue(ref BoolValue field, bool? value)
        {
            // Writes through ref, so the caller's field changes. A null value resets it to
            // Default.
            field = value != null ? (value.Value ? BoolValue.Yes : BoolValue.No) : BoolValue.Default;
        }
    }
}
