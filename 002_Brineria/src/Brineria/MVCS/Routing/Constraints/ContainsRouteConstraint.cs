/*
 * Tests whether a route value, read as lowercase text, contains a fixed pattern, and can invert
 * the answer. The constructor lowercases the pattern once. Match rejects a value that is missing,
 * empty, or an object that is not text. It then writes the value into one shared static writer,
 * lowercases it and searches it for the pattern.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Constraints
{
	public class ContainsRouteConstraint : IRouteConstraint
	{
		/// <summary>
		/// Every instance shares this single writer, and Match clears it before each write.
		/// </summary>
		private static readonly MemoryWriter memory = new MemoryWriter();

		public readonly char[] match;

		public readonly int size;

		public readonly bool inverse;

		public ContainsRouteConstraint(string pattern)
			: this(pattern, false)
		{
		}

		public ContainsRouteConstraint(string pattern, bool inverse)
		{
			this.inverse = inverse;
			
			match = pattern.ToCharArray();
			size = match.Length;
			for (int i = 0; i < size; i++)
			{
				match[i] = char.ToLower(match[i]);
			}
		}

		/// <inheritdocs />
		/// <exception cref="T:System.ArgumentNullException"><see cref="P:Moana.MVCS.Routing.RouteKey.IsEmpty" /> cannot be <see langword="true" /></exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="route" /> cannot be <see langword="null" /></exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="values" /> cannot be <see langword="null" /></exception>
		public bool Match(IRouter route, RouteKey key, IRouteValuesReadOnly values)
		{
			if (key.IsEmpty) throw new ArgumentNullException("name");
			if (route == null) throw new ArgumentNullException("route");
			if (values == null) throw new ArgumentNullException("values");

			PackValue value;
			if (!values.Get(key, out value))
			{
				return false;
			}

			if (value.IsEmpty)
			{
				return false;
			}

			// An object that is not text is rejected here, while a value that is not an object
			// goes on to the text search.
			if (value.IsObject && !value.IsText)
			{
				return false;
			}

			memory.Clear();
			value.WriteTo(memory);
			memory.ToLowerCase();

			// IndexOf returns a negative number when the pattern is absent. Inverse flips only
			// this final result, so a missing or rejected value still returns false when inverse
			// is set.
			var contains = memory.IndexOf(match, size) >= 0;
			if (inverse) return !contains;

			return contains;
		}
	}
}
