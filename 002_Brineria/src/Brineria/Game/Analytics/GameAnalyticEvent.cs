/*
 * Fixed catalogue of game-layer analytic events, each a name plus a numeric ID. Every ID is a
 * category base plus a small offset, which keeps each category in its own thousands range. Bot
 * events start at 1000, level events at 2000, game flow at 3000 and currency at 4000.
 */
using Brineria;
using Brineria.Analytics;
using Brineria.MVCS;
using BRARIMEX;
using UnityEngine;

/// <summary>
/// Any analytic events for the game layer.  This includes event names and event ids.
/// </summary>
namespace Brineria.Game.Analytics
{
    internal class GameAnalyticEvent
    {
        public const int EVENTS_BOT = 1000;
        public const int EVENTS_LEVEL = 2000;
        public const int EVENTS_GAMEFLOW = 3000;
        public const int EVENTS_GAME_CURRENCY = 4000;
        public static readonly AnalyticEvent BOT_START = new AnalyticEvent("BotStart", EVENTS_BOT + 1);
        public static readonly AnalyticEvent BOT_STOP = new AnalyticEvent("BotStop", EVENTS_BOT + 2);
        public static readonly AnalyticEvent BOT_TERMINATOR_INIT = new AnalyticEvent("BotTerminatorInit", EVENTS_BOT + 3);
        /// <summary>
        /// The field name and the event name differ here: this event has ID 1004 and the name
        /// "BotTerminator".
        /// </summary>
        public static readonly AnalyticEvent BOT_TERMINATOR_DONE = new AnalyticEvent("BotTerminator", EVENTS_BOT + 4);
        public static readonly AnalyticEvent LEVEL_UP = new AnalyticEvent("PlayerLevelUp", EVENTS_LEVEL + 1);

        public static readonly AnalyticEvent GAMEFLOW_INTRO_START = new AnalyticEvent("IntroStart", EVENTS_GAMEFLOW + 1);
        public static readonly AnalyticEvent GAMEFLOW_INTRO_FINISH = new AnalyticEvent("IntroFinish", EVENTS_GAMEFLOW + 2);
        public static readonly AnalyticEvent GAMEFLOW_ADVANCE = new AnalyticEvent("Advance", EVENTS_GAMEFLOW + 3);

        /// <summary>
        /// EVENTS_GAME_CURRENCY + 1 gives 4001 for "Coins", and the next entry gives 4002 for
        /// "Money".
        /// </summary>
        public static readonly AnalyticEvent GAME_CURRENCY_COINS_CHANGE = new AnalyticEvent("Coins", EVENTS_GAME_CURRENCY + 1);
        public static readonly AnalyticEvent GAME_CURRENCY_MONEY_CHANGE = new AnalyticEvent("Money", EVENTS_GAME_CURRENCY + 2);
    }
}
