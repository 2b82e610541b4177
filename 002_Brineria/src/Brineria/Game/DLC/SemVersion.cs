/*
 * Holds a semantic version parsed from text or built from numbers, and orders, compares and prints
 * it. Parse matches one regular expression and converts its numeric groups, and TryParse turns
 * Parse's failures into false. Ordering uses only the numbers and the pre-release, while equality
 * also weighs the build metadata. Both Format methods print all three numbers, so "v1" prints as
 * "1.0.0".
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using BRARIMEX.IO;

namespace Brineria.Game.DLC
{
	/// <summary>
	/// Semantic version: major.minor.patch, a pre-release after '-' and build metadata after '+'.
	/// The default value (0.0.0) is empty. Build metadata takes no part in ordering.
	/// </summary>
	public struct SemVersion : IEquatable<SemVersion>, IComparable<SemVersion>
	{
		/// <summary>
		/// Accepts an optional leading 'v', a major number, an optional minor and patch, then an
		/// optional pre-release after '-' and build after '+'. The last two are made of letters,
		/// digits, dots and hyphens. For example, "v2.1-rc.1+7" matches with no patch.
		/// </summary>
		private static readonly Regex Pattern = new Regex(
			@"^v?(?<major>\d+)(\.(?<minor>\d+))?(\.(?<patch>\d+))?(-(?<pre>[0-9A-Za-z\-\.]+))?(\+(?<build>[0-9A-Za-z\-\.]+))?$",
			RegexOptions.CultureInvariant);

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
			// Empty strings become null, so a version built with "" equals one built with null and
			// prints no '-' or '+'.
			this.prerelease = string.IsNullOrEmpty(prerelease) ? null : prerelease;
			this.build = string.IsNullOrEmpty(build) ? null : build;
		}

		public bool HasRelease
		{
			get { return prerelease != null; }
		}

		public bool IsEmpty
		{
			// Build metadata is ignored here, so 0.0.0+5 counts as empty.
			get { return major == 0 && minor == 0 && patch == 0 && prerelease == null; }
		}

		/// <summary>
		/// A four-part system version: build becomes the patch and a positive revision the build
		/// metadata.
		/// </summary>
		public static SemVersion SystemVersion(int major, int minor, int build, int revision)
		{
			// SystemVersion(1, 2, 3, 0) gives 1.2.3, and SystemVersion(1, 2, 3, 4) gives 1.2.3+4.
			// The second is not equal to 1.2.3, yet CompareTo returns 0 for the pair.
			return new SemVersion(major, minor, build, null, revision > 0 ? revision.ToString(CultureInfo.InvariantCulture) : null);
		}

		/// <summary>
		/// Strict parsing needs all three numbers; otherwise missing minor and patch read as 0.
		/// Throws ArgumentException on text that is not a version.
		/// </summary>
		public static SemVersion Parse(string version, bool strict)
		{
			if (version == null)
				throw new ArgumentNullException("version");

			// Surrounding whitespace is trimmed before matching; the pattern allows none inside.
			Match match = Pattern.Match(version.Trim());
			if (!match.Success)
				throw new ArgumentException("Invalid version: " + version, "version");

			Group minorGroup = match.Groups["minor"];
			Group patchGroup = match.Groups["patch"];
			// With strict set, "1.2" is refused; without it, the same text gives 1.2.0.
			if (strict && (!minorGroup.Success || !patchGroup.Success))
				throw new ArgumentException("Incomplete version: " + version, "version");

			return new SemVersion(
				ParseNumber(match.Groups["major"]),
				minorGroup.Success ? ParseNumber(minorGroup) : 0,
				patchGroup.Success ? ParseNumber(patchGroup) : 0,
				match.Groups["pre"].Value,
				match.Groups["build"].Value);
		}

		/// <summary>
		/// Never throws. A null string raises ArgumentNullException, which is an ArgumentException
		/// and so is caught. A number too large for an int raises OverflowException, which is also
		/// caught.
		/// </summary>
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
			catch (OverflowException)
			{
				value = default(SemVersion);
				return false;
			}
		}

		private static int ParseNumber(Group group)
		{
			// The regex already limits the group to digits, so the only way this can fail is
			// overflow, for example a major of 3000000000.
			return int.Parse(group.Value, NumberStyles.None, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Compares the numbers, then, when withRelease is set, the pre-release: a version without
		/// one follows every version with one.
		/// </summary>
		public int CompareTo(SemVersion other, bool withRelease)
		{
			int result = major.CompareTo(other.major);
			if (result != 0) return result;
			result = minor.CompareTo(other.minor);
			if (result != 0) return result;
			result = patch.CompareTo(other.patch);
			// With withRelease false, 1.0.0-rc and 1.0.0 compare as equal.
			if (result != 0 || !withRelease) return result;
			return ComparePrerelease(prerelease, other.prerelease);
		}

		public int CompareTo(SemVersion other)
		{
			return CompareTo(other, true);
		}

		/// <summary>
		/// Identifiers are compared in pairs: two numbers by value, a number before text, and text
		/// ordinally. If all shared ones match, the shorter list comes first. So alpha &lt; alpha.1
		/// &lt; alpha.beta &lt; beta. A missing pre-release sorts after any present one, so
		/// 1.0.0-rc comes before 1.0.0.
		/// </summary>
		private static int ComparePrerelease(string a, string b)
		{
			if (a == b) return 0;
			if (a == null) return 1;
			if (b == null) return -1;

			string[] left = a.Split('.');
			string[] right = b.Split('.');
			for (int i = 0; i < left.Length && i < right.Length; i++)
			{
				int leftNumber, rightNumber;
				bool leftIsNumber = int.TryParse(left[i], NumberStyles.None, CultureInfo.InvariantCulture, out leftNumber);
				// An identifier too long for an int fails TryParse and is compared as text.
				bool rightIsNumber = int.TryParse(right[i], NumberStyles.None, CultureInfo.InvariantCulture, out rightNumber);

				int result;
				if (leftIsNumber && rightIsNumber) result = leftNumber.CompareTo(rightNumber);
				else if (leftIsNumber) result = -1;
				else if (rightIsNumber) result = 1;
				else result = string.CompareOrdinal(left[i], right[i]);

				if (result != 0) return result;
			}
			return left.Length.CompareTo(right.Length);
		}

		/// <summary>
		/// Unlike CompareTo, equality includes build, so 1.0.0+a and 1.0.0+b are unequal although
		/// CompareTo returns 0. GetHashCode combines the same five fields.
		/// </summary>
		public bool Equals(SemVersion other)
		{
			return major == other.major && minor == other.minor && patch == other.patch
				&& prerelease == other.prerelease && build == other.build;
		}

		public override bool Equals(object obj)
		{
			return obj is SemVersion && Equals((SemVersion)obj);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(major, minor, patch, prerelease, build);
		}

		public static bool operator ==(SemVersion a, SemVersion b) { return a.Equals(b); }
		public static bool operator !=(SemVersion a, SemVersion b) { return !a.Equals(b); }
		public static bool operator <(SemVersion a, SemVersion b) { return a.CompareTo(b) < 0; }
		public static bool operator >(SemVersion a, SemVersion b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(SemVersion a, SemVersion b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(SemVersion a, SemVersion b) { return a.CompareTo(b) >= 0; }

		public void Format(ITextWriter writer)
		{
			writer.Write(major);
			writer.Write('.');
			writer.Write(minor);
			writer.Write('.');
			writer.Write(patch);
			if (prerelease != null)
			{
				writer.Write('-');
				writer.Write(prerelease);
			}
			if (build != null)
			{
				writer.Write('+');
				writer.Write(build);
			}
		}

		public string Format()
		{
			var builder = new StringBuilder();
			builder.Append(major).Append('.').Append(minor).Append('.').Append(patch);
			if (prerelease != null) builder.Append('-').Append(prerelease);
			if (build != null) builder.Append('+').Append(build);
			return builder.ToString();
		}

		public override string ToString()
		{
			return Format();
		}
	}
}
