/*
 * Declares a shared set of Tag values. Each is built from a string literal through Tag's implicit
 * conversion from string, once, at type initialization and in declaration order. Callers can use
 * these fields instead of retyping the strings, so the literal and not the field name is the value
 * that counts. Several names differ from their literals and two fields share one literal, so
 * renaming a field leaves the value alone while editing a literal changes it. Fields from
 * ROAD_WAYPOINT onward are not readonly.
 */
using BRARIMEX;

namespace Brineria.Game
{
    public static class GameTags
    {
        #region newtags after refactoring
        /// <summary>
        /// Every field in this region is readonly, so the Tag set during type initialization is the
        /// one all callers see.
        /// </summary>
        static public readonly Tag EXCLUDE = "EXCLUDE";
        /// <summary>
        /// The Tag holds DEFAULT, not the longer field name.
        /// </summary>
        static public readonly Tag DEFAULT_AVAILABLE_ENTITY = "DEFAULT";
        static public readonly Tag OFFER_PACK_REWARD = "OFFER_PACK_REWARD";
        static public readonly Tag PET_JOURNAL_OFFER = "PET_JOURNAL_OFFER";
        /// <summary>
        /// Holds SHOWCASE; the PET part of the field name is not in the value.
        /// </summary>
        static public readonly Tag SHOWCASE_PET = "SHOWCASE";
        /// <summary>
        /// The value is SHOW_ARROW_ASSIST, which shares no word with the field name, so searching
        /// data for the field name will not find it.
        /// </summary>
        static public readonly Tag DIALOG_SHOW_ASSIST = "SHOW_ARROW_ASSIST";
        static public readonly Tag ONLY_IN_BANK = "ONLY_IN_BANK";
        static public readonly Tag FEATURE_PET = "FEATURE_PET";
        static public readonly Tag PET_WALL_BROKEN = "PET_WALL_BROKEN";
        static public readonly Tag LUCKY_AMULET_REWARD = "LUCKY_AMULET_REWARD";
        #endregion

        /// <summary>
        /// DEBUG, ART and OLD hold single words equal to their field names.
        /// </summary>
        static public readonly Tag DEBUG = "DEBUG";
        static public readonly Tag ART = "ART";
        static public readonly Tag OLD = "OLD";

        static public readonly Tag HIDE_CONTENT = "HIDE_CONTENT";
        static public readonly Tag LEVEL_UP_INVISIBLE = "LEVEL_UP_INVISIBLE";
        static public readonly Tag CLICKAREA = "CLICKAREA";
        static public readonly Tag ALWAYS_ALPHA = "ALWAYS_ALPHA";
        static public readonly Tag NEVER_ALPHA = "NEVER_ALPHA";
        static public readonly Tag NO_LOOKTHRU = "NO_LOOKTHRU";

        static public readonly Tag BROKEN = "BROKEN";
        static public readonly Tag NO_INFO = "NO_INFO";
        static public readonly Tag NO_HIDE = "NO_HIDE";
        static public readonly Tag NO_DELETE = "NO_DELETE";
        static public readonly Tag NOT_MOVABLE = "NOT_MOVABLE";
        static public readonly Tag NO_ROTATE = "NO_ROTATE";
        static public readonly Tag NO_EDIT = "NO_EDIT";
        static public readonly Tag NO_TERRITORY_CHECK = "NO_TERRITORY_CHECK";
        static public readonly Tag MODULAR = "MODULAR";

        static public readonly Tag LOCKED = "LOCKED";
        static public readonly Tag CLOSED = "CLOSED";
        static public readonly Tag EXCLUSIVE = "EXCLUSIVE";
        /// <summary>
        /// Built from the literal MINIBUSINESS, the same text as MINIBUSINESS_ANIMATION further
        /// down; editing one literal alone makes the two differ.
        /// </summary>
        static public readonly Tag MINIBUSINESS = "MINIBUSINESS";
        static public readonly Tag UNREMOVABLE = "UNREMOVABLE";
        static public readonly Tag MICROBUSINESS = "MICROBUSINESS";
        static public readonly Tag RESTRICT_OPEN_BY_USER = "RESTRICT_OPEN_BY_USER";
        static public readonly Tag EXPAND = "EXPAND";
        static public readonly Tag TERRITORY_VEIL = "TERRITORY_VEIL";
        static public readonly Tag SPACE_FILLER = "SPACE_FILLER";
        static public readonly Tag FOREST = "FOREST";
        static public readonly Tag LEVEL_PRIORITY = "LEVEL_PRIORITY";
        static public readonly Tag OUTDOOR_NPC = "OUTDOOR_NPC";
        static public readonly Tag NOGEN = "NOGEN";
        static public readonly Tag GENONCE = "GENONCE";

