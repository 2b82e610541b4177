/*
 * Bundles a service locator, an activator and an event dispatcher behind one object, which
 * forwards each interface call to the matching member. Start runs once, in this order:
 * OnInitialize, then the injections queued before launch, then the launch event to its
 * subscribers, then OnLaunch. The launch subscribers are cleared once the event has been sent.
 * Service lookups try the context's own locator first and the global Services.Locator second.
 * Disposal runs OnDestroy and releases the activator and locator, after which Start throws.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS
{
	public class Context : TinyDisposableObject,
		IContext,
		IServiceProvider,
		IActivationContext,
		IServiceLocator,
		IBindingSyntax
	{
		/// <summary>
		/// Set once Start has applied the queued injections; from then on Injection applies at
		/// once, and later Start calls return early.
		/// </summary>
		protected bool wasLaunch;
		protected IServiceLocator services;
		protected EventExecuter dispatcher;
		protected IActivationContext activator;
		/// <summary>
		/// Injections requested before launch, kept in order until Start applies them and releases
		/// the buffer.
		/// </summary>
		protected ArraySize<object> injections;

		/// <summary>
		/// Leaves every field unset, so a subclass must assign services, activator and dispatcher
		/// before Start, or Start throws InvalidOperationException.
		/// </summary>
		protected Context() { }

		/// <summary>
		/// Does not set dispatcher, so Start still throws until a subclass assigns one.
		/// </summary>
		public Context(IServiceLocator services, IActivationContext activator)
		{
			if (services == null)
				throw new ArgumentNullException("services");
			if (activator == null)
				throw new ArgumentNullException("activator");

			this.services = services;
			this.activator = activator;
		}

		/// <summary>
		/// Game and app are two names for the same Domain.App instance.
		/// </summary>
		static public IApplicationContext Game { get { return Domain.App; } }
		static public IApplicationContext app { get { return Domain.App; } }

		#region IContext:

		public void Start()
		{
			if (services == null) throw new InvalidOperationException("services is null!");
			if (dispatcher == null) throw new InvalidOperationException("dispatcher is null!");
			if (activator == null) throw new InvalidOperationException("activator is null!");
			if (wasLaunch)
				return;

			OnInitialize();
			// Runs after OnInitialize so that injections queued during initialization are also
			// applied.
			ProcessScheduledInjections();

			// Set before dispatching, so handlers of the launch event that request injections get
			// them applied immediately instead of queued.
			wasLaunch = true;
			Dispatch(ContextEvents.LAUNCH_EVENT.key, this, DispatchPolicy.Hierarchy);
			// Launch subscribers are dropped after this single dispatch, since the event does not
			// fire again for this context.
			dispatcher.Clear((EventID)ContextEvents.LAUNCH_EVENT);

			OnLaunch();
		}

		#endregion

		#region IActivationContext:

		/// <summary>
		/// Before launch the object is only queued, and its injections take effect when Start runs.
		/// </summary>
		public void Injection(IInjectable injectable)
		{
			if (wasLaunch)
				activator.ApplyInjections(injectable);
			else
				ScheduleInjection(injectable);
		}

		public void Injection(IProvider factory)
		{
			if (wasLaunch)
				activator.ApplyInjections(factory);
			else
				ScheduleInjection(factory);
		}

		private void ScheduleInjection(object injection)
		{
			Arrays.Add(ref injections.array, ref injections.size, injection);
		}

		private void ProcessScheduledInjections()
		{
			for (int i = 0; i < injections.size; i++)
				activator.ApplyInjections(injections.array[i]);

			// The queue is released after use; later Injection calls apply at once because
			// wasLaunch is set right after this.
			injections.Dispose();
		}

		public void ApplyInjections(object instance)
		{
			activator.ApplyInjections(instance);
		}

		#endregion

		#region IServiceLocator:

		/// <summary>
		/// Each lookup asks this context's locator first and the global Services.Locator only when
		/// the first has no match, so a local binding shadows a global one.
		/// </summary>
		public bool HasService(Type serviceType, string key)
		{
			return
				services.HasService(serviceType, key) ||
				Services.Locator.HasService(serviceType, key);
		}

		public object GetService(Type serviceType, string key)
		{
			return
				services.GetService(serviceType, key) ??
				Services.Locator.GetService(serviceType, key);
		}

		/// <summary>
		/// Both locators write into the same buffer, and the returned count is the sum, e.g. 2
		/// local plus 1 global gives 3.
		/// </summary>
		public int GetServices(Type serviceType, IList buffer)
		{
			int count = services.GetServices(serviceType, buffer);
			count += Services.Locator.GetServices(serviceType, buffer);
			return count;
		}

		public object GetService(Type serviceType)
		{
			return
				services.GetService(serviceType) ??
				Services.Locator.GetService(serviceType);
		}

		#endregion

		#region IBindingSyntax:

		/// <summary>
		/// Bindings always go to the local locator; the cast throws InvalidCastException when that
		/// locator does not implement IBindingSyntax.
		/// </summary>
		public IBindingToSyntax Bind(Type service)
		{
			return ((IBindingSyntax)services).Bind(service);
		}

		public void Unbind(Type service)
		{
			((IBindingSyntax)services).Unbind(service);
		}

		#endregion

		#region IEventContainer:

		public IEvent Event { get { return dispatcher.Event; } }

		/// <summary>
		/// The event object comes from EventContext.Get and is disposed as soon as the dispatcher
		/// returns, so handlers must not keep it past their call.
		/// </summary>
		public void Dispatch(EventID eventID, object eventData, [Optional, DefaultParameterValue(DispatchPolicy.Hierarchy)] DispatchPolicy policy)
		{
			using (var @event = EventContext.Get(eventID, eventData, this))
				dispatcher.Execute(@event, policy);
		}

		public void Execute(IEvent e)
		{
			dispatcher.Execute(e, DispatchPolicy.Hierarchy);
		}

		public void Submit(EventSubscribeInfo info, Action action) { dispatcher.Submit(info, action); }
		public void Submit(EventSubscribeInfo info, Action<IEvent> action) { dispatcher.Submit(info, action); }
		public void Submit(EventSubscribeInfo info, ICommand action) { dispatcher.Submit(info, action); }
		public void Submit(EventSubscribeInfo info, IEventCommand action) { dispatcher.Submit(info, action); }
		public bool Remove(EventID eventID, object callback) { return dispatcher.Remove(eventID, callback); }
		public void Clear(EventID eventID) { dispatcher.Clear(eventID); }
		public void Clear() { dispatcher.Clear(); }

		#endregion

		/// <summary>
		/// Launch process;
		/// </summary>
		protected virtual void OnInitialize() { }
		protected virtual void OnLaunch() { }
		protected virtual void OnDestroy() { }

		/// <summary>
		/// Base disposal runs first, then OnDestroy. Activator and locator are disposed only when
		/// disposing is true, and any exception is written to standard error instead of
		/// propagating.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
				OnDestroy();
				if (disposing)
				{
					Disposer.Dispose(activator);
					Disposer.Dispose(services);
				}
				// Cleared on both paths, so a later Start throws InvalidOperationException.
				activator = null;
				services = null;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
		}
	}

	/// <summary>
	/// Events raised by every context, named in the scope of the IContext type.
	/// </summary>
	public static class ContextEvents
	{
		public static readonly IEventScope Scope = EventScopeFactory.OfType(typeof(IContext));
		/// <summary>
		/// Require gives the same EventID for the same name, and the implicit conversion wraps it
		/// in a typed template.
		/// </summary>
		public static readonly EventTemplate<IContext> LAUNCH_EVENT = Scope.Require("CONTEXT-LAUNCH");
	}

}
