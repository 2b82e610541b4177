/*
 * Exposes one event template, QUEST, which carries a RuntimeNpc and is required from the "/quest"
 * suffix of the "game/npc" route scope.
 */
using System.Linq;
using Brineria.MVCS;
using Brineria.Game.AI.Runtime;

namespace Brineria.Game
{
    public struct RuntimeNpcEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(RuntimeNpc), "game/npc");

        public static readonly EventTemplate<RuntimeNpc> QUEST = (EventTemplate<RuntimeNpc>)routes.Require("/quest");
    }
}