        static public readonly Tag WOODEN = "WOODEN";
        static public readonly Tag VILLAGE = "VILLAGE";
        static public readonly Tag BEACH = "BEACH";
        static public readonly Tag VILLA = "VILLA";
        static public readonly Tag CITY = "CITY";
        /// <summary>
        /// Holds WATERCOAST, without the underscore the field name has.
        /// </summary>
        static public readonly Tag WATER_COAST = "WATERCOAST";
        static public readonly Tag WATER = "WATER";
        /// <summary>
        /// Holds BARTER, which shares nothing with the field name TRADING_CANOE, while
        /// TRADING_CANOE_FALE below holds its own name.
        /// </summary>
        static public readonly Tag TRADING_CANOE = "BARTER";
        static public readonly Tag CAPITOL = "CAPITOL";
        static public readonly Tag CHIEF_FALE = "CHIEF_FALE";
        static public readonly Tag COMMUNITY_FALE = "COMMUNITY_FALE";
        static public readonly Tag RAW_STORAGE = "RAW_STORAGE";
        static public readonly Tag PRODUCT_STORAGE = "PRODUCT_STORAGE";
        static public readonly Tag TRAVEL = "TRAVEL";
        static public readonly Tag FISHING_PORT = "FISHING_PORT";
        static public readonly Tag BUILD_NEAR = "BUILD_NEAR";

        static public readonly Tag FLIP_ROTATION = "FLIP_ROTATION";
        static public readonly Tag CHEST_ALTAR = "CHEST_ALTAR";
        /// <summary>
        /// PET and PETS come from literals one letter apart, so they are two separate values and
        /// not two spellings of one.
        /// </summary>
        static public readonly Tag PET = "PET";
        static public readonly Tag PETS = "PETS";
        static public readonly Tag TREE = "TREE";
        static public readonly Tag OWN_NAVMESH = "OWN_NAVMESH";
        static public readonly Tag VILLAGE_TRADE = "VILLAGE_TRADE";
        static public readonly Tag WORLD_TRADE = "WORLD_TRADE";
        static public readonly Tag CONTRACT_AUTOLAUNCH = "CONTRACT_AUTOLAUNCH";
        /// <summary>
        /// Holds FACTORY_BUILDING, longer than the field name.
        /// </summary>
        static public readonly Tag FACTORY = "FACTORY_BUILDING";
        static public readonly Tag SHIP = "SHIP";
        static public readonly Tag MAUI_CHALLENGE = "MAUI_CHALLENGE";
        static public readonly Tag SPECIAL_CONSTRUCTION = "SPECIAL_CONSTRUCTION";
        static public readonly Tag RARE_ITEM = "RARE_ITEM";
        static public readonly Tag TIME_CONTROL = "TIME_CONTROL";
        static public readonly Tag HIDE_BUILDING_NAME = "HIDE_BUILDING_NAME";
        static public readonly Tag COLLECTIONS_BUILDING = "COLLECTIONS_BUILDING";
        /// <summary>
        /// Holds VISITING_TRADER_PORT, not VISIT_TRADER_PORT.
        /// </summary>
        static public readonly Tag VISIT_TRADER_PORT = "VISITING_TRADER_PORT";
        static public readonly Tag DECORATION = "DECORATION";
        static public readonly Tag TRADING_CANOE_FALE = "TRADING_CANOE_FALE";

        static public readonly Tag PET_COLLECTION = "PET_COLLECTION";
        static public readonly Tag TUI_COLLECTION = "TUI_COLLECTION";
        /// <summary>
        /// ART_TAG is built from a different literal than ART above, so the two are separate
        /// values.
        /// </summary>
        static public readonly Tag ART_TAG = "ART_TAG";
        static public readonly Tag ADDITIONAL_PET = "ADDITIONAL_PET";
        static public readonly Tag BUILDING_ON_MAP = "BUILDING_ON_MAP";
        static public readonly Tag TRASH_ON_MAP = "TRASH_ON_MAP";
        static public readonly Tag CUTSCENE_BUILDING = "CUTSCENE_BUILDING";

        static public readonly Tag ISLAND_TRADING = "ISLAND_TRADING";
        static public readonly Tag SPAWN_ITEM = "SPAWN_ITEM";
        static public readonly Tag SPAWN_ON_GROUND = "SPAWN_ON_GROUND";
        static public readonly Tag USE_ICON = "USE_ICON";
        static public readonly Tag SHOW_PRICE = "SHOW_PRICE";
        static public readonly Tag SHOW_REWARD_PREFAB = "SHOW_REWARD_PREFAB";
        static public readonly Tag FEEDING = "FEEDING";
        static public readonly Tag RESTORATION = "RESTORATION";
        static public readonly Tag DESTROY_BUILDING = "DESTROY_BUILDING";
        static public readonly Tag FORCE_HIDE_COUNTER = "FORCE_HIDE_COUNTER";
        static public readonly Tag FORCE_SHOW_COUNTER = "FORCE_SHOW_COUNTER";
        static public readonly Tag DAILY_CHEST = "DAILY_CHEST";
        static public readonly Tag EXPANSION_CHEST = "EXPANSION_CHEST";
        /// <summary>
        /// Its literal matches the MINIBUSINESS field above, although the field name suggests a
        /// distinct value.
        /// </summary>
        static public readonly Tag MINIBUSINESS_ANIMATION = "MINIBUSINESS";
        /// <summary>
        /// Holds ELECTRO, without the ANIMATION suffix.
        /// </summary>
        static public readonly Tag ELECTRO_ANIMATION = "ELECTRO";

