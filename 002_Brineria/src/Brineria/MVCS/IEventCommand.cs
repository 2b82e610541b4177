/*
 * Commands that run with an event; the generic form also receives a typed payload.
 */
using BRARIMEX;
using BRARIMEX.ServiceLocation.Activation;


namespace Brineria.MVCS
{
    public interface IEventCommand
    {
		void Execute(IEvent e);
    }

	public interface IEventCommand<TEvent> 
	{
		void Execute(IEvent e, TEvent data);
	}
}
