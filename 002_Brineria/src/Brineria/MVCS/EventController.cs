/*
 * Registers handlers by route name: each Route overload wraps the name in an EventID and hands the
 * handler to Submit from EventExecuter. The handler can be a plain action, an action that takes
 * the event, or a command.
 */
using System;

namespace Brineria.MVCS
{
	public class EventController : EventExecuter, IEventCommand, IEventController
	{
		public EventController() : base()
		{
		}
    
		public void Route(string route, Action action)
		{
			Submit(new EventSubscribeInfo
			{
				eventID = new EventID(route)
			}, action);
		}
    
		public void Route(string route, IEventCommand command)
		{
			Submit(new EventSubscribeInfo
			{
				eventID = new EventID(route)
			}, command);
		}
    
		public void Route(string route, Action<IEvent> action)
		{
			Submit(new EventSubscribeInfo
			{
				eventID = new EventID(route)
			}, action);
		}
	}
}
