using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Content hash of a resource: either a Unity Hash128 or a plain version number standing in
	/// for one. The default value holds neither and is not valid.
	/// </summary>
	[Serializable]
	public struct UnityHash128 : IEquatable<UnityHash128>
	{
		private readonly Hash128 hash;
		private readonly uint version;
		private readonly bool isVersion;

		public UnityHash128(uint version)
		{
			this.hash = default(Hash128);
			this.version = version;
			this.isVersion = true;
		}

		public UnityHash128(Hash128 hash)
		{
			this.hash = hash;
			this.version = 0;
			this.isVersion = false;
		}

		public bool IsValid
		{
			get { return isVersion || hash.isValid; }
		}

		public bool IsVersion
		{
			get { return isVersion; }
		}

		public uint Version
		{
			get { return version; }
		}

		public static explicit operator UnityHash128(Hash128 hash)
		{
			return new UnityHash128(hash);
		}

		public bool Equals(UnityHash128 other)
		{
			return isVersion == other.isVersion && version == other.version && hash.Equals(other.hash);
		}

		public override bool Equals(object obj)
		{
			return obj is UnityHash128 && Equals((UnityHash128)obj);
		}

		public override int GetHashCode()
		{
			return isVersion ? (int)version : hash.GetHashCode();
		}

		public override string ToString()
		{
			return isVersion ? version.ToString() : hash.ToString();
		}
	}
}
