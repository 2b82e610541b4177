/*
 * Byte-sized tags for kinds of event subscriber; Empty is 0.
 */
using Brineria;

namespace Brineria.MVCS
{
    public enum EventSubscriberType : byte
    {
        Empty,
        Action,
        EventAction,
        Command,
        EventCommand,
        Unknown
    }
}
