/*
 * Describes one piece of a routing format as an immutable value: literal text, or a named
 * parameter whose key is the name's hash code.
 */
using BRARIMEX;
using UnityEngine;
namespace Brineria.MVCS.Routing
{
    public struct FormatEntry
    {
        public static FormatEntry Text(string value)
        {
            // An empty or null input gives the default entry, with a null value and a zero key,
            // rather than throwing.
            if (string.IsNullOrEmpty(value)) { return default(FormatEntry); }
            return new FormatEntry(FormatEntryType.Text, value, 0);
        }

        public static FormatEntry Parameter(string name)
        {
            if (string.IsNullOrEmpty(name)) { return default(FormatEntry); }
            // Only parameters carry a key. Text entries always use zero.
            return new FormatEntry(FormatEntryType.Parameter, name, name.GetHashCode());
        }

        public readonly FormatEntryType type;
        public readonly string value;
        public readonly int key;

        public FormatEntry(FormatEntryType type, string value, int key)
        {
            this.type = type;
            this.value = value;
            this.key = key;
        }
    }
}
