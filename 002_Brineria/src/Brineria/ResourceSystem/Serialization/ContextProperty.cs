/*
 * A serializable pair of strings, a setting name and its value, as stored in provider contexts.
 */
using System;

namespace Brineria.ResourceSystem.Serialization
{
    [Serializable]
    public struct ContextProperty
    {
        public string name;
        public string value;

        public ContextProperty(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
