/*
 * Holds a minimum and a maximum game version for a pack and tests versions against them. TryParse
 * reads only the minimum from text and always sets the maximum to the wildcard version 0.0.0.
 */
using System;

using UnityEngine;

using BRARIMEX.Collections;

namespace Brineria.Game.DLC
{
    public struct PackVersionLimits
    {
        public readonly SemVersion minVersion;
        public readonly SemVersion maxVersion;

        public PackVersionLimits(SemVersion minVersion, SemVersion maxVersion)
        {
            this.minVersion = minVersion;
            this.maxVersion = maxVersion;
        }

        private static readonly SemVersion anyVersion = new SemVersion(0, 0, 0, null, null);

        private static SemVersion ParseSemanticVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentException("Version can't be empty!", "version");
            }

            switch (version)
            {
                case "*": return anyVersion;
                default: return SemVersion.Parse(version,false);
            }
        }
        
        /// <summary>
        /// Any exception from parsing, including one for empty text, becomes a false result with a
        /// default value.
        /// </summary>
        public static bool TryParse(string version, out PackVersionLimits value)
        {
            try
            {
                SemVersion min = ParseSemanticVersion(version);
                SemVersion max = ParseSemanticVersion("*");
                value = new PackVersionLimits(min, max);
                return true;
            }
            catch
            {
                value = default(PackVersionLimits);
                return false;
            }
        }

        /// <summary>
        /// A bound whose major is 0 is not checked, so the wildcard maximum never rejects and a
        /// minimum such as 0.5.0 is ignored too. For example, minimum 2.1.0 rejects 1.9.0 and
        /// accepts 2.3.0.
        /// </summary>
        public bool Satisfy(SemVersion version)
        {
            if (minVersion.major > 0)
            {
                if (version < minVersion)
                {
                    return false;
                }
            }

            if (maxVersion.major > 0)
            {
                if (version > maxVersion)
                {
                    return false;
                }
            }

            return true;
        }
        public override string ToString()
        {
            // Shows only the minimum.
            return minVersion.Format();
        }
    }
}
