/*
 * Holds the route token keys that the tokenizers share, along with static helpers that turn game
 * objects into the short labels stored under those keys. Each key is a RouteKey made from a string
 * literal; a few keys embed another key between braces. The helpers map entities, storage types,
 * trades, buildings, challenges, collections, trade sides and quests to fixed labels, and return
 * null or a fallback label when nothing matches. They also build task-data strings and timestamp
 * text. The class holds no mutable state, so the helpers can be called in any order.
 */
using Brineria.Game;
using Brineria.Game.Trades;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public static class GameTokens
    {
        /// <summary>
        /// Consumers see the literal text, not the field name: renaming a field leaves the emitted
        /// key unchanged, but editing a literal changes it. STORAGE_TYPE_COUNT,
        /// STORAGE_TYPE_CAPACITY, ITEM_NAME_COUNT and ITEM_NAME_TOTAL concatenate STORAGE_TYPE or
        /// NAME between braces. Static initializers run in textual order, so those two keys must
        /// stay declared before the templates that use them.
        /// </summary>
        public static readonly RouteKey
            ID = "id",
            XP = "xp",
            UID = "uid",
            NAME = "name",
            TYPE = "type",
            SIZE = "size",
            PAID = "paid",
            VIEWS = "views",
            SCENE = "scene",
            COUNT = "count",
            PRICE = "price",
            REWARD = "reward",
            TUTORIAL = "tutorial",
            SKU = "sku",
            FREE = "free",
            YEARS = "years",
            LEVEL = "level",
            ADULT = "adult",
            EXPIRING = "expiring",
            EVENT_TYPE = "event_type",
            SCENE_NAME = "scene_name",
            VIEW_TYPE = "view_type",
            VIEW_NAME = "view_name",
            CMS_PRICE = "cms_price",
            PATH = "path",
            GAME_OBJECT = "game_object",
            ENVIRONMENT = "environment",
            HC = "hc",
            HC_SPENT_TOTAL = "hc_spent_total",
            HC_EARNED_TOTAL = "hc_earned_total",
            SC = "sc",
            SC_SPENT_TOTAL = "sc_spent_total",
            SC_EARNED_TOTAL = "sc_earned_total",
            STORAGE_TYPE = "storage_type",
            STORAGE_LEVEL = "storage_level",
            STORAGE_TYPE_COUNT = "storage_{" + STORAGE_TYPE + "}_count",
            STORAGE_TYPE_CAPACITY = "storage_{" + STORAGE_TYPE + "}_capacity",
            ITEM_NAME_COUNT = "item_{" + NAME + "}_count",
            ITEM_NAME_TOTAL = "item_{" + NAME + "}_total",
            USER_PAYS = "user_pays",
            USER_GROUP = "user_group",
            PLAYER_ID = "player_id",
            PLAYER_LEVEL = "player_level",
            ITEM_ID = "item_id",
            ITEM_NAME = "item_name",
            ITEM_COUNT = "item_count",
            JOB_ID = "job_id",
            PROF_ID = "prof_id",
            PROF_NAME = "prof_name",
            PROF_LEVEL = "prof_level",
            OFFER_ID = "offer_id",
            CHEST_ID = "chest_id",
            DIALOG_ID = "dialog_id",
            SPEECH_ID = "speech_id",
            PAYMENT_ID = "payment_id",
            TERRITORY_ID = "territory_id",
            BUILDING_ID = "building_id",
            BUILDING_NAME = "building_name",
            BUILDING_COUNT = "building_count",
            BUILDING_SERVICE_TYPE = "building_service_type",
            BUILDINGS_TOTAL_COUNT = "buildings_total_count",
            BUILDING_CONTRACT_TYPE = "building_contract_type",
            TIME_LEFT = "time_left",
            CONTRACT_TYPE = "contract_type",
            CONTRACT_SLOT = "contract_slot",
            CONTRACT_FREE_SLOTS = "contract_free_slots",
            CONTRACT_QUEUE_CAPACITY = "contract_queue_capacity",
            TRADE_ID = "trade_id",
            TRADE_TYPE = "trade_type",
            TRADE_TIME = "trade_time",
            TRADE_SIDE = "trade_side",
            TRADE_DIFFICULTY = "trade_difficulty",
            TRADE_DIFFICULTY_NUMBER = "trade_difficulty_number",
            TRADE_TIME_DIFFICULTY = "trade_time_difficulty",
            TRADE_TRADER = "trade_trader",
            PRODUCT_ID = "product_id",
            PRODUCT_PRICE = "product_price",
            REQ_ITEMS = "req_items",
            REQ_ITEMS_CYTERA = "req_items_cytera",
            REQ_ITEMS_FULL = "req_items_full",
            REQ_ITEM_SLOT_1 = "req_item_slot_1",
            REQ_ITEM_SLOT_2 = "req_item_slot_2",
            REQ_ITEM_SLOT_3 = "req_item_slot_3",
            REQ_ITEM_SLOT_4 = "req_item_slot_4",
            REQ_ITEM_QTY_SLOT_1 = "req_item_qty_slot_1",
            REQ_ITEM_QTY_SLOT_2 = "req_item_qty_slot_2",
            REQ_ITEM_QTY_SLOT_3 = "req_item_qty_slot_3",
            REQ_ITEM_QTY_SLOT_4 = "req_item_qty_slot_4",
            TASK_ID = "task_id",
            TASK_STEP = "task_step",
            TASK_INDEX = "task_index",
            TASK_MAX_STEPS = "task_max_steps",
            TASK_DATA = "task_data",
            TIME_OF_DAY = "time_of_day",
            VENDOR_NAME = "vendor_name",
            VENDOR_LEVEL = "vendor_level",
            CHALLENGE_TYPE = "challenge_type",
            CHALLENGE_TASKS_COUNT = "challenge_tasks_count",
            CHALLENGE_TASKS_LEFT = "challenge_tasks_left",
            CHALLENGE_COMPLETE_TASKS = "challenge_complete_tasks",
            CHALLENGE_COMPLETE_SUBTASKS = "challenge_complete_subtasks",
            CHALLENGE_TASK = "challenge_task",
            CHALLENGE_STEP = "challenge_step",
            CHALLENGE_STEP_PROGRESS = "challenge_step_progress",
            CHALLENGE_START_DATE = "challange_start_date",
            CHALLENGE_TRADE_TYPE = "challange_trade_type",
            CHALLENGE_TRADE_ITEM_NAMES = "challange_trade_item_names",
            CHALLENGE_TRADE_ITEM_FULL = "challange_trade_item_full",
            CHALLANGE_RELATIONSHIP_LEVEL = "challange_prof_level",
            CHALLANGE_ITEM = "challange_item",
            DISCOUNT_ID = "discount_id",
            DISCOUNT_TYPE = "discount_type",
            DISCOUNT_BONUS = "discount_bonus",
            DISCOUNT_APPLIED_COUNT = "discount_applied_count",
            CHEST_NAME = "chest_name",
            CHEST_TIME = "chest_time",
            CHEST_SPEEDUP_PRICE = "chest_speedup_price",
            CHEST_REWARD_HC = "chest_reward_hc",
            CHEST_REWARD_SC = "chest_reward_sc",
            CHEST_FREE_SLOTS = "chest_free_slots",
            COLLECTION_TYPE = "collection_type",
            COLLECTION_PET_NAME = "collection_pet_name",
            PET_RARITY = "pet_rarity",
            PET_NATURE = "pet_nature",
            PET_LEVEL = "pet_level",
            PET_XP = "pet_xp",
            QUEST_ID = "quest_id",
            QUEST_TYPE = "quest_type",
            ACHIEVEMENT_LEVEL = "achievement_level",
            ACHIEVEMENT_NAME = "achievement_name",
            PACK_NAME = "pack_name",
            PACK_SIZE = "pack_size",
            PACK_TYPE = "pack_type",
            PACK_LEVEL = "pack_level",
            PACK_VERSION = "pack_version",
            PACK_FILENAME = "pack_filename",
            PACK_PLATFORM = "pack_platform",
            PACK_UNIX_TIME = "pack_unix_time",
            PACK_USER_GROUP = "pack_user_group",
            CONFIG_BASE_URL = "config_base_url",
            CONFIG_PATH = "config_path",
            ANIMATION_TYPE = "animation_type";

        /// <summary>
        /// A generic entity with the money ID or the coins ID is named with the text of the SC key
        /// or the HC key. Every other entity, including generic ones with other IDs, falls through
        /// to GetName().
        /// </summary>
        public static string GetEntityName(GameEntity entity)
        {
            switch (entity.type)
            {
                case GameEntity.GENERIC:
                    switch (entity.ID)
                    {
                        case GameEntity.MONEY_ID: return (string)SC;
                        case GameEntity.COINS_ID: return (string)HC;
                    }
                    break;
            }

            return entity.GetName();
        }

        /// <summary>
        /// Maps storage numbers -1 through 4 to labels, so 2 gives "products"; any other number,
        /// such as 5 or -2, gives "out_of_range".
        /// </summary>
        public static string GetStorageName(int storageType)
        {
            switch (storageType)
            {
                case -1: return "unknown";
                case 0: return "default";
                case 1: return "resources";
                case 2: return "products";
                case 3: return "chests";
                case 4: return "construction";
                default: return "out_of_range";
            }
        }

        /// <summary>
        /// Checks the trade's flags in a fixed order and returns the first match, so a trade that
        /// is both a village trade and a world trade reports "village". A challenge trade reports
        /// its challenge label, which is null for an unmapped challenge type. A trade that matches
        /// no flag reports "other".
        /// </summary>
        public static string GetTradeType(PlayerTrade trade)
        {
            if (trade.IsVillageTrade)
                return "village";

            if (trade.IsWorldTrade)
                return "world-buy";

            if (trade.OnTrader)
                return "trader";

            if (trade.OnQuest)
                return "quest";

            if (trade.OnChallenge)
                return GetChallengeType(trade.GetChallengeData().Type);

            return "other";
        }

        /// <summary>
        /// Returns null for a null building and for a building that matches none of the four
        /// checks. The checks run canoe, factory, decoration, trash, so the first true flag decides
        /// the label.
        /// </summary>
        public static string GetServiceType(BuildingEntity building)
        {
            if (building == null)
                return null;

            if (building.IsTradingCanoe)
                return "canoe";
            if (building.IsFactory)
                return "craft";
            if (building.IsDecoration)
                return "decoration";
            if (building.IsTrash)
                return "trash";

            return null;
        }

        /// <summary>
        /// Maps the four listed challenge types to lowercase labels and returns null for any other
        /// value; GetTradeType passes that null on.
        /// </summary>
        public static string GetChallengeType(ChallengeType challengeType)
        {
            switch (challengeType)
            {
                case ChallengeType.Maui: return "maui";
                case ChallengeType.Tala: return "tala";
                case ChallengeType.Kakamora: return "kakamora";
                case ChallengeType.OceanFest: return "oceanfest";
                default: return null;
            }
        }

        /// <summary>
        /// Only a pet collection gets a label; every other collection yields null.
        /// </summary>
        public static string GetCollectionType(ItemCollectionEntity collection)
        {
            if (collection.IsPet)
                return "pet";

            return null;
        }

        /// <summary>
        /// Buy gives "buy" and Sell gives "sell"; any other enum value gives null.
        /// </summary>
        public static string GetTradeSide(ItemTradeType tradeSide)
        {
            switch (tradeSide)
            {
                case ItemTradeType.Buy: return "buy";
                case ItemTradeType.Sell: return "sell";
                default: return null;
            }
        }

        /// <summary>
        /// Returns null when the quest or its entity is null, "achievement" when the entity carries
        /// the ACHIEVEMENT_QUEST tag, and "quest" otherwise.
        /// </summary>
        public static string GetQuestType(QuestData quest)
        {
            if (quest == null)
                return null;

            IQuestEntity entity = quest.QuestEntity;
            if (entity == null)
                return null;

            if (TagUtility.HasTag(entity, GameTags.ACHIEVEMENT_QUEST))
                return "achievement";

            return "quest";
        }

        /// <summary>
        /// Builds the label from the task's objective through the private overload below.
        /// </summary>
        public static string GetTaskData(IQuestTaskEntity task)
        {
            return GetTaskData(task.Objective);
        }

        /// <summary>
        /// Returns the objective's task name, followed by "|" and the entity's name when
        /// GetName(out) reports one, so "collect" with "coconut" gives "collect|coconut"; without a
        /// name, only the task name is returned.
        /// </summary>
        private static string GetTaskData(AdvanceableBase objective)
        {
            string name;
            string taskName = objective.GetTaskName();
            if (objective.Entity.GetName(out name))
                return string.Format("{0}|{1}", taskName, name);

            return taskName;
        }

        /// <summary>
        /// Appends an underscore and the maximum step count to the objective label, so
        /// "collect|coconut" with 5 steps gives "collect|coconut_5".
        /// </summary>
        public static string GetTaskData(TaskData task)
        {
            return string.Format("{0}_{1}", GetTaskData(task.TaskEntity.Objective), task.MaxSteps);
        }
        /// <summary>
        /// Treats the span as an offset from TimeUtils.EPOCH and formats the resulting moment with
        /// the "s" sortable pattern, yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        public static string GetFormatedUnixTime(System.TimeSpan value)
        {
            return (TimeUtils.EPOCH + value).ToString("s");
        }
    }
}
