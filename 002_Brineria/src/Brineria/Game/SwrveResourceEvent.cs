/*
 * Declares an update event carrying a string, built directly from an event ID.
 */
namespace Brineria.Game {
    public class SwrveResourceEvent
    {
        public SwrveResourceEvent()
        {
        }

        public static Brineria.MVCS.EventTemplate<string> UPDATED = (Brineria.MVCS.EventTemplate<string>)new MVCS.EventID("swrve-resource-updated");
    }
}
