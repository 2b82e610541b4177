/*
 * An event container that also dispatches; the dispatch policy defaults to Hierarchy when it is
 * left out.
 */
namespace Brineria.MVCS
{
    public interface IEventDispatcher :
		IEventCommand,
		IEventContainer
    {
		IEvent Event{get;}
		void Dispatch(EventID eventID, object eventData, DispatchPolicy policy = DispatchPolicy.Hierarchy);
    }
}
