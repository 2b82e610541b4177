using System;
using System.Collections.Generic;
using System.Collections;

namespace BRARIMEX.ServiceLocation {
	using BRARIMEX.ServiceLocation.Activation;
	using BRARIMEX.ServiceLocation.Bindings;

	/// <summary>
	/// Represents a Service Locator and controller bindings in this.
	/// </summary>
	public class ServiceLocator : TinyDisposableObject, IServiceProvider, IActivationContext, IBindingContainer, IServiceLocator, Syntax.IBindingSyntax, BRARIMEX.Syntax.IFluentSyntax {
#region Fields
		/// <summary>
		/// Bindings.
		/// </summary>
		protected Dictionary<Type, Collections.DynamicArray<IBinding>> dictionary;

		/// <summary>
		/// Waiters.
		/// </summary>
		protected Collections.DynamicArray<WaitService> waitServices;

		/// <summary>
		/// Will use a binding without key even if key is specified and not found.
		/// Can be useful in the case when the key is not important if only one binding for a given type.
		/// </summary>
		public bool fallbackToServiceWithoutName = false;
		
		/// <summary>
		/// Context of Service Locator. Used to inject services into objects without services.
		/// </summary>
		public IActivationContext activationContext;
#endregion

		public ServiceLocator() {
			dictionary = new Dictionary<Type, Collections.DynamicArray<IBinding>>(TypeEqualityComparer.Default);
		}

		public object GetService(Type serviceType) {
			return GetService(serviceType, null);
		}

		/// <summary>
		/// Unlike GetService, this never falls back to creating an instance, so it can be false
		/// while GetService returns an object.
		/// </summary>
		public bool HasService(Type serviceType, string key) {
			Collections.DynamicArray<IBinding> buffer;
			if(dictionary.TryGetValue(serviceType, out buffer)) {
				var binding = GetByNameOrDefault(buffer, key);
				
				return binding != null;
			}
			
			return false;
		}
        /// <summary>
        /// Returns service by its type and name.
        /// </summary>
        public object GetService(Type serviceType, string key) {
			if(serviceType == null)
				throw new ArgumentNullException("serviceType");
			
			object service;
			TryGetService(serviceType, key, out service);
			
			return service;
		}
		
		/// <summary>
		/// Returns a service.
		/// </summary>
		/// <param name="service">A type of service.</param>
		/// <param name="key">A name of the service.</param>
		/// <param name="serviceObject">A service is got. Null if service missed.</param>
		/// <returns>True if service was found, False if not.</returns>
		public bool TryGetService(Type service, string key, out object serviceObject) {
			serviceObject = null;

			// If is disposed.
			if(dictionary == null)
				return false;
			
			// Gets the bindings collection.
			Collections.DynamicArray<IBinding> buffer;
			if(dictionary.TryGetValue(service, out buffer)) {
				// Gets bindings by key.
				var binding = GetByNameOrDefault(buffer, key);
				if(binding != null) {
					serviceObject = GetServiceOfBinding(binding);
				}
			}
			
			// Create object if it is possible.
			if(serviceObject == null) {
				// Reached when no binding matches or the binding's provider gives null. Concrete
				// types can then be created here.
				serviceObject = CreateObjectOfType(service);
			}

			return serviceObject != null;
		}
		
		/// <summary>
		/// Returns array of services by type of service.
		/// </summary>
		/// <param name="serviceType">Service type.</param>
		/// <returns>Array of services.</returns>
		public int GetServices(Type serviceType, IList buffer) {
			// A null type gives 0 before buffer is checked.
			if(serviceType == null)
				return 0;

			// If is disposed.
			if(dictionary == null)
				return 0;
			
			if(buffer == null)
				throw new ArgumentNullException("buffer");

			Collections.DynamicArray<IBinding> services;
			if(!dictionary.TryGetValue(serviceType, out services))
				return 0;
				
			// Appends without clearing buffer; the return value is the number appended.
			for(var i = 0; i < services.size; i++) {
				buffer.Add(GetServiceOfBinding(services.array[i]));
			}
			
			return services.size;
		}
		
		/// <summary>
        /// Creates new binding for specified service. Call <see cref="Unbind"/> to remove binding.
		/// </summary>
		/// <param name="service">Service type.</param>
		/// <returns>.</returns>
		public Syntax.IBindingToSyntax Bind(Type service) {
			return new Binding(this, service);
		}
		
		
		
