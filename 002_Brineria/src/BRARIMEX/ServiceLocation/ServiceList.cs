/*
 * Stores services as entries in insertion order and answers queries by scanning them linearly.
 * GetQueryType sorts a query by which of name and type are set, and IndexOf and Select dispatch on
 * that kind. Each matching entry is resolved through Resolve, which follows providers and bindings
 * until it reaches an object. Has only locates an entry, while Get and Select also resolve it.
 */
using System;
using System.Collections;
using BRARIMEX.Collections;

namespace BRARIMEX.ServiceLocation {
	using BRARIMEX.ServiceLocation.Activation;
	using BRARIMEX.ServiceLocation.Bindings;
	
	public class ServiceList : IServiceContainer {
		/// <summary>
		/// Add appends entries here. Only the first size slots of array hold entries, and every
		/// scan stops at size.
		/// </summary>
		protected readonly DynamicArray<Entry> services;

		public ServiceList() {
			services = new DynamicArray<Entry>();
		}

		public bool Has(ServiceQuery query) {
			return IndexOf(ref query) >= 0;
		}

		public bool Get(ServiceQuery query, out object service) {
			var index = IndexOf(ref query);
			
			// Only the first match is resolved, so Get never reaches later entries with the same
			// key.
			service = index >= 0 ? services.array[index].Resolve() : null;
			
			// A found entry that resolves to null reports false, so Has can return true where Get
			// returns false.
			return service != null;
		}

		public void Add(ServiceInfo info) {
			if(info.type == null)
				throw new ArgumentNullException("info.type");
			if(info.service == null)
				throw new ArgumentNullException("info.service");

			// Duplicates are not checked: a second service under the same type and name is
			// appended after the first.
			var entry = new Entry(info.type, info.name, info.service);
			services.Add(entry);
		}

		/// <summary>
		/// Results are appended to buffer, which is not cleared first. Entries that resolve to null
		/// are skipped.
		/// </summary>
		public void Select(ServiceQuery query, IList buffer) {
			var queryType = GetQueryType(ref query);

			switch(queryType) {
				case QueryType.Unknwon:
				case QueryType.Empty:
					break;
				
				case QueryType.ByName:
					SelectByName(query.name, buffer);
					break;
				case QueryType.ByExactType:
					SelectByExactType(query.type, buffer);
					break;
				case QueryType.ByExactTypeWithName:
					SelectByTypeWithName(query.type, query.name, buffer);
					break;
				case QueryType.ByBaseType:
					SelectByBaseType(query.type, buffer);
					break;
				case QueryType.ByBaseTypeWithName:
					SelectByBaseTypeWithName(query.type, query.name, buffer);
					break;
				
				default:
					throw new NotSupportedException("Can't parse query: " + query);
			}
		}

		protected int IndexOf(ref ServiceQuery query) {
			var queryType = GetQueryType(ref query);

			switch(queryType) {
				case QueryType.Unknwon:
				case QueryType.Empty:
					return -1;
				
				case QueryType.ByName:
					return IndexOfName(query.name);
				case QueryType.ByExactType:
					return IndexOfExcatType(query.type);
				case QueryType.ByExactTypeWithName:
					return IndexOfExactTypeWithName(query.type, query.name);
				case QueryType.ByBaseType:
					return IndexOfBaseType(query.type);
				case QueryType.ByBaseTypeWithName:
					return IndexOfBaseTypeWithName(query.type, query.name);
				
				default:
					throw new NotSupportedException("Can't parse query: " + query);
			}
		}

		protected int IndexOfName(string name) {
			// Names are compared with string equality, so a null name matches only entries added
			// without a name.
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.name != name)
					continue;

				return i;
			}
			
