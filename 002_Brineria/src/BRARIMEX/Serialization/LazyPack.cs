/*
 * Wraps a pack object that is created through PackFactory only on the first write, so an unused
 * LazyPack allocates nothing. Reads, counts, removals and key copies on an empty wrapper return
 * defaults, zero, false or nothing, without creating the proxy. Dispose disposes the proxy and
 * drops it, so a later write creates a new one.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	/// <summary>
	/// Because this is a struct, a copy taken before the first write keeps a null proxy even after
	/// another copy creates one.
	/// </summary>
	public struct LazyPack : IDisposable, IPackInfo, IPackObject, IPackReadOnly, IPackWriteOnly
	{
		private IPackObject _proxy;

		public LazyPack(IPackObject proxy)
		{
			_proxy = proxy;
		}

		public IPackObject Proxy
		{
			get { return _proxy; }
		}

		public IPackObject LazyProxy
		{
			get
			{
				if (_proxy != null) return _proxy;
				_proxy = PackFactory.Create();
				return _proxy;
			}
		}

		#region IPackInfo implementation

		public int Count
		{
			get { return _proxy != null ? _proxy.Count : 0; }
		}

		public IEnumerable<PackKey> Keys
		{
			get { return _proxy != null ? _proxy.Keys : PackEmptyEnumerable.Default; }
		}

		public PackValue this[PackKey key]
		{
			get
			{
				var result = new PackValue();
				// A missing key, or a missing proxy, yields a default PackValue.
				if (_proxy != null) _proxy.TryGetValue(key, out result);
				return result;
			}
			set { LazyProxy[key] = value; }
		}

		public bool ContainsKey(PackKey key)
		{
			return _proxy != null && _proxy.ContainsKey(key);
		}

		public bool TryGetValue(PackKey key, out PackValue value)
		{
			if (_proxy != null) return _proxy.TryGetValue(key, out value);
			value = new PackValue();
			return false;
		}

		#endregion

		#region Old Pack API

		public bool Has(PackKey key)
		{
			return _proxy != null && _proxy.ContainsKey(key);
		}

		public bool Get(PackKey key, out PackValue value)
		{
			if (_proxy != null) return _proxy.TryGetValue(key, out value);
			value = new PackValue();
			return false;
		}

		public void Set(PackKey key, object value)
		{
			// A null value is stored as default(PackValue).
			LazyProxy.Write(key, value != null ? new PackValue(value) : default(PackValue), true);
		}

		#endregion

		public void CopyKeysTo(IList<PackKey> keys)
		{
			if (_proxy != null) _proxy.CopyKeysTo(keys);
		}

		public void CopyKeysTo(PackKey[] keys, int offset)
		{
			if (_proxy != null) _proxy.CopyKeysTo(keys, offset);
		}

		public void Write(PackKey key, PackValue value, bool overwrite)
		{
			// With overwrite false, an existing key throws. When there is no proxy yet, there is
			// nothing to collide with.
			if (!overwrite && _proxy != null && _proxy.ContainsKey(key)) throw new ArgumentException("Value with same key already exist! Key: " + (string)key);
			LazyProxy[key] = value;
		}

		public bool Remove(PackKey key)
		{
			return _proxy != null && _proxy.Remove(key);
		}

		public void Clear()
		{
			if (_proxy != null) _proxy.Clear();
		}

		public override string ToString()
		{
			return _proxy != null ? _proxy.ToString() : "(empty)";
		}

		public void Dispose()
		{
			if (_proxy != null) _proxy.Dispose();
			_proxy = null;
		}
	}
}
