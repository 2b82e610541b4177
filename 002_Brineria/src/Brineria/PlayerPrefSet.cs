namespace Brineria
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using BRARIMEX.IO;
	using BRARIMEX.Serialization;
	using BRARIMEX.Runtime.Serialization;

	/// <summary>A player preference unique items list.</summary>
	public class PlayerPrefSet<T> : PlayerPref<ICollection<T>>
	{
		/// <summary>Initializes a new instance of the <see cref="PlayerPrefSet{T}" /> class.</summary>
		public PlayerPrefSet(string key) : base(key)
		{
		}

		/// <summary>
		/// Poor cached being <see cref="ISet{T}"/> of string. May be replaced by a more well designed solution.
		/// </summary>
		protected HashSet<T> cache;
		/// <summary>Item separator in store platform, by unary syntax.</summary>
		public char separator = ';';

		/// <summary>
		/// Writes the items into format are provided by <see cref="MemoryWriter.Write(char)"/>.
		/// Before write, a unique filter applied by <see cref="IEqualityComparer{T}.GetHashCode"/> and
		/// <see cref="IEqualityComparer{T}.Equals(T,T)"/> by default, do not ducplicated the write with same items.
		/// </summary>
		/// <param name="items">A <see cref="ICollection{T}"/> instance with 0 or more items.</param>
		/// <returns>A <see cref="PackValue"/> string if items available, otherwise <see cref="PackValue.Empty"/>.</returns>
		protected override PackValue Serialize(ICollection<T> items)
		{
			if(items == null || items.Count < 1)
			{
				return PackValue.Empty;
			}
			// The reused set removes duplicates before writing, e.g. {a,a,b} is stored as "a;b";
			// the order follows set enumeration, not the input order.
			if (this.cache != null) { if (!ReferenceEquals(items, this.cache)) { this.cache.Clear(); } }
			else { this.cache = new HashSet<T>(); }

			if (!ReferenceEquals(items, this.cache)) { this.cache.UnionWith(items); }
			// This check follows the earlier count check and covers a collection that yields no
			// items despite a non-zero count.
			if(this.cache.Count < 1)
			{
				return PackValue.Empty;
			}
			using(var array = DynamicArray<T>.Get())
			{
				array.AddRange(this.cache);
				// This resolves to the IList overload below, because the pooled array is passed as
				// an IList, not as an ICollection.
				return this.Serialize(array);
			}
		}

		/// <summary>Writes the items into format are provided by <see cref="MemoryWriter.Write(char)"/>.</summary>
		/// <param name="items">A <see cref="IList{T}"/> instance with 0 or more items.</param>
		/// <returns>A <see cref="PackValue"/> string if items available, otherwise <see cref="PackValue.Empty"/>.</returns>
		protected PackValue Serialize(IList<T> items)
		{
			if (items == null || items.Count < 1)
			{
				return PackValue.Empty;
			}
			using (var writer = MemoryWriter.Get())
			{
				writer.Write(items[0]);
				for (int i = 1, C = items.Count; i < C; i++)
				{
					writer.Write(this.separator);
					writer.Write(items[i]);
				}
				return writer.ToString();
			}
		}

		/// <summary>
		/// Parse <see cref="PackValue.AsText()"/> via
		/// <see cref="TextPieceConstructor.Csv(ICollection{TextPiece})"/>
		/// and calling <see cref="TextPiece.As{T}(T)"/>.
		/// </summary>
		/// <param name="value">You may assume is a formatted string in valid form.</param>
		protected override ICollection<T> Deserialize(PackValue value)
		{
			// The same set object is reused and cleared on every read and on every write, so a
			// collection returned earlier can change afterwards.
			if (this.cache != null) { this.cache.Clear(); }
			using (var pool = DynamicArray<TextPiece>.Get())
			{
				var text = (TextPiece)value.AsText();
				text.ParseCSV(this.separator, pool);
				// Text with no pieces yields null, not an empty set.
				if (pool.size < 1) { return null; }
				if (this.cache == null) { this.cache = new HashSet<T>(); }
				for (var i = 0; i < pool.size; i++)
				{
					value = pool.array[i].ToString();
					T item;
					if (value.As(out item))
					{
						this.cache.Add(item);
					}
					else
					{
						// One unparsable piece fails the whole read.
						throw new InvalidCastException("Unable to cast text to provided type: " + typeof(T));
					}
				}
			}
			return this.cache;
		}
		/// <summary>
		/// Cache a <see cref="PlayerPrefSet{T}"/>, only when a <see cref="PlayerPrefSet{T}"/> for
		/// the given <see cref="key"/> is not exist.
		/// </summary>
		/// <remarks>Otherwise, the existing <see cref="PlayerPrefSet{T}"/> value return.</remarks>
		/// <seealso cref="PlayerPrefCache"/>
		public static implicit operator PlayerPrefSet<T>(string key)
		{
			object occupant;
			var c = PlayerPrefCache.Default;
			if (c.GetOfType(key, typeof(PlayerPrefSet<T>), out occupant))
			{
				return (PlayerPrefSet<T>)occupant;
			}
			var instance = new PlayerPrefSet<T>(key);
			c.Occupy(key, instance);
			return instance;
		}
	}
}
