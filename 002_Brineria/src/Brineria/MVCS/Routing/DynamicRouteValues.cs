/*
 * Presents a writable route store as read-only and resolves values stored as Func<PackValue> when
 * they are read. The Set overload that takes a delegate stores the delegate itself inside a
 * PackValue. Get, the indexer and CopyValuesTo then call it on every read. The inner store is
 * created at construction and released by Dispose.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	public class DynamicRouteValues : IRouteValuesReadOnly, IDisposable
	{
		protected IRouteValues routeValues;
		
		public DynamicRouteValues()
		{
			routeValues = RouteValuesFactory.Create();
		}
		
		public int Count
		{
			get { return routeValues.Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public IEnumerable<RouteKey> Keys
		{
			get { return routeValues.Keys; }
		}

		public PackValue this[RouteKey key]
		{
			get
			{
				PackValue value;
				Get(key, out value);
				return value;
			}
		}

		public bool Has(RouteKey key)
		{
			return routeValues.Has(key);
		}

		public bool Get(RouteKey key, out PackValue value)
		{
			if (!routeValues.Get(key, out value))
			{
				return false;
			}
			
			Transform(ref value);
			return true;
		}

		public void Set(RouteKey key, PackValue value, bool overwrite = true)
		{
			routeValues.Set(key, value, overwrite);
		}
		
		public void Set(RouteKey key, Func<PackValue> value, bool overwrite = true)
		{
			// The delegate becomes the PackValue's reference, which is how Transform recognizes
			// it. It runs again on each read, so its result is not cached.
			routeValues.Set(key, new PackValue((object) value), overwrite);
		}

		public void CopyTo(IRouteValues other, RouteValuesCopyPolicy policy)
		{
			
		}

		public void CopyKeysTo(RouteKey[] buffer, int offset)
		{
			routeValues.CopyKeysTo(buffer, offset);
		}

		public void CopyValuesTo(PackValue[] buffer, int offset)
		{
			int count = routeValues.Count;
			if (count < 1)
			{
				return;
			}
			
			routeValues.CopyValuesTo(buffer, offset);
			// This walks from offset up to offset plus count and replaces each copied delegate
			// with its result. For example, with offset 2 and count 3 it transforms buffer[2],
			// buffer[3] and buffer[4].
			for (int i = offset + count; offset < i; offset++)
			{
				Transform(ref buffer[offset]);
			}
		}

		public void Dispose()
		{
			if (routeValues != null) routeValues.Dispose();
			routeValues = null;
		}

		/// <summary>
		/// Returns the delegate's result without changing the stored value. The ref overload below
		/// replaces the value in place instead.
		/// </summary>
		protected PackValue Transform(PackValue value)
		{
			Func<PackValue> func = value.reference as Func<PackValue>;
			if (func != null) return func();
			return value;
		}
		
		protected void Transform(ref PackValue value)
		{
			Func<PackValue> func = value.reference as Func<PackValue>;
			if (func != null) value = func();
		}
	}
}
