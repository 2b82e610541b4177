/*
 * Exposes localized UI strings as static read-only properties grouped by feature, each forwarding
 * a fixed key to Lang.GetText. Every property is expression-bodied, so nothing is cached here and
 * each read calls Lang.GetText again; a caller that reads a property in a loop repeats the lookup
 * every time.
 */
namespace Brineria.Game 
{
    public static class GameLang
    {
        #region Store

        /// <summary>
        /// A property's name and the key it passes to Lang.GetText are not always identical.
        /// STORE_MAX_COUNT_REACHED reads the SHOP_MAX_COUNT_REACHED key, so renaming a property
        /// never changes which text it returns, and searching translation tables by property name
        /// can miss entries.
        /// </summary>
        public static string STORE_REQUIRE_LEVEL => Lang.GetText("STORE_REQUIRE_LEVEL");
        public static string STORE_MORE_AT_LEVEL => Lang.GetText("STORE_MORE_AT_LEVEL");
        public static string STORE_MAX_COUNT_REACHED => Lang.GetText("SHOP_MAX_COUNT_REACHED");
        #endregion

        #region Time Control
        /// <summary>
        /// Day and night labels and the two switch prompts are separate keys, so the caller picks
        /// the day or night text itself; this class holds no state about which time is current.
        /// </summary>
        public static string TIME_CONTROL_TITLE => Lang.GetText("TIME_CONTROL_TITLE");
        public static string TIME_CONTROL_SUBTITLE => Lang.GetText("TIME_CONTROL_SUBTITLE");
        public static string TIME_CONTROL_FOOTER => Lang.GetText("TIME_CONTROL_FOOTER");
        public static string TIME_CONTROL_DAY_TIME => Lang.GetText("TIME_CONTROL_DAY_TIME");
        public static string TIME_CONTROL_NIGHT_TIME => Lang.GetText("TIME_CONTROL_NIGHT_TIME");
        public static string TIME_CONTROL_SWITCH_TO_DAY => Lang.GetText("TIME_CONTROL_SWITCH_TO_DAY");
        public static string TIME_CONTROL_SWITCH_TO_NIGHT => Lang.GetText("TIME_CONTROL_SWITCH_TO_NIGHT");
        #endregion

        #region Maui Challenge
        public static string MAUI_CHALLENGE_TITLE => Lang.GetText("MAUI_CHALLENGE_TITLE");
        public static string MAUI_CHALLENGE_FOOTER => Lang.GetText("MAUI_CHALLENGE_FOOTER");
        public static string MAUI_CHALLENGE_CONGRATS_TITLE => Lang.GetText("MAUI_CHALLENGE_CONGRATS_TITLE");
        public static string MAUI_CHALLENGE_CONGRATS_SUBTITLE => Lang.GetText("MAUI_CHALLENGE_CONGRATS_SUBTITLE");
        public static string MAUI_CHALLENGE_CLAIM_REWARD => Lang.GetText("MAUI_CHALLENGE_CLAIM_REWARD");
        public static string MAUI_CHALLENGE_TAP_TO_CONTINUE => Lang.GetText("MAUI_CHALLENGE_TAP_TO_CONTINUE");
        /// <summary>
        /// From here to the end of the region, each call passes a second argument, an English
        /// literal, along with the key. The title, footer, congrats, claim and tap texts above use
        /// the single-argument call.
        /// </summary>
        public static string MAUI_CHALLENGE_TASK_DONE => Lang.GetText("MAUI_CHALLENGE_TASK_DONE", "Done!");
        public static string MAUI_CHALLENGE_TASK_SKIP => Lang.GetText("MAUI_CHALLENGE_TASK_SKIP", "Skip!");
        public static string MAUI_CHALLENGE_TASK_SKIP_CONFIRM => Lang.GetText("MAUI_CHALLENGE_TASK_SKIP_CONFIRM", "Sure?");
        public static string MAUI_CHALLENGE_TASK_SPEED_UP => Lang.GetText("MAUI_CHALLENGE_TASK_SPEED_UP", "Speed Up!");
        public static string MAUI_CHALLENGE_REWARD_HINT => Lang.GetText("MAUI_CHALLENGE_REWARD_HINT", "Finish all tasks in time and get exclusive rewards");
        public static string MAUI_CHALLENGE_POSSIBLE_REWARDS_TITLE => Lang.GetText("MAUI_CHALLENGE_POSSIBLE_REWARDS_TITLE", "Possible Rewards!");
        #endregion
        
        #region PROF
        /// <summary>
        /// Uses the two-argument form with an English literal, like the later Maui challenge
        /// entries.
        /// </summary>
        public static string PROF_BUBBLE_TRADE_BUTTON => Lang.GetText("PROF_BUBBLE_TRADE_BUTTON", "Trade!");
        #endregion

        #region Native widjets

        /// <summary>
        /// PET_SHOW_CASE_BUTTON passes an English literal as a second argument, while
        /// OFFER_REWARDS_TAP_TO_CONTINUE below uses the key alone, so the two properties in this
        /// region call different Lang.GetText overloads.
        /// </summary>
        public static string PET_SHOW_CASE_BUTTON => Lang.GetText("PET_SHOW_CASE_BUTTON", "Pet showcase!");

        public static string OFFER_REWARDS_TAP_TO_CONTINUE => Lang.GetText("OFFER_REWARDS_TAP_TO_CONTINUE");

        #endregion

        #region Canoe Trading

        /// <summary>
        /// Both canoe trading properties reuse keys named for other features, the trading window
        /// time label and the ocean fest goal title, so editing those translations also changes the
        /// canoe texts.
        /// </summary>
        public static string TRADING_CANOE_TIME_LABEL => Lang.GetText("TRADING_WINDOW_BUTTON_TIME_LABEL");

