/*
 * Shared event IDs built from fixed strings, so publishers and listeners can refer to the same
 * field.
 */
using Brineria.MVCS;

namespace Brineria.Game 
{
    public class GameEvents
    {
        public static readonly EventID DIRTY = "DIRTY";
        public static readonly EventID TIME_LEFT = "TIME_LEFT";
        public static readonly EventID PlayerActiveTradesUpdated = "player-active-village-trades-updated";
        public static readonly EventID PlayerActiveWorldTradesUpdated = "player-active-world-trades-updated";
    }
}
