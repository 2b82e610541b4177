using System;
using System.Globalization;
using BRARIMEX.IO;

namespace Brineria.Game.DLC
{
	/// <summary>
	/// A semantic version, major.minor.patch[-prerelease][+build]. The default value is the empty
	/// version 0.0.0.
	/// </summary>
	public struct SemVersion
	{
		public readonly int major;
		public readonly int minor;
		public readonly int patch;
		public readonly string prerelease;
		public readonly string build;

		public SemVersion(int major, int minor, int patch, string prerelease, string build)
		{
			this.major = major;
			this.minor = minor;
			this.patch = patch;
			this.prerelease = prerelease;
			this.build = build;
		}

		public bool IsEmpty
		{
			get { return major == 0 && minor == 0 && patch == 0 && !HasRelease && string.IsNullOrEmpty(build); }
		}

		public bool HasRelease
		{
			get { return !string.IsNullOrEmpty(prerelease); }
		}

		/// <summary>
		/// A four-part program version: major.minor.build.revision, the revision kept as build
		/// metadata.
		/// </summary>
		public static SemVersion SystemVersion(int major, int minor, int build, int revision)
		{
			return new SemVersion(major, minor, build, null, revision != 0 ? revision.ToString(CultureInfo.InvariantCulture) : null);
		}

		/// <summary>
		/// Reads "1.2.3-beta.1+42". Unless strict, minor and patch may be left out ("1.2" is
		/// 1.2.0). Throws ArgumentException on anything else.
		/// </summary>
		public static SemVersion Parse(string version, bool strict)
		{
			if (version == null) throw new ArgumentNullException("version");
			string text = version.Trim();
			if (text.StartsWith("v", StringComparison.OrdinalIgnoreCase)) text = text.Substring(1);

			string buildPart = null;
			int plus = text.IndexOf('+');
			if (plus >= 0)
			{
				buildPart = text.Substring(plus + 1);
				text = text.Substring(0, plus);
				if (buildPart.Length == 0) throw new ArgumentException("Empty build metadata: " + version, "version");
			}

			string releasePart = null;
			int dash = text.IndexOf('-');
			if (dash >= 0)
			{
				releasePart = text.Substring(dash + 1);
				text = text.Substring(0, dash);
				if (releasePart.Length == 0) throw new ArgumentException("Empty pre-release: " + version, "version");
			}

			string[] parts = text.Split('.');
			if (parts.Length > 3 || (strict && parts.Length != 3))
				throw new ArgumentException("Invalid version: " + version, "version");

			var numbers = new int[3];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
					throw new ArgumentException("Invalid version: " + version, "version");
			}
			return new SemVersion(numbers[0], numbers[1], numbers[2], releasePart, buildPart);
		}

		public static bool TryParse(string version, out SemVersion value)
		{
			try
			{
				value = Parse(version, false);
				return true;
			}
			catch (ArgumentException)
			{
				value = default(SemVersion);
				return false;
			}
		}

		/// <summary>
		/// Compares precedence: major, minor and patch, then (when withRelease) the pre-release,
		/// where a version without one ranks above any with one. Build metadata never counts.
		/// </summary>
		public int CompareTo(SemVersion other, bool withRelease)
		{
			int result = major.CompareTo(other.major);
			if (result != 0) return result;
			result = minor.CompareTo(other.minor);
			if (result != 0) return result;
			result = patch.CompareTo(other.patch);
			if (result != 0 || !withRelease) return result;
			return CompareRelease(prerelease, other.prerelease);
		}

		static int CompareRelease(string a, string b)
		{
			bool hasA = !string.IsNullOrEmpty(a), hasB = !string.IsNullOrEmpty(b);
			if (!hasA || !hasB) return hasA == hasB ? 0 : (hasA ? -1 : 1);

			string[] partsA = a.Split('.'), partsB = b.Split('.');
			for (int i = 0; i < partsA.Length && i < partsB.Length; i++)
			{
				int numA, numB;
				bool isNumA = int.TryParse(partsA[i], NumberStyles.None, CultureInfo.InvariantCulture, out numA);
				bool isNumB = int.TryParse(partsB[i], NumberStyles.None, CultureInfo.InvariantCulture, out numB);
				int result;
				if (isNumA && isNumB) result = numA.CompareTo(numB);
				else if (isNumA != isNumB) result = isNumA ? -1 : 1;
				else result = string.CompareOrdinal(partsA[i], partsB[i]);
				if (result != 0) return result;
			}
			return partsA.Length.CompareTo(partsB.Length);
		}

		public static bool operator <(SemVersion a, SemVersion b) { return a.CompareTo(b, true) < 0; }
		public static bool operator >(SemVersion a, SemVersion b) { return a.CompareTo(b, true) > 0; }
		public static bool operator <=(SemVersion a, SemVersion b) { return a.CompareTo(b, true) <= 0; }
		public static bool operator >=(SemVersion a, SemVersion b) { return a.CompareTo(b, true) >= 0; }

		public void Format(ITextWriter writer)
		{
			writer.Write(Format());
		}

		public string Format()
		{
			string text = major.ToString(CultureInfo.InvariantCulture) + "." + minor.ToString(CultureInfo.InvariantCulture) + "." + patch.ToString(CultureInfo.InvariantCulture);
			if (HasRelease) text += "-" + prerelease;
			if (!string.IsNullOrEmpty(build)) text += "+" + build;
			return text;
		}

		public override string ToString()
		{
			return Format();
		}
	}
}
