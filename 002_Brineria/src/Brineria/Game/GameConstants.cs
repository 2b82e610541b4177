/*
 * Holds shared numeric IDs for items, storage types, resource types and characters, along with
 * string key prefixes, loading-phase numbers and ready-made GameEntity values for common items.
 * Its static constructor registers the generic entities (XP, money, coins and similar) in
 * GameData.Generics, so those entries exist only once the class has been initialized. Reading a
 * const field alone does not trigger that constructor. Calling the empty Initialize does.
 */
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.Game {
    public static class GameConstants {
        // Item/Building/etc IDs
        public const int TAXI_ID = 110;
        public const int TRAIN_STATION_ID = 884;
        public const int WOOD_CABIN = 877;
        public const int WINDMILL = 885;
        public const int LOCK_TUTORIAL_LEVEL = 5;
        public const int ART_TAB_ID = 111;
        public const int BANANA_ID = 369;
        public const int PLANKS_ID = 425;
        public const int OBSIDIAN_STONE_ID = 878;
        public const int PET_FOOD_ID = 991;
        public const int LUCKY_AMULET_ID = 1037;

        public const int UNKNOWN_STORAGE_TYPE = -1;
        public const int DEFAULT_STORAGE_TYPE = 0;
        public const int RAW_STORAGE_TYPE = 1;
        public const int PRODUCT_STORAGE_TYPE = 2;
        public const int CHEST_STORAGE_TYPE = 3;
        public const int CONSTRUCTIONS_STORAGE_TYPE = 4;

        public const int MOANA_CREATURE_ID = 30;
        public const int HEROINE_PROF_ID = 421;
        public const int TUI_PROF_ID = 422;
        public const int MAUI_PROF_ID = 423;
        public const int HEIHEI_PROF_ID = 546;
        public const int TAMATOA_PROF_ID = 721;
        public const int SINA_PROF_ID = 726;
        public const int HUNGRY_GUY_PROF_ID = 798;
        public const int OCEANFEST_EVENT_PROF_ID = 962;
        public const int KAKAMORA_EVENT_PROF_ID = 963;
        public const int MAX_VILLAGE_TRADE_SLOTS = 6;

        /// <summary>
        /// Resource type numbers are grouped by meaning, not by value: PET_CARVINGS_RESOURCE_TYPE
        /// (12) is listed further down with the other carving types.
        /// </summary>
        public const int NONE_RESOURCE_TYPE = 1;
        public const int RESOURCE_RESOURCE_TYPE = 2;
        public const int PRODUCT_RESOURCE_TYPE = 3;
        public const int TOOL_RESOURCE_TYPE = 4;
        public const int SPECIAL_RESOURCE_TYPE = 5;
        public const int CHEST_RESOURCE_TYPE = 6;
        public const int RECEPT_RESOURCE_TYPE = 7;
        public const int WAREHOUSE_UPGRADE_RESOURCE_TYPE = 8;
        public const int WORLD_MAP_RESOURCE_TYPE = 9;
        public const int COLLECTIONS_RESOURCE_TYPE = 10;
        public const int CHARGER_ITEMS_RESOURCE_TYPE = 11;
        public const int KAKAMORA_EVENT_ITEMS_1 = 13;
        public const int KAKAMORA_EVENT_TOKEN = 14;
        public const int KAKAMORA_EVENT_ITEMS_2 = 15;
        public const int PET_FEEDING_RESOURCE_TYPE = 16;

        public const int PET_CARVINGS_RESOURCE_TYPE = 12;
        public const int RARE_PET_CARVINGS_RESOURCE_TYPE = 17;
        public const int SPECIAL_PET_CARVINGS_RESOURCE_TYPE = 18;

        public const int TREES_RESOURCE_TYPE = 21;

        public const int JOB_ID_SAVE_HEIHEI = 268;
        public const int KAKAMORA_TOKEN_ID = 964;
        /// <summary>
        /// Unlike the constants around it, this is a mutable static field, so its value can be
        /// changed at runtime.
        /// </summary>
        public static int MAX_LOCKED_CONTRACT = 1;

        /// <summary>
        /// These are static readonly strings rather than const, so callers read them at runtime
        /// instead of having the value copied in when they are compiled.
        /// </summary>
        public static readonly string FIXING_ = "FIXING_";
        public static readonly string FIX_BTN_ = "FIX_BTN_";
        public static readonly string FIX_DESC_ = "FIX_DESC_";
        public static readonly string LUT_ = "LUT_";

        /// <summary>
        /// Building these calls GameEntity.Item, which runs GameEntity's static constructor first
        /// if needed; each value pairs the ITEM type with the ID constant above.
        /// </summary>
        public static readonly GameEntity BANANA = GameEntity.Item( BANANA_ID );
        public static readonly GameEntity PLANKS = GameEntity.Item( PLANKS_ID );
        public static readonly GameEntity OBSIDIAN_STONE = GameEntity.Item( OBSIDIAN_STONE_ID );
        public static readonly GameEntity PET_FOOD = GameEntity.Item( PET_FOOD_ID );
        public static readonly GameEntity LUCKY_AMULET = GameEntity.Item( LUCKY_AMULET_ID );

        /// <summary>
        /// Groups the three pet-carving resource types so callers can test membership; the array
        /// reference is readonly, but its elements can still be changed.
        /// </summary>
        public static readonly int[] PetCarvingResourceTypes = new int[]{
            GameConstants.PET_CARVINGS_RESOURCE_TYPE,
            GameConstants.RARE_PET_CARVINGS_RESOURCE_TYPE,
            GameConstants.SPECIAL_PET_CARVINGS_RESOURCE_TYPE,
        };

        /// <summary>
        /// Counter used by the phase fields below. It starts at 0, and static initializers run in
        /// textual order, so each post-increment hands out the next number.
        /// </summary>
        private static int LOADING_SEQUENCE_MAIN_PHASE;

        public static readonly string LOADING_XML = "LOADING_XML";
        public static readonly string LOADING_GAME = "LOADING_GAME";
        public static readonly string LOADING_MISC = "LOADING_MISC";
        public static readonly string LOADING_SCENES = "LOADING_SCENES";
        public static readonly string LOADING_COMPLETE = "LOADING_COMPLETE";

        public static readonly int LOADING_SEQUENCE_MAIN = 1;
        /// <summary>
        /// Phases get numbers in declaration order: XML 0, game 1, misc 2, scenes 3, check updates
        /// 4. Reordering these lines renumbers the phases.
        /// </summary>
        public static readonly int LOADING_MAIN_XML_PHASE = LOADING_SEQUENCE_MAIN_PHASE++;
        public static readonly int LOADING_MAIN_GAME_PHASE = LOADING_SEQUENCE_MAIN_PHASE++;
        public static readonly int LOADING_MAIN_MISC_PHASE = LOADING_SEQUENCE_MAIN_PHASE++;
        public static readonly int LOADING_MAIN_SCENES_PHASE = LOADING_SEQUENCE_MAIN_PHASE++;
        public static readonly int LOADING_MAIN_CHECK_UPDATES_PHASE = LOADING_SEQUENCE_MAIN_PHASE++;

        #region Order-Dependent Statics

        /// <summary>
        /// Read from GameData.Settings on every access rather than stored, so it follows whatever
        /// settings are loaded.
        /// </summary>
        public static int TUTORIAL_COMPLETE_LEVEL {
            get { return GameData.Settings.Tutorial1EndLevel; }
        }

        /// <summary>
        /// Runs after all the static field initializers above, on first access to a non-const
        /// member such as Initialize.
        /// </summary>
        static GameConstants() {
            CreateGenericEntities();
        }

        /// <summary>
        /// Registers eight generic entities, one for each shared GameEntity generic value except
        /// PetBuffLevel, each with a name key and a parsed icon path.
        /// </summary>
        private static void CreateGenericEntities() {
            GameData.Generics.Add( new GenericEntity( GameEntity.XP.ID ) { name = "XP_NAME", iconPath = AssetUri.Parse( "icons/misc/xp" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Hook.ID ) { name = "HOOK", iconPath = AssetUri.Parse( "icons/tools/hook" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Money.ID ) { name = "MONEY", iconPath = AssetUri.Parse( "icons/currency/money" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Coins.ID ) { name = "COINS", iconPath = AssetUri.Parse( "icons/currency/coin" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Product.ID ) { name = "Product", iconPath = AssetUri.Parse( "icons/misc/products" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Resource.ID ) { name = "Resource", iconPath = AssetUri.Parse( "icons/misc/resources" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.Reputation.ID ) { name = "Reputation", iconPath = AssetUri.Parse( "icons/misc/reputation" ) } );
            GameData.Generics.Add( new GenericEntity( GameEntity.KakamoraReputation.ID ) { name = "KAKAMORA_REPUTATION", iconPath = AssetUri.Parse( "icons/misc/kakamora_reputation" ) } );
        }

        #endregion // Order-Dependent Statics


        /// <summary>
        /// Any call makes the runtime run the static constructor first if it has not yet run.
        /// </summary>
        public static void Initialize() { }
    }
}