        /// <summary>
        /// These values are lowercase with the words run together, unlike the uppercase underscore
        /// style above; the literal is the value, so keep this spelling when editing.
        /// </summary>
        static public readonly Tag WORKER_CAN_CATCH = "cancatch";
        static public readonly Tag WITH_ITEMS = "withitems";
        static public readonly Tag PUSH_CART = "pushcart";
        
        /// <summary>
        /// Also lowercase: the value is running.
        /// </summary>
        static public readonly Tag ANIMATION_RUNNING = "running";


        /// <summary>
        /// Item values here are short words that drop the _ITEM suffix of their field names.
        /// </summary>
        static public readonly Tag MAIN_ITEM = "MAIN";
        static public readonly Tag PROF_ITEM = "PROF";
        /// <summary>
        /// The stored literal does not match the field name; change the literal, not the name, to
        /// change what it holds.
        /// </summary>
        static public readonly Tag WELRATRA_TEAM_ITEM = "INNOWATE_TEAM";
        static public readonly Tag RAW_ITEM = "RAW";
        static public readonly Tag PRODUCT_ITEM = "PRODUCT";
        static public readonly Tag TOOL_ITEM = "TOOL";
        static public readonly Tag NOT_FOR_TRADE = "NOT_FOR_TRADE";
        static public readonly Tag COMMUNITY_FALE_ITEM = "COMMUNITY_FALE_ITEM";
        static public readonly Tag SHOW_IN_BANK = "SHOW_IN_BANK";
        static public readonly Tag PET_FOOD = "PET_FOOD";
        static public readonly Tag GARDEN_BED = "GARDEN_BED";
        static public readonly Tag NEED_RECIPE = "NEED_RECIPE";
        /// <summary>
        /// Holds RANDOM; the PEOPLE_ITEM part of the name is not in the value.
        /// </summary>
        static public readonly Tag RANDOM_PEOPLE_ITEM = "RANDOM";


        /// <summary>
        /// From here on the fields are static but not readonly, so any code can assign a different
        /// Tag at run time and every later reader sees it; the fields above cannot be reassigned
        /// after type initialization. This one holds lowercase road.
        /// </summary>
        static public Tag ROAD_WAYPOINT = "road";
        /// <summary>
        /// Holds minibiz_customer, lowercase with an underscore, unlike the field name.
        /// </summary>
        static public Tag CUSTOMER_JOB = "minibiz_customer";
        static public Tag CONTRACT_DESTINATION = "CONTRACT_DESTINATION";
        static public Tag TRADE_BOAT_DESTINATION = "TRADE_BOAT_DESTINATION";
        static public Tag TRADE_BOAT_ORIGIN = "TRADE_BOAT_ORIGIN";
        static public Tag VILLAGE_TRADE_QUESTLINE = "VILLAGE_TRADE_QUESTLINE";
        static public Tag VILLAGE_TRADE_QUESTLINE_HACK = "VILLAGE_TRADE_QUESTLINE_HACK";
        static public Tag TUTORIAL_END = "TUTORIAL_END";
        static public Tag TUTORIAL_QUEST = "TUTORIAL_QUEST";
        static public Tag INSTANT_NIGHT = "INSTANT_NIGHT";
        static public Tag SKIPPABLE_TRADE = "SKIPPABLE_TRADE";
        /// <summary>
        /// Holds ACHIEVEMENT, without the _QUEST suffix.
        /// </summary>
        static public Tag ACHIEVEMENT_QUEST = "ACHIEVEMENT";
        static public Tag DISCOVERY_FLOW = "DISCOVERY_FLOW";
        static public Tag COLLECTIONS_EXCHANGE_CITY = "COLLECTIONS_EXCHANGE_CITY";
        static public Tag CHESTS_SPAWN_CITY = "CHESTS_SPAWN_CITY";
        static public Tag GENERATE_REWARD_XP = "GENERATE_REWARD_XP";
        static public Tag GENERATE_REWARD_MONEY = "GENERATE_REWARD_MONEY";
        static public Tag GENERATE_REWARD_REPUTATION = "GENERATE_REWARD_REPUTATION";
        /// <summary>
        /// DOUBLE, TRIPLE and HALF are only names here; this class attaches no numeric factor to
        /// them.
        /// </summary>
        static public Tag DOUBLE = "DOUBLE";
        static public Tag TRIPLE = "TRIPLE";
        static public Tag HALF = "HALF";
        static public Tag BEST_DEAL = "BEST_DEAL";
        static public Tag POPULAR = "POPULAR";
        /// <summary>
        /// BONUS_40 and BONUS_30 carry their numbers only as text; nothing is computed from them
        /// here.
        /// </summary>
        static public Tag BONUS_40 = "BONUS_40";
        static public Tag BONUS_30 = "BONUS_30";
        static public Tag MAUI_SHAPESHIFT = "MAUI_SHAPESHIFT";
    }
}