		/// <summary>
        /// Removes all bindings for a specific type.
		/// </summary>
		/// <param name="service">Service type.</param>
		public void Unbind(Type service) {
			if(service == null)
				return;
			
			// If is disposed.
			if(dictionary == null)
				return;

			// Removes every binding for the type at once.
			dictionary.Remove(service);
		}
		
		/// <summary>
		/// Adds binding to this Service Locator.
		/// </summary>
		/// <seealso cref="Wait"/>
		/// <seealso cref="Bind"/>
		/// <param name="binding">Binding instance.</param>
		public void AddBinding(IBinding binding) {
			if(binding == null)
				return;
			
			// If is disposed.
			if(dictionary == null)
				return;

			Collections.DynamicArray<IBinding> bindings;
			if(dictionary.TryGetValue(binding.Type, out bindings)) {
				bindings.Add(binding);
			} else {
				dictionary.Add(binding.Type, new Collections.DynamicArray<IBinding>(1) { binding });
			}
			
			// Lets pending Wait callbacks see the new binding.
			NotifyUpdate(binding);
		}
		
		/// <summary>
		/// Notify that service from binding can be updated.
		/// </summary>
		/// <seealso cref="IBinding"/>
		/// <param name="binding">Binding instance.</param>
		public void NotifyUpdate(IBinding binding) {
			if(binding == null)
				return;
			
			// If is disposed.
			if(dictionary == null)
				return;
						
			// Resolve the waiting.
			if(waitServices == null || waitServices.size < 1)
				return;
			
			// Walks backward because RemoveAt shifts later items. Each matched waiter runs once
			// and is then removed.
			for(var i = waitServices.size - 1; i>= 0; i--) {
				var service = waitServices.array[i];
				
				// Action target is dead - unregister.
				if(service.action.IsAlive == false) {
					waitServices.RemoveAt(i);
					continue;
				}
				
				// A waiter with a null key accepts any name.
				if(service.key != null && service.key != binding.Name)
					continue;
					
				// Interface is not implemented.
				if(!service.service.IsAssignableFrom(binding.Type))
					continue;
				
				// Actions is approved.
				service.Execute(this, GetServiceOfBinding(binding));
				waitServices.RemoveAt(i);
			}
		}
		
		/// <summary>
		/// Removes binding from this Service Locator.
		/// </summary>
		/// <seealso cref="Wait"/>
		/// <seealso cref="Bind"/>
		/// <param name="binding">Binding instance.</param>
		public void RemoveBinding(IBinding binding) {
			if(binding == null)
				return;
			
			// If is disposed.
			if(dictionary == null)
				return;

			Collections.DynamicArray<IBinding> bindings;
			// Check for contains:
			if(!dictionary.TryGetValue(binding.Type, out bindings))
				return;
			
			// Removes the binding.
			if(bindings.size > 1) {
				// With one binding left, the whole key is removed instead of keeping an empty
				// array.
				bindings.Remove(binding);
            } else {
                dictionary.Remove(binding.Type);
			}
		}

		
		/// <summary>
		/// Invokes acton when service is available on the locator.
		/// </summary>
		/// <remarks>
		/// If the service is registered, the action is performed immediately, otherwise we will wait.
		/// If the link to action will lost, the call to action will not be issued and after the destroy Waiter.
		/// </remarks>
		/// <seealso cref="NotifyUpdate"/>
		/// <param name="service">Service.</param>
		/// <param name="action">Action.</param>
		public void Wait(Type service, string key, Action<IServiceLocator, object> action) {
			// GetService falls back to creation, so for a concrete type the action may run at
			// once. Waiting applies mainly to interfaces, abstract types and UnityEngine.Object
			// types.
			if(action == null)
				throw new ArgumentNullException("action");
			
			// Check for ready.
			var instance = GetService(service, key);
			if(instance != null) {
				action(this, instance);
				return;
			}
			
			// Add wait-service.
			if(waitServices == null) {
				waitServices = new Collections.DynamicArray<WaitService>();
			}
			// Only a weak reference to the delegate is kept. The caller must hold the delegate
			// itself, or it can be collected and silently dropped.
			waitServices.Add(new WaitService() { key = key, service = service, action = new WeakReference(action) });
		}
		
		public void ApplyInjections(object instance) {
			if (activationContext == null) return;
			activationContext.ApplyInjections(instance);
		}
		
