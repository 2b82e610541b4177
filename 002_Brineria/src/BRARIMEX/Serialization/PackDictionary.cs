/*
 * A dictionary from PackKey to PackValue that acts as a pack object, with a static pool of
 * reusable instances. Get hands out a pooled instance or a new pooled subclass. Dispose on that
 * subclass frees every value, clears the dictionary and pushes it back. Keys returns the
 * dictionary itself, whose PackKey enumeration goes through a pooled key enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public class PackDictionary : Dictionary<PackKey, PackValue>, IDisposable, IEnumerable<PackKey>, IEnumerable, IPackInfo, IPackObject, IPackReadOnly, IPackWriteOnly
	{
		public PackDictionary() : base(PackKey.Equality.Default) { }

		public PackDictionary(int capacity) : base(capacity, PackKey.Equality.Default) { }

		IEnumerator<PackKey> IEnumerable<PackKey>.GetEnumerator()
		{
			return KeyEnumerator.Get(this);
		}

		#region Static API

		/// <summary>
		/// Holds only PackDictionaryOfCache instances, which Get casts back.
		/// </summary>
		private static readonly Stack cache = new Stack();

		public static PackDictionary Get()
		{
			if (cache.Count < 1) return new PackDictionaryOfCache();
			var result = ((PackDictionaryOfCache)cache.Pop());
			result.inCache = false;
			return result;
		}

		#endregion

		#region IPackInfo & IPackObject implementation

		public new IEnumerable<PackKey> Keys
		{
			get { return this; }
		}

		public new PackValue this[PackKey key]
		{
			get
			{
				PackValue value;
				// A missing key returns a default PackValue instead of throwing like the base
				// indexer.
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		/// <summary>
		/// Appends to keys without clearing the list first.
		/// </summary>
		public void CopyKeysTo(IList<PackKey> keys)
		{
			var enumerator = GetEnumerator();
			while (enumerator.MoveNext())
				keys.Add(enumerator.Current.Key);
		}

		public void CopyKeysTo(PackKey[] keys, int offset)
		{
			base.Keys.CopyTo(keys, offset);
		}

		public void Write(PackKey key, PackValue value, bool overwrite)
		{
			// Writing an empty value removes the key, even when overwrite is false.
			if (value.IsEmpty)
			{
				Remove(key);
				return;
			}

			if (!overwrite && ContainsKey(key)) throw new ArgumentException("Value with same key already exist! Key: " + (string)key);
			this[key] = value;
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// Frees each value before clearing. On a plain PackDictionary this does not return the
		/// instance to the pool.
		/// </summary>
		public virtual void Dispose()
		{
			var enumerator = GetEnumerator();
			while (enumerator.MoveNext())
				enumerator.Current.Value.Free();
			Clear();
		}

		#endregion

		#region Nested types

		private sealed class KeyEnumerator : IDisposable, IEnumerator, IEnumerator<PackKey>
		{
			/// <summary>
			/// 0 means not started, 1 running, and 255 disposed and back in the pool.
			/// </summary>
			private byte _state;
			private PackDictionary _pack;
			private Enumerator _enumerator;

			public KeyEnumerator() { }

			private static readonly Stack cache = new Stack();

			object IEnumerator.Current { get { return _enumerator.Current.Key; } }

			public static KeyEnumerator Get(PackDictionary pack)
			{
				KeyEnumerator enumerator;
				if (cache.Count > 0) enumerator = ((KeyEnumerator)cache.Pop());
				else enumerator = new KeyEnumerator();
				enumerator._pack = pack;
				enumerator._state = 0;
				return enumerator;
			}

			public PackKey Current
			{
				get { return _enumerator.Current.Key; }
			}

			public bool MoveNext()
			{
				switch (_state)
				{
					case 255: throw new InvalidOperationException();
					// The dictionary enumerator is taken on the first MoveNext, not in Get.
					case 0: _state = 1; _enumerator = _pack.GetEnumerator(); break;
				}
				return _enumerator.MoveNext();
			}

			public void Reset()
			{
				switch (_state)
				{
					case 255: throw new InvalidProgramException();
				}
				_state = 0;
				_enumerator = default(Enumerator);
			}

			public void Dispose()
			{
				_pack = null;
				switch (_state)
				{
					// A second Dispose returns here, so the enumerator is not pushed twice.
					case 255: return;
				}
				Reset();
				_state = 255;
				cache.Push(this);
			}
		}

		private sealed class PackDictionaryOfCache : PackDictionary
		{
			public bool inCache;

			public PackDictionaryOfCache() { }

			public PackDictionaryOfCache(int capacity) : base(capacity) { }

			public override void Dispose()
			{
				base.Dispose();
				// inCache stops a repeated Dispose from pushing the same instance twice, and Get
				// clears it on reuse.
				if (inCache) return;
				PackDictionary.cache.Push(this);
				inCache = true;
			}
		}

		#endregion
	}
}
