/*
 * Recognises URL scheme names by matching them against five fixed constants without regard to
 * case. A match returns the stored constant, so "HTTPS" comes back as "https".
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public static class AssetUrlScheme
    {
        public const string RESOURCES = "res";
        public const string FILE = "file";
        public const string HTTP = "http";
        public const string HTTPS = "https";
        public const string JAVA_ARCHIVE = "jar:file";


        public static readonly string[] Schemes;
        private static readonly int schemeCount;

        static AssetUrlScheme()
        {
            Schemes = new string[] { RESOURCES, FILE, HTTP, HTTPS, JAVA_ARCHIVE };
            schemeCount = Schemes.Length;
        }

        /// <summary>
        /// Returns false with a null value when nothing matches. On a match the value is the entry
        /// from Schemes, not the caller's text, so an input of "Res" yields "res".
        /// </summary>
        public static bool GetScheme(BRARIMEX.TextPiece scheme, out string value)
        {
            for (int i = 0; i < schemeCount; ++i)
            {
                if (scheme.Equals(Schemes[i], StringComparison.OrdinalIgnoreCase) == false) continue;
                value = Schemes[i];
                return true;
            }

            value = null;
            return false;
        }
    }
}
