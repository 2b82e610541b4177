/*
 * Declares the level-up UI's OPENED event template, required by name from a scope keyed by this
 * struct's type.
 */
using Brineria.MVCS;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
    public struct LevelUpUIEvents
    {
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof (LevelUpUIEvents));

        public static readonly EventTemplate OPENED = (EventTemplate) events.Require("OPENED");
        
    }
}
