/*
 * Holds a set of Tag values in a DynamicArray that is created only on the first add. Lookups by
 * Tag compare identity hashes, and lookups by string compare names with ordinal ignore-case. Every
 * add goes through SubmitUnique, which scans the whole list and appends only when no match exists.
 * Parse, the AddRange overloads, the + operators and the implicit conversions build or extend a
 * set, and a null left operand makes them create a new instance. Enumeration uses the struct
 * Enumerator, or the interface enumerators, which return an empty enumerator when there is no
 * storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brineria
{

	public class ObjectWithTags : IEnumerable, ICloneable, IEnumerable<Tag>, IObjectWithTags, ICloneable<ObjectWithTags>, BRARIMEX.ICanCopy<ObjectWithTags>
	{
		#region SERIALIZED
		/// <summary>
		/// Used by the string overloads of Remove, Contains, AnyStartsWith, StartsWith and
		/// SubmitUnique.
		/// </summary>
		private const StringComparison CompareType = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Null until first needed, so every reader checks it for null. The tag count is `size`,
		/// not the array length.
		/// </summary>
		protected BRARIMEX.Collections.DynamicArray<Tag> collection;
		
		#endregion

		object ICloneable.Clone()
		{
			return Clone();
		}
		
		IEnumerator<Tag> IEnumerable<Tag>.GetEnumerator()
		{
			// When storage is null or empty, this returns a default empty enumerator and never
			// touches the collection.
			if (collection == null || collection.size < 1) return default(BRARIMEX.Collections.EmptyEnumerator<Tag>);
			return ((IEnumerable<Tag>)collection).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (collection == null || collection.size < 1) return default(BRARIMEX.Collections.EmptyEnumerator<Tag>);
			return ((IEnumerable)collection).GetEnumerator();
		}
		
		/// <summary>
		/// Returns null for null or empty text, and also when splitting yields no pieces. Otherwise
		/// each piece becomes one Tag with no duplicate check, so "a,A" with ',' gives two tags
		/// that share one identity.
		/// </summary>
		public static ObjectWithTags Parse(string text, char separator)
		{
			ObjectWithTags result = null;
			if (string.IsNullOrEmpty(text)) return null;
			
			// The buffer is borrowed from a pool and given back below, before the only return that
			// follows.
			BRARIMEX.Collections.DynamicArray<string> source = BRARIMEX.Collections.DynamicArray<string>.Lazy.Get();
			BRARIMEX.TextUtils.Split(text, separator, source);
			
			if (source.size > 0)
			{
				result = new ObjectWithTags();
				// `size` is set up front because the loop writes array slots by index instead of
				// calling Add.
				result.collection = new BRARIMEX.Collections.DynamicArray<Tag>(source.size) { size = source.size };
				for (int i = 0, n = source.size; i < n; ++i)
					result.collection.array[i] = new Tag(source[i]);
			}
			
			BRARIMEX.Collections.DynamicArray<string>.Lazy.Return(source);
			return result;
		}
		
		private static readonly ObjectWithTags Empty = new ObjectWithTags();
		
		/// <summary>
		/// Creates the storage on first access, so callers can add to it without checking for null.
		/// </summary>
		protected BRARIMEX.Collections.DynamicArray<Tag> LazyCollection
		{
			get { return collection ?? (collection = new BRARIMEX.Collections.DynamicArray<Tag>()); }
		}
		
		public int Count
		{
			get { return collection == null ? 0 : collection.size; }
		}
		
		/// <summary>
		/// Add drops duplicates silently. Submit does the same but returns whether the tag was
		/// added.
		/// </summary>
		public void Add(Tag value)
		{
			SubmitUnique(value);
		}
		public void Add(string name)
		{
			SubmitUnique(new Tag(name));
		}
		public bool Submit(Tag value)
		{
			return SubmitUnique(value);
		}
		public bool Submit(string name)
		{
			return SubmitUnique(new Tag(name));
		}
		
		/// <summary>
		/// The first loop adds the first tag with a nonzero identity and stops. The second loop
		/// then skips tags with a null or empty name. Trace for ["", "a", "b"]: index 0 is skipped,
		/// "a" is added at index 1, i becomes 2, and "b" is added. If nothing is found, i ends at
		/// n+1 and the second loop does not run.
		/// </summary>
		public void AddRange(Tag[] tags)
		{
			Tag item;
			int i=0, n=tags.Length;
			for (; i < n; ++i)
			{
				item = tags[i];
				if (item.identity == 0) continue;
				SubmitUnique(tags[i]);
				break;
			}

			++i;
			for (; i < n; ++i)
			{
				item = tags[i];
				if (string.IsNullOrEmpty((string)item)) continue;
				SubmitUnique(item);
			}
		}
		/// <summary>
		/// Follows the same two-loop pattern, but both loops skip null or empty names.
		/// </summary>
		public void AddRange(string[] names)
		{
			string name;
			int i=0, n=names.Length;
			for (; i < n; ++i)
			{
				name = names[i];
				if (string.IsNullOrEmpty(name)) continue;
				SubmitUnique(name);
				break;
			}

			++i;
			for (; i < n; ++i)
			{
				name = names[i];
				if (string.IsNullOrEmpty(name)) continue;
				SubmitUnique(name);
			}
		}
		public void AddRange(IList<string> names)
		{
			string name;
			int i=0, n=names.Count;
			for (; i < n; ++i)
			{
				name = names[i];
				if (string.IsNullOrEmpty(name)) continue;
				SubmitUnique(name);
				break;
			}

			++i;
			for (; i < n; ++i)
			{
				name = names[i];
				if (string.IsNullOrEmpty(name)) continue;
				SubmitUnique(name);
			}
		}
		
		/// <summary>
		/// Removes only the first entry with a matching identity. It returns right after RemoveAt,
		/// so the index shift caused by the removal never affects the loop.
		/// </summary>
		public bool Remove(Tag value)
		{
			if (collection == null) return false;
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (value.identity != collection.array[i].identity) continue;
				collection.RemoveAt(i);
				return true;
			}
			return false;
		}
		public bool Remove(string name)
		{
			if (collection == null) return false;
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (!string.Equals(name, collection.array[i].name, CompareType)) continue;
				collection.RemoveAt(i);
				return true;
			}
			return false;
		}
		
		public bool Contains(Tag value)
		{
			if (collection == null) return false;
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (value.identity != collection.array[i].identity) continue;
				return true;
			}
			return false;
		}
		public bool Contains(string name)
		{
			if (collection == null) return false;
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (!string.Equals(name, collection.array[i].name, CompareType)) continue;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Prefix tests ignore case. StartsWith returns the first match in insertion order, or
		/// default(Tag) (null name, identity 0) when nothing matches.
		/// </summary>
		public bool AnyStartsWith(string value)
		{
			if (collection == null) return false;
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (!collection.array[i].name.StartsWith(value, CompareType)) continue;
				return true;
			}
			return false;
		}
		public Tag StartsWith(string value)
		{
			if (collection == null) return default(Tag);
			for (int i = 0, n = collection.size; i < n; ++i)
			{
				if (!collection.array[i].name.StartsWith(value, CompareType)) continue;
				return collection.array[i];
			}
			return default(Tag);
		}
		
		/// <summary>
		/// With no storage, every buffer entry is copied as given, empty strings and repeats
		/// included. Otherwise empty strings are skipped and each name is compared case-sensitively
		/// only against the tags that existed before the call, because `count` is taken first.
		/// Existing {"a"} with buffer ["a","b","b"] therefore adds "b" twice.
		/// </summary>
		public void UnionWith(BRARIMEX.Collections.DynamicArray<string> buffer)
		{
			if (collection == null)
			{
				collection = new BRARIMEX.Collections.DynamicArray<Tag>(buffer.size) { size = buffer.size };
				
				for (int i = 0, n = buffer.size; i < n; ++i)
					collection.array[i] = new Tag(buffer.array[i]);
				return;
			}

			int count = collection.size;
			
			for (int i = 0, n = buffer.size; i < n; ++i)
			{
				string text = buffer.array[i];
				if (string.IsNullOrEmpty(text)) continue;

				bool free = true;
				for (int j = 0; j < count && free; ++j)
					free = !string.Equals(text, (string)collection.array[j]);
				
				if (free) collection.Add(new Tag(text));
			}
		}

		/// <summary>
		/// An empty set is a subset of anything, including null. The size check returns false early
		/// when this set has more tags than `other` reports.
		/// </summary>
		public bool IsSubsetOf(IObjectWithTags other)
		{
			if (collection == null || collection.size < 1) return true;
			if (other == null || collection.size > other.Count) return false;

			for (int i = 0, n = collection.size; i < n; ++i)
				if (!other.Contains(collection.array[i])) return false;

			return true;
		}
		
		/// <summary>
		/// Returns false whenever either side is null or empty.
		/// </summary>
		public bool Overlaps(IObjectWithTags other)
		{
			if (collection == null || collection.size < 1) return false;
			if (other == null || other.Count < 1) return false;
			
			for (int i = 0, n = collection.size; i < n; ++i)
				if (other.Contains(collection.array[i])) return true;
			
			return false;
		}
		
		/// <summary>
		/// Keeps the allocated storage and only empties it.
		/// </summary>
		public void Clear()
		{
			if (collection == null) return;
			collection.Clear();
		}

		/// <summary>
		/// A null `other` throws NullReferenceException. When storage exists, each incoming tag is
		/// merged unless its identity is already present. When there is no storage, the other set's
		/// entries are bulk-copied into new storage of the same size.
		/// </summary>
		public void Copy(ObjectWithTags other)
		{
			if (other.collection == null) return;
			if (other.collection.size < 1) return;

			if (collection != null)
			{
				for (int i = 0, n = other.collection.size; i < n; ++i)
					SubmitUniqueUnsafe(other.collection.array[i]);
			}
			else
			{
				collection = new BRARIMEX.Collections.DynamicArray<Tag>(other.collection.size);
				other.collection.CopyTo(collection.array, 0);
				collection.size = other.collection.size;
			}
		}
		
		/// <summary>
		/// Joins names with the separator and adds no trailing one: the loop writes every tag
		/// except the last, each followed by the separator, and then the last name. {"a","b"} with
		/// ';' gives "a;b". An empty set returns null, so ToString also returns null.
		/// </summary>
		public string ToCSV(char separator)
		{
			if (collection == null || collection.size < 1) return null;

			int i = 0;
			var buffer = BRARIMEX.IO.TextArrayWriter.Create();

			for (int count = collection.size - 1; i < count; ++i)
			{
				buffer.Write(collection.array[i].name);
				buffer.Write(separator);
			}

			buffer.Write((string)collection.array[i]);
			return buffer.AsText(true);
		}
		/// <summary>
		/// An empty set returns a shared empty array, not a new one.
		/// </summary>
		public string[] ToArrayOfNames()
		{
			if (collection == null || collection.size < 1) return BRARIMEX.Arrays<string>.Empty;
			string[] r = new string[collection.size];
			
			for (int i = 0, n = collection.size; i < n; ++i)
				r[i] = collection.array[i].name;

			return r;
		}
		public override string ToString()
		{
			return ToCSV(';');
		}
		
		/// <summary>
		/// The first call creates storage holding just this value. Later calls scan linearly by
		/// identity, so each add costs O(n).
		/// </summary>
		protected bool SubmitUnique(Tag value)
		{
			if (collection == null)
			{
				collection = new BRARIMEX.Collections.DynamicArray<Tag>(1) { value };
				return true;
			}
			
			for (int i = 0, n = collection.size; i < n; ++i)
				if (value.identity == collection.array[i].identity) return false;
			
			collection.Add(value);
			return true;
		}
		/// <summary>
		/// Matches by name ignoring case instead of by identity.
		/// </summary>
		protected bool SubmitUnique(string name)
		{
			if (collection == null)
			{
				collection = new BRARIMEX.Collections.DynamicArray<Tag>(1) { new Tag(name) };
				return true;
			}
			
			for (int i = 0, n = collection.size; i < n; ++i)
				if (string.Equals(name, collection.array[i].name, CompareType)) return false;
			
			collection.Add(new Tag(name));
			return true;
		}
		/// <summary>
		/// Assumes the storage is not null. Copy calls it only after that check.
		/// </summary>
		protected bool SubmitUniqueUnsafe(Tag value)
		{
			for (int i = 0, n = collection.size; i < n; ++i)
				if (value.identity == collection.array[i].identity) return false;
			
			collection.Add(value);
			return true;
		}
		
		#region FOR SQUARE BRACKET ENUMERATOR
		/// <summary>
		/// The new instance has no storage, so Copy takes its bulk-copy branch.
		/// </summary>
		public ObjectWithTags Clone()
		{
			var result = new ObjectWithTags();
			result.Copy(this);
			return result;
		}
		
		/// <summary>
		/// The public struct enumerator is what foreach picks, so iteration does not go through the
		/// interface enumerators.
		/// </summary>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(collection);
		}
		#endregion
				
		#region OPERATORS
		/// <summary>
		/// Starts from null so the + operator creates the instance. A null or empty array therefore
		/// converts to null.
		/// </summary>
		public static implicit operator ObjectWithTags(string[] names)
		{
			return (ObjectWithTags)null + names;
		}
		public static implicit operator ObjectWithTags(Tag[] tags)
		{
			return (ObjectWithTags)null + tags;
		}
		
		/// <summary>
		/// Changes and returns the same container rather than a copy, so `a + "x"` also changes
		/// `a`. A null or empty name leaves it unchanged, even when it is null.
		/// </summary>
		public static ObjectWithTags operator + (ObjectWithTags container, string name)
		{
			if (string.IsNullOrEmpty(name)) return container;
			
			if (container != null)
				container.SubmitUnique(name);
			else
				container = new ObjectWithTags { collection = new BRARIMEX.Collections.DynamicArray<Tag> { new Tag(name) } };
			
			return container;
		}
		/// <summary>
		/// A null container stays null. The name is removed if present.
		/// </summary>
		public static ObjectWithTags operator - (ObjectWithTags container, string name)
		{
			if (container == null) return null;
			if (string.IsNullOrEmpty(name)) return container;
			
			container.Remove(name);
			return container;
		}
		/// <summary>
		/// Tags with identity 0, such as default(Tag) or a null-name tag, are ignored.
		/// </summary>
		public static ObjectWithTags operator + (ObjectWithTags container, Tag tag)
		{
			if (tag.identity == 0) return container;

			if (container != null)
				container.Add(tag);
			else
				container = new ObjectWithTags { collection = new BRARIMEX.Collections.DynamicArray<Tag> { tag } };
			
			return container;
		}
		public static ObjectWithTags operator - (ObjectWithTags container, Tag tag)
		{
			if (container == null) return null;
			container.Remove(tag);
			return container;
		}

		/// <summary>
		/// A null or empty array returns the container as is, which may be null.
		/// </summary>
		public static ObjectWithTags operator +(ObjectWithTags container, Tag[] tags)
		{
			if (tags == null || tags.Length < 1) return container;

			if (container == null)
				container = new ObjectWithTags();

			container.AddRange(tags);
			return container;
		}
		public static ObjectWithTags operator + (ObjectWithTags container, string[] names)
		{
			if (names == null || names.Length < 1) return container;
			
			if (container == null)
				container = new ObjectWithTags();
			
			container.AddRange(names);
			return container;
		}
		public static ObjectWithTags operator +(ObjectWithTags container, IList<string> names)
		{
			if (names == null || names.Count < 1) return container;

			if (container == null) container = new ObjectWithTags();
			container.AddRange(names);
			return container;
		}
		#endregion
		/// <summary>
		/// The index starts at -1 and MoveNext increments it before reading. A null collection
		/// yields no items. After the end, `now` keeps the last item.
		/// </summary>
		public struct Enumerator
		{
			private int index;
			private readonly BRARIMEX.Collections.DynamicArray<Tag> collection;

			public Tag now;

			public Enumerator(BRARIMEX.Collections.DynamicArray<Tag> collection)
			{
				this.index = -1;
				this.collection = collection;
				this.now = default(Tag);
			}

			public Tag Current
			{
				get { return this.now; }
			}

			public bool MoveNext()
			{
				if (collection == null) return false;
				if ((index += 1) >= collection.size) return false;

				now = collection.array[index];
				return true;
			}
		}
	}
	
}