        public static string TRADING_CANOE_REWARD_LABEL => Lang.GetText("OCEAN_FEST_WINDOW_GOAL_TITLE");

        #endregion

        #region Lucky Amulet

        /// <summary>
        /// The amulet properties read the LUCKY_AMULET key and two keys prefixed ADS_, so the
        /// prompt and found texts are shared with any other reader of those keys.
        /// </summary>
        public static string LUCKY_AMULET_TITLE => Lang.GetText("LUCKY_AMULET");

        public static string LUCKY_AMULET_STARTS_DESCRIPTION => Lang.GetText("ADS_RARE_ITEM_PROMPT");

        public static string LUCKY_AMULET_ITEM_FOUND => Lang.GetText("ADS_RARE_ITEM_FOUND");

        #endregion

        #region Other
        /// <summary>
        /// In this region and in Windows the properties are listed alphabetically by key, and each
        /// property name equals its key; keep that order when adding entries.
        /// </summary>
        public static string ACHIEVEMENTS_UI_WIDGET_CLAIM_BUTTON => Lang.GetText("ACHIEVEMENTS_UI_WIDGET_CLAIM_BUTTON");
        public static string BUTTON_LATER => Lang.GetText("BUTTON_LATER");
        public static string BUTTON_OK => Lang.GetText("BUTTON_OK");
        public static string BUTTON_UPDATE => Lang.GetText("BUTTON_UPDATE");
        public static string DLC_UPDATING_GAME_TITLE => Lang.GetText("DLC_UPDATING_GAME_TITLE");
        public static string GAME_CRITICAL_ERROR_EXIT => Lang.GetText("GAME_CRITICAL_ERROR_EXIT");
        public static string GAME_CRITICAL_ERROR_TITLE => Lang.GetText("GAME_CRITICAL_ERROR_TITLE");
        public static string GAME_ERROR_LOW_SPACE => Lang.GetText("GAME_ERROR_LOW_SPACE");
        public static string GET_NOTIFIED => Lang.GetText("GET_NOTIFIED");
        public static string HINT_STRING_TASK102 => Lang.GetText("HINT_STRING_TASK102");
        public static string KAKAMORA_GACHA_NAME_01 => Lang.GetText("KAKAMORA_GACHA_NAME_01");
        public static string NEWS_07_PUSH_ALT => Lang.GetText("NEWS_07_PUSH_ALT");
        #endregion

        #region Windows
        /// <summary>
        /// Every key in this region is read with the single-argument overload, so none of these
        /// properties passes an English literal along with its key.
        /// </summary>
        public static string NOTIFICATION_SOFT_PROMPT => Lang.GetText("NOTIFICATION_SOFT_PROMPT");
        public static string OCEANFEST => Lang.GetText("OCEANFEST");
        public static string PET_FAQ_DESCRIPTION => Lang.GetText("PET_FAQ_DESCRIPTION");
        public static string PET_FAQ_TITLE => Lang.GetText("PET_FAQ_TITLE");
        public static string PET_FEEDING_RESTING_PET => Lang.GetText("PET_FEEDING_RESTING_PET");
        public static string PET_FOOD_WINDOW_TITLE => Lang.GetText("PET_FOOD_WINDOW_TITLE");
        public static string PET_INFO_DECOR_LABEL => Lang.GetText("PET_INFO_DECOR_LABEL");
        public static string PET_INFO_FEEDING_BUTTON_LABEL => Lang.GetText("PET_INFO_FEEDING_BUTTON_LABEL");
        public static string PET_INFO_FEEDING_BUTTON_RUSH => Lang.GetText("PET_INFO_FEEDING_BUTTON_RUSH");
        public static string PET_INFO_FEED_BUTTON => Lang.GetText("PET_INFO_FEED_BUTTON");
        public static string PET_INFO_FIND_CHALLENGE => Lang.GetText("PET_INFO_FIND_CHALLENGE");
        public static string PET_INFO_GET_PET_CARVINGS => Lang.GetText("PET_INFO_GET_PET_CARVINGS");
        public static string PET_INFO_LAST_LEVEL_VALUES => Lang.GetText("PET_INFO_LAST_LEVEL_VALUES");
        public static string PET_INFO_LEVEL_VALUES => Lang.GetText("PET_INFO_LEVEL_VALUES");
        public static string PET_JOURNAL_BUY_BUTTON => Lang.GetText("PET_JOURNAL_BUY_BUTTON");
        public static string PET_JOURNAL_EXCHANGE_BUTTON => Lang.GetText("PET_JOURNAL_EXCHANGE_BUTTON");
        public static string PET_JOURNAL_FIND_BUTTON => Lang.GetText("PET_JOURNAL_FIND_BUTTON");
        public static string PET_JOURNAL_GET_CARVINGS_BUTTON => Lang.GetText("PET_JOURNAL_GET_CARVINGS_BUTTON");
        public static string PET_JOURNAL_LIMITED_TIME_OFFER => Lang.GetText("PET_JOURNAL_LIMITED_TIME_OFFER");
        public static string PET_JOURNAL_PLACE_BUTTON => Lang.GetText("PET_JOURNAL_PLACE_BUTTON");
        public static string PET_WALL_BUFFS_TAB => Lang.GetText("PET_WALL_BUFFS_TAB");
        public static string PET_WALL_OFFERS_TAB => Lang.GetText("PET_WALL_OFFERS_TAB");
        public static string PET_WALL_PETS_TAB => Lang.GetText("PET_WALL_PETS_TAB");
        public static string PET_WALL_TITLE => Lang.GetText("PET_WALL_TITLE");
        public static string YES => Lang.GetText("YES");
        #endregion

    }
}
