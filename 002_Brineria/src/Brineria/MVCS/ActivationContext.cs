using System;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Activation;


namespace Brineria.MVCS
{
	public class ActivationContext : IActivationContext
	{
		protected readonly IApplicationContext context;


		public ActivationContext(IApplicationContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Order matters: the context is assigned first, then Inject, InjectEvents and Extend, and
		/// AfterPropertiesSet runs last, so each step can rely on the ones before it.
		/// </summary>
		public void ApplyInjections(object instance)
		{
			while (instance != null)
			{
				var injectable                  = instance as IInjectable;
				var requireInjection            = instance as IEventInjection;
				var requireApplicationContext   = instance as IApplicationContextAware;
				var initializableService        = instance as IInitializingService;
				var extension                   = instance as IExtension;

				if (requireApplicationContext != null)
				{
					requireApplicationContext.ApplicationContext = context;
				}
				
				if (injectable != null)
				{
					injectable.Inject(context);
				}
				
				if (requireInjection != null)
				{
					requireInjection.InjectEvents(context);
				}
				
				if (extension != null)
				{
					extension.Extend(context);
				}
				
				if (initializableService != null)
				{
					initializableService.AfterPropertiesSet(context);
				}
				
/// dirty hack for break another loops if it is last executed condition
#region hack
				if (requireApplicationContext != null) break;
				// Any matched interface ends the loop, so an injectable object that is also an
				// IProvider is never resolved here.
				if (injectable != null) break;
				if (requireInjection != null) break;
				if (initializableService != null) break;
				if (extension != null) break;
#endregion
				
				var provider = instance as IProvider;
				if (provider == null) break;
				
				// Providers are unwrapped in turn until the result is an injectable object, a
				// non-provider, or null.
				instance = provider.Resolve(this);
				if (instance != null) continue;

				// Resolve gave null, so the loop ends and the provider's Type is only requested
				// from the context; the result is discarded.
				var type = provider.Type;
				if (type != null) context.GetService(type);
			}
		}
	}
}
