/*
 * Declares the HUD character-widget events, all taken from a scope keyed on this type: an NPC
 * order assist, a profession reputation assist, and a refresh event with no payload.
 */
using Brineria.Game;
using Brineria.Game.AI.Runtime;
using Brineria.MVCS;


namespace Project.Game.UI.uGUI.Windows.HUD.CharWidgets
{
    public struct CharWidgetsEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(CharWidgetsEvent));

        public static readonly EventTemplate<RuntimeNpc> MAKE_CHAR_ORDER_ASSIST = (EventTemplate<RuntimeNpc>)routes.Require();
        public static readonly EventTemplate<PlayerProf> MAKE_CHAR_REPUTATION_ASSIST = (EventTemplate<PlayerProf>)routes.Require();
        public static readonly EventTemplate UPDATE = routes.Require();
    }
}