			return -1;
		}
		
		protected int IndexOfExcatType(Type type) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.type != type)
					continue;

				return i;
			}
			
			return -1;
		}
		
		protected int IndexOfExactTypeWithName(Type type, string name) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.type != type)
					continue;
				if(service.name != name)
					continue;

				return i;
			}
			
			return -1;
		}
		
		protected int IndexOfBaseType(Type type) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				// Matches any entry whose type is the query type or derives from or implements it.
				// For an interface query, the first entry implementing that interface wins.
				if(!type.IsAssignableFrom(service.type))
					continue;

				return i;
			}
			
			return -1;
		}
		
		protected int IndexOfBaseTypeWithName(Type type, string name) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(!type.IsAssignableFrom(service.type))
					continue;
				if(service.name != name)
					continue;

				return i;
			}
			
			return -1;
		}

		protected void SelectByName(string name, IList buffer) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.name != name)
					continue;

				service.ResolveTo(buffer);
			}
		}
		
		protected void SelectByExactType(Type type, IList buffer) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.type != type)
					continue;

				service.ResolveTo(buffer);
			}
		}
		
		protected void SelectByTypeWithName(Type type, string name, IList buffer) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(service.type != type)
					continue;
				if(service.name != name)
					continue;

				service.ResolveTo(buffer);
			}
		}

		protected void SelectByBaseType(Type type, IList buffer) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(!type.IsAssignableFrom(service.type))
					continue;

				service.ResolveTo(buffer);
			}
		}
		
		protected void SelectByBaseTypeWithName(Type type, string name, IList buffer) {
			for(var i = 0; i < services.size; i++) {
				var service = services.array[i];
				
				if(!type.IsAssignableFrom(service.type))
					continue;
				if(service.name != name)
					continue;

				service.ResolveTo(buffer);
			}
		}

		/// <summary>
		/// No name and no type gives Empty, only a name gives ByName, only a type gives ByBaseType,
		/// and both give ByBaseTypeWithName. Example: a query with type IDisposable and name "a"
		/// matches the first entry named "a" whose type implements IDisposable.
		/// </summary>
		protected QueryType GetQueryType(ref ServiceQuery query) {
			if(query.name == null && query.type == null)
				return QueryType.Empty;
			if(query.name == null)
				return QueryType.ByBaseType;
			if(query.type == null)
				return QueryType.ByName;

			return QueryType.ByBaseTypeWithName;
		}

		protected enum QueryType {
			Unknwon	= -1,
			Empty	= 0,
			
			ByName						= 1,
			ByExactType				= 2,
			ByBaseType				= 3,
			ByBaseTypeWithName		= 4,
			ByExactTypeWithName	= 5,
		}

		protected struct Entry {
			public Type type;
			public string name;
			public object service;
			
			public readonly ServiceType serviceType;

			public Entry(Type type, string name, object service) {
				this.type = type;
				this.name = name;
				this.service = service;
				
				// The kind is computed once here from the stored object. Resolve starts from it
				// and reclassifies only the objects that providers return.
				serviceType = GetServiceType(service);
			}

			public object Resolve() {
				return Resolve(type, service, serviceType);
			}

			public bool ResolveTo(IList buffer) {
				var instance = Resolve(type, service, serviceType);
				if(instance == null)
					return false;
				
				buffer.Add(instance);
				return true;
			}

			public static ServiceType GetServiceType(object service) {
				if(service == null)
					return ServiceType.Null;
				if(service is IProvider)
					return ServiceType.Provider;
				if(service is IBinding)
					return ServiceType.Binding;

				return ServiceType.Constant;
			}

			/// <summary>
			/// Each pass handles one level. A constant is returned, while a provider or a binding's
			/// provider is resolved and its result reclassified. A null result makes Factory create
			/// a type. Example: a binding whose provider returns a plain object takes two passes,
			/// the binding step and then the constant return. The counter allows eleven passes
			/// before throwing.
			/// </summary>
			private static object Resolve(Type systemType, object service, ServiceType serviceType) {
				for(var i = 10; i >= 0; i--) {
					switch(serviceType) {
						case ServiceType.Unknown:
							throw new InvalidProgramException("Unknown type of service: " + service);
						
						case ServiceType.Null:
							// Reached only after a provider resolved to null, because Add rejects
							// null services. By then systemType holds that provider's Type.
							return Factory.Create(systemType, true);
						
						case ServiceType.Constant:
							return service;
						
						case ServiceType.Provider:
							var provider = service as IProvider;
							// systemType follows the provider, so a null result is created as the
							// provider's type rather than the registered one.
							systemType = provider.Type;
							service = provider.Resolve(null);
							break;
						case ServiceType.Binding:
							var binding = service as IBinding;
							service = binding.Provider;
							if(service == null)
								throw new InvalidProgramException("Unknown type of service: " + service);
							// Continue as a provider.
							var bindingProvider = service as IProvider;
							systemType = bindingProvider.Type;
							service = bindingProvider.Resolve(null);
							break;
						
						default:
							throw new ArgumentOutOfRangeException("service type has unknown value: " + serviceType);
					}

					serviceType = GetServiceType(service);
				}

				throw new InvalidProgramException("Recursion!");
			}

			public enum ServiceType : sbyte {
				Unknown = -1,
				Null		= 0,
				Constant	= 1,
				Provider	= 2,
				Binding	= 3
			}
		}
	}
}
