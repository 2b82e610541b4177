/*
 * Lets a fact map act as an event command: executing it dispatches the received fact.
 */
using BRARIMEX;

namespace Brineria.MVCS
{
	public class FactEventMap	: FactMap
								, IEventCommand<Fact>
	{
		public void Execute(IEvent e, Fact fact)
		{
			Dispatch(fact);
		}
	}
}
