/*
 * Resolves event names to EventIDs; Get returns a bool, while Require returns the ID itself.
 */
namespace Brineria.MVCS
{
    public interface IEventScope
    {
        bool Get(string eventName, out EventID eventID);
        EventID Require(string eventName);
        IEventScope Prefix(string value);
    }
}
