using System.Xml;
using System.Xml.Linq;

namespace Brineria.Xml
{
    /// <summary>
    /// Handy extensions for dealing with xml.
    /// </summary>
    public static class XmlExtensions
    {
        /// <summary>
        /// Converts the attribute's value to a float.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Null if the attribute is null or empty; otherwise the converted value.</returns>
        public static float? AsFloat(this XAttribute attribute)
        {
            if (attribute == null)
                return null;
            string value = attribute.Value;
            // An empty attribute counts as absent rather than failing; any other text that is not
            // a valid float still throws FormatException.
            if (string.IsNullOrEmpty(value))
                return null;
            return XmlConvert.ToSingle(value);
        }

        /// <summary>
        /// Converts the attribute's value to an integer.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>null if the attribute is null or empty; otherwise the converted value.</returns>
        public static int? AsInt(this XAttribute attribute)
        {
            if (attribute == null)
                return null;
            string value = attribute.Value;
            // Empty means absent; text that is not a valid integer, or is outside the Int32 range,
            // still throws.
            if (string.IsNullOrEmpty(value))
                return null;
            return XmlConvert.ToInt32(value);
        }

        public static bool? AsBool(this XAttribute attribute)
        {
            if (attribute == null)
                return null;
            string value = attribute.Value;
            if (string.IsNullOrEmpty(value))
                return null;
            // The explicit cast accepts the XML forms "true", "false", "1" and "0"; any other text
            // throws.
            return (bool)attribute;
        }
    }
}
