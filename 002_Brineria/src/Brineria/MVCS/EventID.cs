/*
 * Identifies an event by an optional Type and an optional name. It caches their hash codes in
 * typeKey and nameKey and keeps a meta byte whose bit 0 marks names containing '/'. Equality
 * compares the cached keys before the Type and name themselves, and the nested Equality comparer
 * applies the same rules for hashed collections. Implicit conversions let a string or a Type stand
 * in for an EventID, and ToString prints forms such as <Type>:name.
 */
using System;
using System.Collections.Generic;

namespace Brineria.MVCS
{
	public struct EventID : IEquatable<EventID>
	{
		/// <summary>
		/// Indicates whether the event is routable.
		/// <para>Indicates whether the name contains symbol '/'.</para>
		/// </summary>
		public const int IS_ROUTE_BIT = 0;
        /// <summary>
        /// typeKey and nameKey normally hold the hashes of type and name, but the constructors that
        /// take them explicitly accept any value. Equals compares the keys first, so two IDs with
        /// the same type and name but different keys are unequal.
        /// </summary>
        public readonly int typeKey;
        public readonly int nameKey;
        public readonly Type type;
        public readonly string name;
        public readonly byte meta;

		public EventID(Type type)
		{
			this.type = type;
			this.typeKey = type != null ? type.GetHashCode() : 0;
			this.name = null;
			this.nameKey = 0;
			this.meta = GetMeta(type, null);
		}

		public EventID(Type type, int typeKey)
		{
			this.type = type;
			this.typeKey = typeKey;
			this.name = null;
			this.nameKey = 0;
			this.meta = GetMeta(type, null);
		}

		public EventID(string name)
		{
			this.type = null;
			this.typeKey = 0;
			this.name = name;
			this.nameKey = name != null ? name.GetHashCode() : 0;
			this.meta = GetMeta(null, name);
		}

		public EventID(string name, int nameKey)
		{
			this.type = null;
			this.typeKey = 0;
			this.name = name;
			this.nameKey = nameKey;
			this.meta = GetMeta(null, name);
		}

		public EventID(Type type, string name)
		{
			this.type = type;
			this.typeKey = type != null ? type.GetHashCode() : 0;
			this.name = name;
			this.nameKey = name != null ? name.GetHashCode() : 0;
			this.meta = GetMeta(type, name);
		}

		public EventID(Type type, string name, int typeKey, int nameKey)
		{
			this.type = type;
			this.typeKey = typeKey;
			this.name = name;
			this.nameKey = nameKey;
			this.meta = GetMeta(type, name);
		}

		public EventID(Type type, string name, int typeKey, int nameKey, byte meta)
		{
			this.type = type;
			this.typeKey = typeKey;
			this.name = name;
			this.nameKey = nameKey;
			this.meta = meta;
		}

        /// <summary>
        /// For example, "ui/open" gives meta 1, so IsRoute is true, while "open", "" and null give
        /// 0. The type argument does not affect the result.
        /// </summary>
        private static byte GetMeta(Type type, string name)
        {
            byte result = 0;
            if (name != null && name.IndexOf('/', 0, name.Length) >= 0) result |= 1 /*IS_ROUTE_BIT*/;
            return result;
        }

		/// <summary>
		/// IsEmpty looks only at type and name, not at the keys or meta.
		/// </summary>
		public bool IsEmpty => type == null && name == null;

        public bool IsRoute => (meta & 1 /*IS_ROUTE_BIT*/) != 0;

		public EventID WithType(Type value)
		{
		    // meta is carried over unchanged, which stays correct because meta depends only on the
		    // name and the name is kept.
		    return new EventID(value, name, value != null ? value.GetHashCode() : 0, nameKey, meta);
		}

		public EventID WithName(string value)
		{
		    // The four-argument constructor recomputes meta from the new name, so the route bit
		    // follows it.
		    return new EventID(type, value, typeKey, value != null ? value.GetHashCode() : 0);
		}

		public bool Equals(EventID x)
		{
			if (typeKey != x.typeKey) return false;
			if (nameKey != x.nameKey) return false;
			if (type != x.type) return false;
			if (name != x.name) return false;
			return true;
		}

		public override bool Equals(object o)
		{
			if (!(o is EventID)) return false;

			EventID x = (EventID)o;

			if (typeKey != x.typeKey) return false;
			if (nameKey != x.nameKey) return false;
			if (type != x.type) return false;
			if (name != x.name) return false;
			return true;
		}

		/// <summary>
		/// For example, a type-only ID with typeKey 7 hashes to 7 * (31 + 0) = 217. With no type,
		/// the product is 0 whatever the name.
		/// </summary>
		public override int GetHashCode()
		{
			return typeKey * (31 + nameKey);
		}

		public override string ToString()
		{
			var b = BRARIMEX.IO.TextArrayWriter.Create();

            if (type != null)
            {
                b.Write('<');
                b.Write(type.Name);
                b.Write('>');
            }

			if (name != null)
			{
				if (type != null) b.Write(':');
				b.Write(name);
			}

			return b.AsText(true);
		}

		/// <summary>
		/// This drops the type, so a type-only ID converts to null.
		/// </summary>
		public static implicit operator string(EventID eventID)
		{
			return eventID.name;
		}

		public static implicit operator EventID(string name)
		{
			return new EventID(name);
		}

        public static implicit operator EventID(Type eventType)
        {
            return new EventID(eventType);
        }

		public sealed class Equality : IEqualityComparer<EventID>
		{
			public Equality() { }

			public static readonly Equality Default = new Equality();

			public bool Equals(EventID x, EventID y)
			{
				if (x.typeKey != y.typeKey) return false;
				if (x.nameKey != y.nameKey) return false;
				if (x.type != y.type) return false;
				if (x.name != y.name) return false;
				return true;
			}

			public int GetHashCode(EventID x)
			{
				return x.typeKey * (31 + x.nameKey);
			}
		}
	}
}
