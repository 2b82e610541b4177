/*
 * Declares the save system's events, each looked up by name from one event scope tied to
 * GameSaveEvent and cast to its payload types: a save priority, a priority with a string, a
 * string, or an error Fact.
 */
using Brineria.MVCS;
using System.Runtime;
using BRARIMEX;

namespace Brineria.Game
{
    public struct GameSaveEvent
    {
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(GameSaveEvent), null);

        public static readonly EventTemplate<GameSavePriority> SAVE_INVOKE = (EventTemplate<GameSavePriority>)events.Require("SAVE_INVOKE");

        public static readonly EventTemplate<GameSavePriority, string> SAVE_SERIALIZED = (EventTemplate<GameSavePriority, string>)events.Require("SAVE_SERIALIZED");

        public static readonly EventTemplate<string> SAVE_BROKEN = (EventTemplate<string>)events.Require("SAVE_BROKEN");

        /// <summary>
        /// Save system errors; the payload is the Fact describing the error.
        /// </summary>
        public static readonly EventTemplate<Fact> ERROR = (EventTemplate<Fact>)events.Require("ERROR");
    }
}
