/*
 * Sets up the application context: its own activator, a service locator with unnamed-service
 * fallback off, and a dispatcher that passes events, under a default subscription, to the route
 * collection exposed as Router.
 */
using BRARIMEX.ServiceLocation;

namespace Brineria.MVCS
{
	public class ApplicationContext : Context, IApplicationContext
	{
		protected readonly EventToRoute router;

		public ApplicationContext()
		{
			activator = new ActivationContext(this);
			services = new ServiceLocator { activationContext = activator, fallbackToServiceWithoutName = false };

			router = new EventToRoute();
			dispatcher = new EventDispatcher();

			dispatcher.Submit(new EventSubscribeInfo(), router);
		}

		public Routing.IRouteCollection Router { get { return router; } }
	}
}
