/*
 * Holds six shared Tickets objects created at type initialization; the fields cannot be
 * reassigned, so every caller works with the same six instances.
 */
using BRARIMEX;

namespace Brineria.Game
{
    public static class GameTickets
    {
        public static readonly Tickets BlockConstructionHoverHighlight = new Tickets();
        public static readonly Tickets BlockConstructionHovers = new Tickets();
        public static readonly Tickets HalfVisibleHUD = new Tickets();
        public static readonly Tickets NotVisibleHUD = new Tickets();
        public static readonly Tickets NotVisibleAllHUDs = new Tickets();
        public static readonly Tickets HasActiveFlow = new Tickets();
    }
}
