using Brineria.MVCS;

namespace Brineria.Game
{
    /// <summary>
    /// A custom action string sent to the app by a message, under "game/app/message".
    /// </summary>
    public struct AppMessageEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(AppMessageEvent), "game/app");

        public static readonly EventTemplate<string> APP_MESSAGE = (EventTemplate<string>)routes.Require("/message");
    }
}
