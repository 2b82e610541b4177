using BRARIMEX.ServiceLocation;
using System;

namespace BRARIMEX.ServiceLocation {
	using Syntax;
	
	/// <summary>
	/// Service Locator.
	/// </summary>
	/// <remarks>
	/// Used to connect services.
	/// Supports three types of coupling: 
	/// To singleton instance, to instance provider and for asynchronous service instance
	/// Once connected services can be get from Service Locator.
	/// </remarks>
	public static class Services {
		/// <summary>
		/// One shared locator used by every member here.
		/// </summary>
		public readonly static ServiceLocator Locator = new ServiceLocator();
		
		/// <summary>
		/// Creates a binding and assigns it to ServiceLocator.
		/// </summary>
		/// <seealso cref="Locator"/>
		/// <seealso cref="BindingSyntax"/>
		public static IBindingToSyntax Bind<T>() {
			return Locator.Bind(typeof(T));
		}

		/// <summary>
		/// Returns a service.
		/// </summary>
		/// <param name="key">A name of the service.</param>
		/// <seealso cref="Locator"/>
		public static T Get<T>(string key = null) where T : class {
			return Locator.Get<T>(key);
		}

		/// <summary>
		/// Try gets a service and treat it if service is received.
		/// </summary>
		/// <param name="action">Action that is invoked if a service is received.</param>
		/// <param name="key">A name of the service.</param>
		/// <returns>True if service is received, False if not.</returns>
		/// <seealso cref="Locator"/>
		public static bool Try<T>(Action<T> action, string key = null) where T : class {
			object service;
			// Also succeeds when TryGetService creates the instance instead of finding it. The
			// action receives null if the object is not T.
			if(!Locator.TryGetService(typeof(T), key, out service))
				return false;
			
			action(service as T);
			return true;
		}

		/// <summary>
		/// Invokes acton when service is available on the locator.
		/// </summary>
		/// <remarks>
		/// If the service is registered, the action is performed immediately, otherwise we will wait.
		/// If the link to action will lost, the call to action will not be issued and after the destroy Waiter.
		/// </remarks>
		/// <seealso cref="ServiceLocator.Wait"/>
		/// <param name="service">Service.</param>
		/// <param name="action">Action.</param>
		public static void Wait(Type service, Action<IServiceLocator, object> action) {
			// The immediate check matches only an unnamed binding, or the fallback. A later
			// binding of any name satisfies the wait.
			Locator.Wait(service, null, action);
		}

		/// <summary>
		/// Invokes acton when service is available on the locator by key.
		/// </summary>
		/// <remarks>
		/// If the service is registered, the action is performed immediately, otherwise we will wait.
		/// If the link to action will lost, the call to action will not be issued and after the destroy Waiter.
		/// </remarks>
		/// <seealso cref="ServiceLocator.Wait"/>
		/// <param name="service">Service.</param>
		/// <param name="key">Service key.</param>
		/// <param name="action">Action.</param>
		public static void Wait(Type service, string key, Action<IServiceLocator, object> action) {
			// The action is held weakly, so keep a reference to it until it has run.
			Locator.Wait(service, key, action);
		}
		
		/// <summary>
		/// Remove a binding from Service Locator.
		/// </summary>
		/// <remarks>
		/// Required to pass a tool, as may be binding is not created using Service Locayor.
		/// </remarks>
		/// <seealso cref="Locator"/>
		/// <param name="binding">Binding.</param>
		public static void Unbind(IBinding binding) {
			Locator.RemoveBinding(binding);
		}

		/// <summary>
		/// Remove a binding from Service Locator.
		/// </summary>
		/// <remarks>
		/// Required to pass a tool, as may be binding is not created using Service Locayor.
		/// </remarks>
		/// <seealso cref="Locator"/>
		public static void Unbind<T>() {
			Locator.Unbind(typeof(T));
		}
	}
}
