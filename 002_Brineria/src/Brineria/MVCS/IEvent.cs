/*
 * An event: its ID, a payload object and a dispatcher.
 */
namespace Brineria.MVCS
{
    public interface IEvent
    {
        EventID ID{get;}
        object Data{get;}
        IEventDispatcher Dispatcher{get;}
    }
}
