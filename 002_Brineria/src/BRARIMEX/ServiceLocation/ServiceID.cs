using System;
using System.Collections.Generic;

namespace BRARIMEX.ServiceLocation {
    /// <summary>
    /// Represents a service key. A service key is a combination of the name of the service and its type.
    /// </summary>
    public struct ServiceID : IEquatable<ServiceID> {
		public string name;
		public Type type;

        /// <summary>
        /// Initializes a new instance of the ServiceID struct.
        /// </summary>
        /// <param name="name">Service name.</param>
        public ServiceID(string name) {
			this.name = name;
			type = null;
        }
		
        /// <summary>
        /// Initializes a new instance of the ServiceID struct.
        /// </summary>
        /// <param name="type">Service type.</param>
        public ServiceID(Type type) {
			name = null;
			this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the ServiceID struct.
        /// </summary>
        /// <param name="name">Service name.</param>
        /// <param name="type">Service type.</param>
        public ServiceID(string name, Type type) {
			this.name = name;
			this.type = type;
        }

        /// <summary>
        /// Mirrors GetHashCode: GetKey(n, t) equals new ServiceID(n, t).GetHashCode(), and an
        /// all-null key gives 0.
        /// </summary>
        public static int GetKey(string eventName, Type eventType) {
			var key = 0;

			if(eventName != null)
				key ^= eventName.GetHashCode();
			if(eventType != null)
				key ^= eventType.GetHashCode();

			return key;
		}
		
        /// <summary>
        /// Compares ServiceID objects.
        /// </summary>
        public sealed class Equality : IEqualityComparer<ServiceID> {
			/// <summary>
			/// Provides a default comparer to use with a system collections.
			/// </summary>
			public readonly static Equality Default = new Equality();

			/// <summary>
			/// Strings compare by value and types by reference.
			/// </summary>
			public bool Equals(ServiceID x, ServiceID y) {
				return x.name == y.name && x.type == y.type;
			}

			/// <summary>
			/// XOR of the two hashes, where a missing part adds nothing. So ServiceID("a") hashes
			/// the same as "a".GetHashCode().
			/// </summary>
			public int GetHashCode(ServiceID x) {
				var key = 0;

				if(x.name != null)
					key ^= x.name.GetHashCode();
				if(x.type != null)
					key ^= x.type.GetHashCode();

				return key;
			}
		}

        public bool Equals(ServiceID x) {
			return name == x.name && type == x.type;
		}
		
        public override bool Equals (object x) {
			return x is ServiceID && Equals((ServiceID)x);
		}
		
        /// <summary>
        /// Must stay in step with Equality.GetHashCode and GetKey.
        /// </summary>
        public override int GetHashCode () {
			var key = 0;

			if(name != null)
				key ^= name.GetHashCode();
			if(type != null)
				key ^= type.GetHashCode();

			return key;
		}

        /// <summary>
        /// Example: name "main" with a type named Audio gives "main&lt;Audio&gt;".
        /// </summary>
        public override string ToString() {
			if(name == null && type == null)
				return "(null)";
			if(type == null)
				return name;
			if(name == null)
				return type.Name;

			return name + "<" + type.Name + ">";
		}
		
        /// <summary>
        /// Allows implicit conversion of <see cref="ServiceID"/> to an int.
        /// </summary>
        public static implicit operator int(ServiceID value) {
			// Distinct keys can share a hash, so this int is not a unique id.
			return value.GetHashCode();
		}

        /// <summary>
        /// Implicitly converts <see cref="ServiceID"/> into a string.
        /// </summary>
		public static implicit operator string(ServiceID value) {
			// Drops the type, so two keys that differ only by type convert to the same string.
			return value.name;
		}

        /// <summary>
        /// Implicitly converts string into event key.
        /// </summary>
		public static implicit operator ServiceID(string name) {
			return new ServiceID(name);
		}

        /// <summary>
        /// Implicitly converts type into event key.
        /// </summary>
		public static implicit operator ServiceID(Type eventType) {
			return new ServiceID(eventType);
		}
	}
}
