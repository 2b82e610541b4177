/*
 * Registry of ConfigInfo entries keyed by the integer value of the config ID. ConfigurationFlow
 * uses it to look up filenames, optional flags and text data source factories, and to map a
 * filename back to its config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Data;
using Brineria.Game.Config;
using BRARIMEX;

namespace Project.Game.Configuration
{
    public class ContentConfigMap : IEnumerable
    {
        protected readonly Dictionary<int, ConfigInfo> dictionary;

        public ContentConfigMap()
        {
            dictionary = new Dictionary<int, ConfigInfo>(Int32Comparer.Default);
        }

        IEnumerator IEnumerable.GetEnumerator() { return dictionary.GetEnumerator(); }

        public void Add(ConfigInfo info)
        {
            // Dictionary.Add throws on a second entry for the same config ID.
            dictionary.Add((int)info.configID, info);
        }

        public bool IsOptional(ContentConfigID configID)
        {
            ConfigInfo info;
            // An ID with no entry counts as optional, so it never fails validation.
            return !GetInfo(configID, out info) || info.optional;
        }

        public bool GetInfo(ContentConfigID configID, out ConfigInfo value)
        {
            return dictionary.TryGetValue((int)configID, out value);
        }

        public bool GetInfoByFilename(string filename, out ConfigInfo info)
        {
            // An exact case-insensitive match is tried across all entries before any prefix match.
            foreach (var kp in dictionary)
            {
                if (string.Equals(kp.Value.filename, filename, StringComparison.OrdinalIgnoreCase))
                {
                    info = kp.Value;
                    return true;
                }
            }

            foreach (var kp in dictionary)
            {
                info = kp.Value;
                // With no exact match, prefix match in dictionary enumeration order, so the first entry
                // whose filename begins with the given name wins. "Decor" would match "Decors".
                if (info.filename.StartsWith(filename, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            info = default(ConfigInfo);
            return false;
        }

        public bool GetTextDataSource(ContentConfigID configID, XmlDataConfig dataConfig, out TextDataSource value)
        {
            ConfigInfo info;
            // info.source is a factory called with the given XmlDataConfig on each request. A null
            // factory or a null result returns false.
            if (GetInfo(configID, out info) && info.source != null)
            {
                value = info.source(dataConfig);
                return value != null;
            }

            value = null;
            return false;
        }
    }
}
