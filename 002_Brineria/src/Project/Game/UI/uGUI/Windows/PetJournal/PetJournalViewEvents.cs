/*
 * Two event templates, obtained by name from a scope keyed to this class, that the pet journal
 * view emits for its mediator.
 */
using Brineria.MVCS;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class PetJournalViewEvents
    {
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PetJournalViewEvents));

        public static readonly EventTemplate ADD_PET_FEEDING = events.Require("ADD_PET_FEEDING");
        public static readonly EventTemplate OPEN_FAQ = events.Require("OPEN_FAQ");
    }
}
