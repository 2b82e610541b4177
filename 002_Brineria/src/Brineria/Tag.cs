/*
 * Pairs a tag name with an integer identity hashed from its characters. Equals and GetHashCode use
 * only the identity, so two names with the same hash compare equal. The nested Equality comparer
 * instead compares names ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Brineria
{
	
	public struct Tag : IEquatable<Tag>
	{
		public readonly string name;
		public readonly int identity;
		
		public Tag(string name)
		{
			identity	= 0;
			this.name		= name;
			if (name == null) return;

			// Walks from the last character to the first, computing identity*31 XOR the table
			// value. For a two-character name whose table values are 97 and 98, the result is
			// (98*31)^97 = 3007. A null name keeps identity 0.
			for (int i = name.Length - 1; i >= 0; --i)
				identity = identity * 31 ^ BRARIMEX.ASCII.Lower[name[i]];
		}
		public static Tag Create(string name)
		{
			return new Tag(name);
		}
		
		public bool Equals(Tag other)
		{
			return identity == other.identity;
		}
		public override bool Equals(object obj)
		{
			return obj is Tag && identity == ((Tag)obj).identity;
		}
		public override int GetHashCode()
		{
			return identity;
		}
		public override string ToString()
		{
			return identity + ": " + name;
		}
		
		/// <summary>
		/// Uses the constructor's computation, so GetIdentity(n) equals new Tag(n).identity, and
		/// null gives 0.
		/// </summary>
		public static int GetIdentity(string name)
		{
			int result = 0;
			if (name == null) return result;
			
			for (int i = name.Length - 1; i >= 0; --i)
				result = result * 31 ^ BRARIMEX.ASCII.Lower[name[i]];
			return result;
		}
		
		public static implicit operator Tag(string name)
		{
			return new Tag(name);
		}
		public static implicit operator string(Tag tag)
		{
			return tag.name;
		}
		
		/// <summary>
		/// Equals compares names with OrdinalIgnoreCase, while GetHashCode returns the identity.
		/// </summary>
		public sealed class Equality : IEqualityComparer<Tag>
		{
			public static readonly Equality Default = new Equality();

			public bool Equals(Tag x, Tag y)
			{
				return string.Equals(x.name, y.name, StringComparison.OrdinalIgnoreCase);
			}
			public int GetHashCode(Tag x)
			{
				return x.identity;
			}
		}
	}
}