		/// <summary>
		/// Release of service locator.
		/// </summary>
		/// <remarks>
		/// Disposes all bindings.
		/// </remarks>
		protected override void Dispose(bool disposing) {
			// Only the explicit dispose path releases bindings; the finalizer path does nothing
			// here.
			if(!disposing) return;

			var dictionary = this.dictionary;
			// Cleared before bindings are disposed, so re-entrant calls such as RemoveBinding or
			// AddBinding return early.
			this.dictionary = null; // Set null for bypass.

			foreach(var pair in dictionary) {
				var bindings = pair.Value;
				if(bindings == null)
					continue;
				
				for(var i = 0; i < bindings.size; i++) {
					// A failing binding is logged and the rest are still disposed.
					try {
						Disposer.Dispose(bindings.array[i]);
					} catch(Exception ex) {
						Console.WriteLine(ex);
					}
				}
			}
			
			dictionary.Clear();
		}
		
		/// <returns>Returns a service instance.</returns>
		protected object GetServiceOfBinding(IBinding binding) {
			// A binding without an IProvider gives null, which makes TryGetService fall back to
			// creation.
			var provider = binding.Provider as IProvider;
			if(provider == null)
				return null;

			// Injections go through activationContext when it is set, otherwise through this
			// locator.
			var context = this.activationContext ?? this;
			
			return provider.Resolve(context);
		}
		
		/// <summary>
		/// Returns a Binding using a name or fallback binding.
		/// </summary>
		/// <remarks>
		/// Fallback dind will used if <see cref="fallbackToServiceWithoutName"/> is enabled.
		/// </remarks>
		protected IBinding GetByNameOrDefault(Collections.DynamicArray<IBinding> buffer, string name) {
			if(buffer == null || buffer.size < 1)
				return null;

			// Looks for an exact name match first, in insertion order. With
			// fallbackToServiceWithoutName the first binding is returned whatever its name.
			for(int i = 0, count = buffer.Count; i < count; i++) {
				var binding = buffer.array[i];
				if(binding == null)
					continue;
					
				// A null name matches only a binding whose Name is null.
				if(string.Equals(name, binding.Name))
					return binding;
			}
			
			// If service was not found, get service without name.
			if(fallbackToServiceWithoutName)
				return buffer.array[0];
			
			return null;
		}

		#region Waiter
		protected struct WaitService {
			public string key;
			public Type service;
			public WeakReference action;
			
			public void Execute(IServiceLocator locator, object instance) {
				// The target can be collected after the IsAlive check, hence the null test.
				var action = this.action.Target as Action<IServiceLocator, object>;
				
				if(action != null)
					action(locator, instance);
			}
		}
		#endregion
		
		#region Implementation

		/// <summary>
		/// Creates an object and registers it in the Service Locator.
		/// </summary>
		/// <remarks>
		/// Objects can be created only for non-interface, non-centralized type.
		/// If the object implements <see cref="IService"/>, it will be registered in the Service Locator.
		/// </remarks>
		/// <returns>Created instance, Null - if instance can't be created.</returns>
		protected object CreateObjectOfType(Type systemType) {
			bool canCreate = !(systemType.IsAbstract || systemType.IsInterface);
			
			if(!canCreate)
				return null;

			// Unity objects cannot be made with a constructor; they come from engine calls such as
			// AddComponent or CreateInstance.
			if(typeof(UnityEngine.Object).IsAssignableFrom(systemType))
				return null;
			
			var instance = Factory.Create(systemType); // Creates instance.
			
			// IService types are passed to a constant binding on this locator; other types are
			// left unbound.
			var createBinding = typeof(IService).IsAssignableFrom(systemType);
			if(createBinding)
				new Bindings.Binding(this, systemType).ToConstant(instance);
			
			ApplyInjections(instance);
			
			return instance;
		}
		#endregion
		
		#region class TypeEqualityComparer
		/// <summary>
		/// Compares service types. Compatibles types are equaled.
		/// </summary>
		protected class TypeEqualityComparer : IEqualityComparer<Type> {
			/// <summary>
			/// Provides a default comparer to use with a system collections.
			/// </summary>
			public readonly static TypeEqualityComparer Default = new TypeEqualityComparer();
			
			/// <summary>
			/// Returns true if x is y or y is derived from x.
			/// </summary>
			public bool Equals(Type x, Type y) {
				return x.IsAssignableFrom(y);
			}
			
			/// <summary>
			/// Retruns hask of <see cref="Type"/>.
			/// </summary>
			public int GetHashCode(Type obj) {
				return obj.GetHashCode();
			}
		}
		#endregion
	}
}
