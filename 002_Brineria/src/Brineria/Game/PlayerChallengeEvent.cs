/*
 * Defines the challenge event templates and the payload struct that some of them carry. Templates
 * typed on PlayerChallenge carry only the challenge. Those typed on PlayerChallengeEvent add the
 * task and an item count, and SPEND_ITEM and EARN_ITEM pair a challenge with a GameEntityCount.
 * All routes sit under a prefix whose last segment is a challenge-type token rather than a fixed
 * name.
 */
using System;
using System.Linq;
using Brineria.MVCS;

namespace Brineria.Game
{
    public struct PlayerChallengeEvent
    {
        /// <summary>
        /// The payload fields are public and mutable; the constructor sets challenge and task, and
        /// item can be assigned afterwards.
        /// </summary>
        public PlayerChallenge challenge;
        public PlayerChallengeTask quest;
        public GameEntityCount item;

        public PlayerChallengeEvent(PlayerChallenge challenge, PlayerChallengeTask quest)
        {
            this.challenge = challenge;
            this.quest = quest;
            // Events built from a challenge and task alone carry GameEntityCount.Void as their
            // item.
            this.item = GameEntityCount.Void;
        }

        /// <summary>
        /// Static initializers run in textual order, so events must stay above routes, and routes
        /// above every template; otherwise initialization would fail on a null scope.
        /// </summary>
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerChallenge), null);
        /// <summary>
        /// The braced segment embeds the GameTokens.CHALLENGE_TYPE token name in the route prefix
        /// instead of a literal challenge type.
        /// </summary>
        private static readonly IEventScope routes = events.Prefix("game/player/challenge/{" + Game.Routing.GameTokens.CHALLENGE_TYPE + "}");

        public static readonly EventTemplate<PlayerChallenge> INITIALIZED = (EventTemplate<PlayerChallenge>)routes.Require("/initialized");
        public static readonly EventTemplate<PlayerChallenge> START = (EventTemplate<PlayerChallenge>)routes.Require("/start");
        public static readonly EventTemplate<PlayerChallenge> DONE = (EventTemplate<PlayerChallenge>)routes.Require("/done");
        public static readonly EventTemplate<PlayerChallenge> COLLECT = (EventTemplate<PlayerChallenge>)routes.Require("/collect");
        public static readonly EventTemplate<PlayerChallenge> EXPIRE = (EventTemplate<PlayerChallenge>)routes.Require("/expire");

        /// <summary>
        /// Step templates carry only the challenge, with no task or item.
        /// </summary>
        public static readonly EventTemplate<PlayerChallenge> STEP = (EventTemplate<PlayerChallenge>)routes.Require("/step");
        public static readonly EventTemplate<PlayerChallenge> STEP_START = (EventTemplate<PlayerChallenge>)routes.Require("/step/start");
        public static readonly EventTemplate<PlayerChallenge> STEP_DONE = (EventTemplate<PlayerChallenge>)routes.Require("/step/done");
        public static readonly EventTemplate<PlayerChallenge> STEP_STOP = (EventTemplate<PlayerChallenge>)routes.Require("/step/stop");
        public static readonly EventTemplate<PlayerChallenge> PROGRESS = (EventTemplate<PlayerChallenge>)routes.Require("/progress");

        /// <summary>
        /// From here on, templates carry the full PlayerChallengeEvent payload, so listeners also
        /// receive the task and the item.
        /// </summary>
        public static readonly EventTemplate<PlayerChallengeEvent> LEVEL_UP = (EventTemplate<PlayerChallengeEvent>)routes.Require("/level-up");
        public static readonly EventTemplate<PlayerChallengeEvent> USE_ITEM = (EventTemplate<PlayerChallengeEvent>)routes.Require("/item/use");
        public static readonly EventTemplate<PlayerChallengeEvent> COLLECT_ITEM = (EventTemplate<PlayerChallengeEvent>)routes.Require("/item/collect");

        /// <summary>
        /// Task lifecycle templates; the two trade templates share the /task/trade route stem.
        /// </summary>
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_DONE = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/done");
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_SKIP = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/skip");
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_START = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/start");
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_SPEEDUP = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/speedup");
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_TRADE_UPDATED = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/trade");
        public static readonly EventTemplate<PlayerChallengeEvent> TASK_TRADE_ADVANCE_THIRD = (EventTemplate<PlayerChallengeEvent>)routes.Require("/task/trade/advance/third");

        /// <summary>
        /// Event Attributes:
        /// scope: GameEntityCount amount spent
        /// dispatch argument: PlayerChallenge
        /// </summary>
        public static readonly EventTemplate<PlayerChallenge, GameEntityCount> SPEND_ITEM = (EventTemplate<PlayerChallenge, GameEntityCount>)routes
            .Require("/item/spend");

        /// <summary>
        /// Event Attributes:
        /// scope: GameEntityCount amount earned
        /// dispatch argument: PlayerChallenge
        /// </summary>
        public static readonly EventTemplate<PlayerChallenge, GameEntityCount> EARN_ITEM = (EventTemplate<PlayerChallenge, GameEntityCount>)routes
            .Require("/item/earn");
    }
}
