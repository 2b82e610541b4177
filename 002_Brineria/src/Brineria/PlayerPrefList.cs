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

	/// <summary>A player preference items list.</summary>
	public class PlayerPrefList<T> : PlayerPref<IList<T>>
	{
		/// <summary>Initializes a new instance of the <see cref="PlayerPrefList{T}" /> class.</summary>
		public PlayerPrefList(string key) : base(key)
		{
		}

		/// <summary>
		/// Poor cached being <see cref="IList{T}"/> of string. May be replaced by a more well designed solution.
		/// </summary>
		protected DynamicArray<T> cache;
		/// <summary>Item separator in store platform, by unary syntax.</summary>
		public char separator = ';';

		/// <summary>Writes the items into format are provided by <see cref="MemoryWriter.Write(char)"/>.</summary>
		/// <param name="items">A <see cref="IList{T}"/> instance with 0 or more items.</param>
		/// <returns>A <see cref="PackValue"/> string if items available, otherwise <see cref="PackValue.Empty"/>.</returns>
		protected override PackValue Serialize(IList<T> items)
		{
			// Null and empty lists both give an empty value, which makes SetValue delete the key.
			if(items == null || items.Count < 1)
			{
				return PackValue.Empty;
			}
			using (var writer = MemoryWriter.Get())
			{
				// Items are joined with the separator and no escaping, e.g. [1,2,3] is stored as
				// "1;2;3"; an item text holding the separator splits into extra items when read
				// back.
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
		protected override IList<T> Deserialize(PackValue value)
		{
			// The same list object is reused and cleared on every read, so a list returned earlier
			// changes when the value is deserialized again.
			if (this.cache != null) { this.cache.Clear(); }
			using (var pool = DynamicArray<TextPiece>.Get())
			{
				var text = (TextPiece)value.AsText();
				text.ParseCSV(this.separator, pool);
				// Text with no pieces yields null, not an empty list.
				if (pool.size < 1) { return null; }
				if (this.cache == null) { this.cache = new DynamicArray<T>(); }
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
						// One unparsable piece fails the whole read; PreCache catches this, while
						// GetValue lets it propagate.
						throw new InvalidCastException("Unable to cast text to provided type: " + typeof(T));
					}
				}
			}
			return this.cache;
		}
		/// <summary>
		/// Cache a <see cref="PlayerPrefList{T}"/>, only when a <see cref="PlayerPrefList{T}"/> for
		/// the given <see cref="key"/> is not exist.
		/// </summary>
		/// <remarks>Otherwise, the existing <see cref="PlayerPrefList{T}"/> value return.</remarks>
		/// <seealso cref="PlayerPrefCache"/>
		public static implicit operator PlayerPrefList<T>(string key)
		{
			object occupant;
			var c = PlayerPrefCache.Default;
			if (c.GetOfType(key, typeof(PlayerPrefList<T>), out occupant))
			{
				return (PlayerPrefList<T>)occupant;
			}
			var instance = new PlayerPrefList<T>(key);
			c.Occupy(key, instance);
			return instance;
		}
	}
}
