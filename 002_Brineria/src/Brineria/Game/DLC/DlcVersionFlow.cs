/*
 * Describes version requirements for DLC packs and picks which pack versions fit the running game.
 * DlcVersionLimit holds an optional lower and upper SemVersion bound, each inclusive or exclusive.
 * It can test a version against them, print itself in a range notation and read that notation
 * back, and an empty bound means no limit on that side. DlcVersionFlow filters submitted packs
 * against the game's environment, platform, version and user group, groups the survivors by name
 * without regard to case, and keeps each group sorted by unix time so that one version per name
 * can be taken. Callers Reset the flow, Submit one or more pack lists, then read the results with
 * GetRecentVersions or GetPacks.
 */
using System;
using System.Collections.Generic;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.Game.DLC
{
    /// <summary>
    /// The default value has both bounds empty and both flags false, which IsAnyMatch reports as
    /// any version.
    /// </summary>
    public struct DlcVersionLimit
    {
        public readonly SemVersion minVersion;
        public readonly SemVersion maxVersion;
        public readonly bool canEqualsMin;
        public readonly bool canEqualsMax;

        public DlcVersionLimit(SemVersion minVersion, SemVersion maxVersion, bool canEqualsMin, bool canEqualsMax)
        {
            this.minVersion = minVersion;
            this.maxVersion = maxVersion;
            this.canEqualsMin = canEqualsMin;
            this.canEqualsMax = canEqualsMax;
        }

        /// <summary>
        /// Sets a lower bound only; max stays empty, so no upper limit applies. For example,
        /// Min(1.2.0) prints "&gt;=1.2.0".
        /// </summary>
        public static DlcVersionLimit Min(SemVersion min, bool inclusive = true)
        {
            return new DlcVersionLimit(min, new SemVersion(), inclusive, false);
        }

        /// <summary>
        /// Sets an upper bound only, exclusive by default; for example, Max(2.0.0) prints
        /// "&lt;2.0.0".
        /// </summary>
        public static DlcVersionLimit Max(SemVersion max, bool inclusive = false)
        {
            return new DlcVersionLimit(new SemVersion(), max, false, inclusive);
        }

        /// <summary>
        /// Any matching version is supported.
        /// </summary>
        public bool IsAnyMatch
        {
            get
            {
                // The inclusive flags are ignored here; only two empty bounds count as any.
                if (!minVersion.IsEmpty) return false;
                if (!maxVersion.IsEmpty) return false;
                return true;
            }
        }

        /// <summary>
        /// Describe a version.
        /// </summary>
        public bool IsExactMatch
        {
            get
            {
                // Both bounds must be set, inclusive and equal, as TryParse builds them from
                // "=1.2.3" or a bare "1.2.3".
                if (minVersion.IsEmpty) return false;
                if (maxVersion.IsEmpty) return false;
                if (!canEqualsMin) return false;
                if (!canEqualsMax) return false;
                if (minVersion != maxVersion) return false;
                return true;
            }
        }

        /// <summary>
        /// Range of versions with hyphen delimiter.
        /// 
        /// Both bounds may be omitted to denote "no bound."
        /// When one of the bounds are entirely omitted, the hyphen may be also omitted.
        /// All number portions of the bound may be omitted to denote "no bound."
        /// All release parts of the bounds may be elided to denote "no bound."
        /// 
        /// The hyphen ("-") character MUST not be omitted.
        /// </summary>
        public bool IsHyphenRange
        {
            get
            {
                // Uses the same checks as IsExactMatch, except that the versions must differ, for
                // example 1.0.0 and 2.0.0, both inclusive, as read from "1.0.0 - 2.0.0".
                if (minVersion.IsEmpty) return false;
                if (maxVersion.IsEmpty) return false;
                if (!canEqualsMin) return false;
                if (!canEqualsMax) return false;
                if (IsExactMatch) return false;
                return true;
            }
        }

        /// <summary>
        /// Match any versions where all included parts of the version match.
        /// 
        /// Both the major and minor part must be included.
        /// Patch and release may be omitted.
        /// It is not permitted to include only a release.
        /// All number portions of the bound may be replaced with "x", "X", or "*" to denote "any.".
        /// </summary>
        public bool IsXRange
        {
            get
            {
                // Requires an inclusive min, an exclusive max, a min with a zero patch and no
                // release part on either bound. A change in major or minor then qualifies, for
                // example 1.2.0 to 1.3.0 or 1.0.0 to 2.0.0.
                if (minVersion.IsEmpty) return false;
                if (maxVersion.IsEmpty) return false;
                if (canEqualsMax) return false;
                if (!canEqualsMin) return false;
                if (minVersion.patch > 0) return false;
                if (minVersion.HasRelease || maxVersion.HasRelease) return false;
                if (minVersion.major != maxVersion.major) return true;
                if (minVersion.minor != maxVersion.minor) return true;
                if (minVersion.patch == maxVersion.patch) return false;
                return true;
            }
        }

        /// <summary>
        /// Tild means match superset lower bound version.
        /// </summary>
        public bool IsTilde
        {
            get
            {
                // Requires the same major, a max minor one above min's, an inclusive min and an
                // exclusive max, and a min with a patch above zero or a release part. For example,
                // 1.2.3 to 1.3.0 comes from "~1.2.3", while a zero-patch min such as 1.2.0 is left
                // to IsXRange.
                if (minVersion.IsEmpty) return false;
                if (maxVersion.IsEmpty) return false;
                if (canEqualsMax) return false;
                if (!canEqualsMin) return false;
                if (minVersion.major != maxVersion.major) return false;
                if (minVersion.patch <= 0 && !minVersion.HasRelease) return false;
                if (minVersion.minor + 1 != maxVersion.minor) return false;
                return true;
            }
        }

        public int CompareTo(SemVersion value)
        {
            // Returns 1 when value falls below the lower bound, -1 when it reaches past the upper
            // bound and 0 inside. With >=1.0.0 <2.0.0, 0.9.0 gives 1, 1.5.0 gives 0, and 2.0.0
            // gives -1 because the upper bound is exclusive.
            int lessOrEqualsMin;
            if (!minVersion.IsEmpty)
            {
                lessOrEqualsMin = value.CompareTo(minVersion, true);
                if (canEqualsMin)
                {
                    // Min inclusive
                    if (lessOrEqualsMin < 0)
                    {
                        return 1;
                    }
                }
                else
                {
                    // Min exclusive
                    if (lessOrEqualsMin <= 0)
                    {
                        return 1;
                    }
                }
            }

            if (!maxVersion.IsEmpty)
            {
                lessOrEqualsMin = value.CompareTo(maxVersion, false);
                if (canEqualsMax)
                {
                    if (lessOrEqualsMin > 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (lessOrEqualsMin >= 0)
                    {
                        return -1;
                    }
                }
            }

            return 0;
        }

        public bool Satisfy(SemVersion version)
        {
            bool isNoRelease = !version.HasRelease;

            // Check lower bound
            if (!minVersion.IsEmpty)
            {
                bool hasMinRelease = minVersion.HasRelease;
                // When the lower bound or the version carries a release part, the version must
                // share the bound's major and minor, and a version with a release part must also
                // share its patch. With min 1.2.0-beta, version 1.3.0 fails here before any
                // ordering check.
                if (hasMinRelease || !isNoRelease)
                {
                    if (minVersion.major != version.major) return false;
                    if (minVersion.minor != version.minor) return false;
                    if (!isNoRelease)
                    {
                        if (minVersion.patch != version.patch) return false;
                    }
                }

                if (canEqualsMin)
                {
                    if (version.CompareTo(minVersion, true) < 0 && version < minVersion)
                        return false;
                }
                else
                {
                    if (version.CompareTo(minVersion, true) <= 0)
                        return false;
                }
            }


            // Check upper bound
            if (!maxVersion.IsEmpty)
            {
                bool maxHasRelease = maxVersion.HasRelease;

                // All three numbers must match the bound's only when both the upper bound and the
                // version carry a release part.
                if (maxHasRelease && !isNoRelease)
                {
                    if (maxVersion.major != version.major) return false;
                    if (maxVersion.minor != version.minor) return false;
                    if (maxVersion.patch != version.patch) return false;
                }

                if (canEqualsMax)
                {
                    if (version.CompareTo(maxVersion, maxHasRelease) > 0)
                        return false;
                }
                else
                {
                    if (version.CompareTo(maxVersion, maxHasRelease) >= 0)
                        return false;
                }
            }

            return true;
        }

        public void Format(ITextWriter writer)
        {
            // The shapes are checked in this order and the first match wins; the final branch
            // covers every other case, including one-sided bounds.
            if (IsAnyMatch)
            {
                writer.Write('*');
            }
            else if (IsExactMatch)
            {
                writer.Write('=');
                minVersion.Format(writer);
            }
            else if (IsHyphenRange)
            {
                minVersion.Format(writer);
                writer.Write(" - ");
                maxVersion.Format(writer);
            }
            else if (IsXRange)
            {
                // Starts at two ".x" suffixes and drops one when the majors match, so 1.0.0 to
                // 2.0.0 prints "1.x.x" and 1.2.0 to 1.3.0 prints "1.2.x".
                int charCount = 2;
                writer.Write(minVersion.major);
                if (minVersion.major == maxVersion.major)
                {
                    charCount--;
                    writer.Write('.');
                    writer.Write(minVersion.minor);
                }

                for (int i = charCount; i > 0; i--)
                {
                    writer.Write(".x");
                }
            }
            else if (IsTilde)
            {
                writer.Write('~');
                minVersion.Format(writer);
            }
            else // IsRange
            {
                // True when there is no lower bound; the upper bound is then written with no
                // leading space, as in "<2.0.0", and otherwise as in ">=1.0.0 <2.0.0".
                bool bounded = minVersion.IsEmpty;
                if (!bounded)
                {
                    writer.Write('>');
                    if (canEqualsMin) writer.Write('=');
                    minVersion.Format(writer);
                }

                if (!maxVersion.IsEmpty)
                {
                    if (!bounded) writer.Write(' ');
                    writer.Write('<');
                    if (canEqualsMax) writer.Write('=');
                    maxVersion.Format(writer);
                }
            }
        }

        public override string ToString()
        {
            using (var writer = MemoryWriter.Get())
            {
                Format(writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads the forms that Format writes: "*", "=1.2.3", "1.0.0 - 2.0.0", "1.x", "1.2.x",
        /// "~1.2.3" and ranges such as ">=1.0.0 <2.0.0".
        /// </summary>
        public static bool TryParse(string text, out DlcVersionLimit value)
        {
            value = new DlcVersionLimit();
            try
            {
                text = text == null ? string.Empty : text.Trim();
                // Empty text, null or a lone "*", "x" or "X" leaves the default value, which means
                // any version.
                if (text.Length == 0 || (text.Length == 1 && IsXRangeChar(text[0])))
                {
                    return true;
                }

                // The spaced hyphen is checked before the prefixes, so "1.0.0 - 2.0.0" gives two
                // inclusive bounds, while a hyphen without spaces falls through to the later
                // forms.
                int hyphen = text.IndexOf(" - ", StringComparison.Ordinal);
                if (hyphen >= 0)
                {
                    value = new DlcVersionLimit(ParseSemVersion(new TextPiece(text.Substring(0, hyphen))), ParseSemVersion(new TextPiece(text.Substring(hyphen + 3))), true, true);
                    return true;
                }

                if (text[0] == '=')
                {
                    var exact = ParseSemVersion(new TextPiece(text.Substring(1)));
                    value = new DlcVersionLimit(exact, exact, true, true);
                    return true;
                }

                if (text[0] == '~')
                {
                    var min = ParseSemVersion(new TextPiece(text.Substring(1)));
                    // "~1.2.3" gives min 1.2.3 inclusive and max 1.3.0 exclusive; the patch and
                    // release parts of min are not carried into max.
                    value = new DlcVersionLimit(min, new SemVersion(min.major, min.minor + 1, 0, null, null), true, false);
                    return true;
                }

                if (text[0] == '>' || text[0] == '<')
                {
                    var min = new SemVersion();
                    var max = new SemVersion();
                    bool minInclusive = false, maxInclusive = false;
                    // Each space-separated part sets one bound, and a later part for the same side
                    // replaces an earlier one. A part that does not start with '>' or '<' fails
                    // the parse, and ">=1.0.0 <2.0.0" gives min 1.0.0 inclusive and max 2.0.0
                    // exclusive.
                    foreach (var part in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        bool greater = part[0] == '>';
                        if (!greater && part[0] != '<') return false;
                        bool inclusive = part.Length > 1 && part[1] == '=';
                        var version = ParseSemVersion(new TextPiece(part.Substring(inclusive ? 2 : 1)));
                        if (greater) { min = version; minInclusive = inclusive; }
                        else { max = version; maxInclusive = inclusive; }
                    }
                    value = new DlcVersionLimit(min, max, minInclusive, maxInclusive);
                    return true;
                }

                var numbers = text.Split('.');
                // Taken when the last dot piece is a single x-range character. "1.x" has two
                // pieces, so byMinor is false and the range is 1.0.0 to 2.0.0; "1.2.x" gives 1.2.0
                // to 1.3.0, and "1.x.x" keeps the major-only range.
                if (numbers.Length > 1 && IsXRangeChar(numbers[numbers.Length - 1][0]) && numbers[numbers.Length - 1].Length == 1)
                {
                    int major = int.Parse(numbers[0]);
                    bool byMinor = numbers.Length > 2 && !(numbers[1].Length == 1 && IsXRangeChar(numbers[1][0]));
                    int minor = byMinor ? int.Parse(numbers[1]) : 0;
                    value = new DlcVersionLimit(
                        new SemVersion(major, minor, 0, null, null),
                        byMinor ? new SemVersion(major, minor + 1, 0, null, null) : new SemVersion(major + 1, 0, 0, null, null),
                        true, false);
                    return true;
                }

                // Any other text is read as a single version and stored as an exact match, with
                // both bounds equal.
                var single = ParseSemVersion(new TextPiece(text));
                value = new DlcVersionLimit(single, single, true, true);
                return true;
            }
            catch (Exception)
            {
                // Any exception raised while parsing, such as ParseSemVersion's on an empty piece,
                // ends here with the default value and false.
                value = new DlcVersionLimit();
                return false;
            }
        }

        public enum MatchType
        {
            None,
            Less,
            LessOrEquals,
            Equals,
            GreaterOrEquals,
            Greater,
            Tilde,
        }

        private static SemVersion ParseSemVersion(TextPiece version)
        {
            version = version.TrimWhiteSpace();
            // An empty piece throws, which TryParse turns into false; a lone ">=" ends this way.
            if (version.IsEmpty)
            {
                throw new ArgumentException("Version can't be empty!", "version");
            }

            // Exclude "*" because it means any version match
            if (version.count == 1 && IsXRangeChar(version[0]))
            {
                return new SemVersion();
            }

            return SemVersion.Parse(version.ToString(), false);
        }

        private static bool IsXRangeChar(char v)
        {
            return v == '*' || v == 'X' || v == 'x';
        }
    }

    public class DlcVersionFlow : IInjectable
    {
        /// <summary>
        /// Keys compare ordinally without regard to case, so "Pack" and "pack" share a list. Reset
        /// empties the lists but keeps their keys, which is why GetRecentVersions checks the size.
        /// </summary>
        protected readonly Dictionary<string, DynamicArray<DlcPackInfo>> packsByName;
        /// <summary>
        /// Set by injection here or through DlcService.Inject; when present, Reset copies
        /// environment, version, platform and user group from it.
        /// </summary>
        public IDlcGameInfo info;

        public DeployEnvironment env;
        public string platform;
        public SemVersion version;
        /// <summary>
        /// Zero turns off the unix-time filter in Satisfy, and Reset leaves this field unchanged.
        /// </summary>
        public uint minUnixTime;
        public int userGroup;
        /// <summary>
        /// Null or empty turns off the pack-type filter, and Reset sets it back to null.
        /// </summary>
        public string packType;

        public DlcVersionFlow()
        {
            packsByName = new Dictionary<string, DynamicArray<DlcPackInfo>>(StringComparer.OrdinalIgnoreCase);
            // Reset runs here while info is still null, so the filters start at env None, user
            // group -1 and a null platform.
            Reset();
        }

        public void Inject(IContext context)
        {
            context.AutoWire(ref info);
        }

        /// <summary>
        /// Filters the packs that satisfied the game environment requirements,
        ///  and add them to the packsByName dictionary.
        /// The versions available for each pack name are sorted by unix time.
        /// </summary>
        public void Submit(DlcPacksFile config)
        {
            if (config == null) return;

            var packs = config.Packs;
            if (packs == null) return;

            Submit(packs);
        }

        public void Submit(IList<DlcPackInfo> packs)
        {
            for (int i = 0, n = packs.Count; i < n; i++)
            {
                var pack = packs[i];
                if (pack == null) continue;
                if (!Satisfy(pack)) continue;

                DynamicArray<DlcPackInfo> arr;
                if (!packsByName.TryGetValue(pack.name, out arr))
                {
                    arr = new DynamicArray<DlcPackInfo>();
                    packsByName[pack.name] = arr;
                }

                // The list is re-sorted after every add, so it stays ordered by unix time between
                // calls.
                arr.Add(pack);
                arr.Sort(DlcPackInfoByUnixTime.Default);
            }
        }

        public void GetPacks(IList<DlcPackInfo> results)
        {
            foreach (var candidates in packsByName)
            {
                var array = candidates.Value;
                for (int i = 0; i < array.size; i++)
                {
                    // Returns every kept version of every name, not only the one GetRecentVersions
                    // picks.
                    results.Add(array.array[i]);
                }
            }
        }

        public void GetRecentVersions(IList<DlcPackInfo> results)
        {
            foreach (var candidates in packsByName)
            {
                var array = candidates.Value;
                if (array.size >= 1)
                {
                    // Empty lists left by Reset are skipped, so each name yields at most one pack.
                    results.Add(array.Peek());
                }
            }
        }

        public void Reset()
        {
            env = DeployEnvironment.None;
            // Without info these defaults stay, and version keeps whatever value it had before.
            userGroup = -1;
            packType = null;
            platform = null;

            foreach (var pair in packsByName)
            {
                pair.Value.Clear();
            }

            if (info == null)
            {
                return;
            }

            env = info.Env;
            version = info.Version;
            platform = info.Platform;
            userGroup = info.UserGroup;
        }

        public bool Satisfy(DlcPackInfo pack)
        {
            // The filters run in order and the first failing one rejects the pack; a pack that
            // fails Validate is not checked any further.
            object error;
            if (!pack.Validate(out error))
            {
                return false;
            }

            if (minUnixTime > 0 && pack.unixTime < minUnixTime)
                return false;

            if (!pack.SatisfyUserGroup(userGroup))
                return false;

            if (!string.IsNullOrEmpty(packType) && !pack.IsPackType(packType))
                return false;

            if (!pack.SatisfyPlatform(platform))
                return false;

            if (!pack.SatisfyVersion(version))
                return false;

            // Environment None, as Reset leaves it without info, skips the environment check; the
            // other checks are left to the pack's own methods.
            if (env != DeployEnvironment.None && !pack.SatisfyEnv(env))
                return false;

            return true;
        }
    }
}
