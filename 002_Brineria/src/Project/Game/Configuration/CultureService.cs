/*
 * Keeps a case-insensitive lookup of cultures keyed by language and optional country. On
 * initialization it loads every .NET culture under its two-letter language code and, where the
 * name has a dash after two characters, also under the part after the dash. It then adds one fixed
 * custom pair. GetCulture returns a stored culture or creates and stores one on a miss, returning
 * null only if that creation throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brineria;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;

namespace Project.Game.Configuration
{
    public class CultureService : IInitializingService, IService
    {
        /// <summary>
        /// Keys compare ignoring case through CultureKey.Equality. Misses in GetCulture add
        /// entries, so the dictionary grows at runtime.
        /// </summary>
        protected readonly Dictionary<CultureKey, Culture> systemCultures;

        public CultureService()
        {
            systemCultures = new Dictionary<CultureKey, Culture>(CultureKey.Equality.Default);
        }

        /// <summary>
        /// InitializeCultures clears the dictionary, so custom cultures must be submitted after it
        /// or they would be lost.
        /// </summary>
        public void AfterPropertiesSet(IContext context)
        {
            InitializeCultures();
            SubmitCustomCultures();
        }

        public Culture GetCulture(string language, string country)
        {
            Culture culture;
            var key = new CultureKey(language, country);
            if (systemCultures.TryGetValue(key, out culture))
            {
                return culture;
            }

            return SubmitCustomCulture(language, country);
        }

        protected void InitializeCultures()
        {
            systemCultures.Clear();
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            for (int i = 0, count = cultures.Length; i < count; i++)
            {
                CultureInfo info = cultures[i];
                string name = info.Name;
                // Cultures with an empty name are skipped.
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                string language = info.TwoLetterISOLanguageName;
                var key = new CultureKey(language, null);
                var culture = new Culture(language, null, info);
                // The first culture seen for a language becomes the language-only entry, unless a
                // later name without a country part replaces it below.
                if (!systemCultures.ContainsKey(key))
                {
                    systemCultures[key] = culture;
                }

                try
                {
                    // For a name such as "pt-BR", everything after the third character becomes the
                    // country. The key is a struct local, so changing its country does not affect
                    // the entry already stored. Add throws on a duplicate pair, and the catch logs
                    // it so the loop continues.
                    if (name.Length > 3 && name[2] == '-')
                    {
                        culture.CountryCode = key.country = name.Substring(3);
                        systemCultures.Add(key, culture);
                    }
                    else
                    {
                        // A name of three or more characters without a dash at index 2, such as a
                        // three-letter language code, overwrites the language-only entry.
                        systemCultures[key] = culture;
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e, null);
                }
            }
        }

        protected void SubmitCustomCultures()
        {
            SubmitCustomCulture("es", "LA");
        }

        /// <summary>
        /// Returns an existing entry if one is present. Otherwise it stores a new culture without a
        /// CultureInfo. Any exception is logged and null is returned.
        /// </summary>
        protected Culture SubmitCustomCulture(string language, string country)
        {
            try
            {
                Culture culture;
                var key = new CultureKey(language, country);
                if (systemCultures.TryGetValue(key, out culture))
                {
                    return culture;
                }

                culture = new Culture(language, country, null);
                systemCultures[key] = culture;
                return culture;
            }
            catch (Exception e)
            {
                Log.Exception(e, null);
                return null;
            }
        }

        /// <summary>
        /// Either part may be null. ToString leaves out the country when it is null or empty.
        /// </summary>
        protected struct CultureKey
        {
            public string language;
            public string country;

            public CultureKey(string language, string country)
            {
                this.language = language;
                this.country = country;
            }

            public override string ToString()
            {
                if (string.IsNullOrEmpty(country))
                {
                    return language;
                }

                return language + "-" + country;
            }

            public sealed class Equality : IEqualityComparer<CultureKey>
            {
                public static readonly Equality Default = new Equality();

                public bool Equals(CultureKey x, CultureKey y)
                {
                    return string.Equals(x.language, y.language, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(x.country, y.country, StringComparison.OrdinalIgnoreCase);
                }

                /// <summary>
                /// Uses case-insensitive hashes to agree with Equals. Both parts null give 0, and a
                /// null country gives just the language hash.
                /// </summary>
                public int GetHashCode(CultureKey x)
                {
                    int hash = 0;
                    if (x.language != null)
                    {
                        hash = StringComparer.OrdinalIgnoreCase.GetHashCode(x.language);
                    }

                    if (x.country != null)
                    {
                        hash = 31 * hash ^ StringComparer.OrdinalIgnoreCase.GetHashCode(x.country);
                    }

                    return hash;
                }
            }
        }
    }
}
