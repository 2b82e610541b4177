/*
 * A route store that creates its backing RouteValuesList only on the first write that stores
 * something. Until then, Count is 0, Keys is empty, Has and Get return false, and the indexer
 * returns a default PackValue. Removals and copies do nothing in that state. Writing an empty
 * PackValue through Set or the indexer removes the key instead of storing it. Dispose releases the
 * backing list and sets it back to null, so a later write allocates a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	public class HybridRouteValues : IRouteValues, IDisposable
	{
		/// <summary>
		/// This is null until a storing write happens, so every member checks it before delegating.
		/// </summary>
		protected IRouteValues proxy;
		
		public HybridRouteValues()
		{
			
		}

		public int Count
		{
			get
			{
				if (proxy == null)
				{
					return 0;
				}
				return proxy.Count;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public IEnumerable<RouteKey> Keys
		{
			get { return proxy != null ? proxy.Keys : Enumerable.Empty<RouteKey>(); }
		}
		
		public PackValue this[RouteKey key]
		{
			get { return proxy != null ? proxy[key] : new PackValue(); }
			set
			{
				// An empty value means removal, and it never allocates the backing list.
				if (value.IsEmpty)
				{
					if (proxy != null) proxy.Remove(key);
					return;
				}
				
				if (proxy == null) proxy = new RouteValuesList();
				proxy[key] = value;
			}
		}

		public bool Has(RouteKey key)
		{
			return proxy != null && proxy.Has(key);
		}

		public bool Get(RouteKey key, out PackValue value)
		{
			if (proxy == null)
			{
				value = new PackValue();
				return false;
			}

			return proxy.Get(key, out value);
		}
		
		public void Set(RouteKey key, PackValue value, bool overwrite)
		{
			if (value.IsEmpty)
			{
				if (proxy != null) proxy.Remove(key);
				return;
			}
				
			if (proxy == null) proxy = new RouteValuesList();
			proxy.Set(key, value, overwrite);
		}

		public bool Remove(RouteKey key)
		{
			return proxy != null && proxy.Remove(key);
		}

		public void Replace(RouteKey[] keys, PackValue[] values, int offset, int count)
		{
			// Replace allocates the list even when count is zero, unlike Set with an empty value.
			if (proxy == null) proxy = new RouteValuesList();
			proxy.Replace(keys, values, offset, count);
		}

		public void CopyTo(IRouteValues other, RouteValuesCopyPolicy policy)
		{
			if (proxy != null) proxy.CopyTo(other, policy);
		}

		public void CopyKeysTo(RouteKey[] buffer, int offset)
		{
			if (proxy != null) proxy.CopyKeysTo(buffer, offset);
		}

		public void CopyValuesTo(PackValue[] buffer, int offset)
		{
			if (proxy != null) proxy.CopyValuesTo(buffer, offset);
		}
		
		public void TrimExcess()
		{
			if (proxy != null) proxy.TrimExcess();
		}

		public void Clear()
		{
			// Clear keeps the backing list allocated, whereas Dispose drops it.
			if (proxy != null) proxy.Clear();
		}

		public void Dispose()
		{
			if (proxy != null) proxy.Dispose();
			proxy = null;
		}
	}
}
