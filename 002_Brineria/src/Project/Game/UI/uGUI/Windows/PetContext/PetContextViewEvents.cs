/*
 * Declares two dispatcher events used by pet feed item views during drag: one switches the pet
 * context view zones on or off, the other carries the dragged job entity and a drag flag.
 */
using Brineria.Game.Jobs;
using Brineria.MVCS;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
    public struct PetContextViewEvents
    {
        private readonly static IEventScope events = EventScopeFactory.OfType(typeof(PetContextViewEvents));

        public static readonly EventTemplate<bool> ACTIVATE_VIEW_ZONES = (EventTemplate<bool>)events.Require("ACTIVATE_PETS_CONTEXT_VIEW_ZONES");
        public static readonly EventTemplate<JobEntity, bool> ENABLE_DRAG = (EventTemplate<JobEntity, bool>)events.Require("ENABLE_PETS_CONTEXT_DRAG");
    }
}
