using System;
using System.IO;
using System.Xml;
using BRARIMEX.Collections;

namespace Brineria.Xml
{
    /// <summary>
    /// Represents a codec capable of converting an xml document into many different types of objects.
    /// </summary>
    public abstract class XmlFileCodec
    {
        /// <summary>
        /// Reads the data in the xml file as objects, passing each to the specified object.
        /// </summary>
        /// <param name="reader">Contains an xml document of tags.</param>
        /// <param name="action">Work line to receive each of the objects generated from the xml node.</param>
        /// <remarks>Each root level element will be passed to the specified action. Typically each of these root level elements
        /// will be of the same type, however this is not required.</remarks>
        public abstract void XmlToObjects(XmlReader reader, Action<object> action);

        /// <summary>
        /// Writes the objects to an xml document.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="objects"></param>
        public abstract void ObjectsToXml(XmlWriter writer, DynamicArray<object> objects);

        /// <summary>
        /// Reads the data in the xml file as objects, passing each to the specified object.
        /// </summary>
        /// <param name="xml">String containing an xml document of tags.</param>
        /// <param name="action">Work line to receive each of the objects generated from the xml node.</param>
        public void XmlToObjects(string xml, Action<object> action)
        {
            // Only the action is checked here; a null xml string is left to the StringReader
            // constructor.
            if (action == null) throw new ArgumentNullException("action");
            using (var sr = new StringReader(xml))
            using (var reader = new XmlTextReader(sr))
            {
                // Clearing the resolver stops the reader from fetching external DTDs or entities
                // that the document references.
                reader.XmlResolver = null;
                XmlToObjects(reader, action);
            }
        }

        /// <summary>
        /// Reads the data in the xml file reader as objects, passing each to the specified object.
        /// </summary>
        /// <param name="reader">Text reader containing an xml document of tags.</param>
        /// <param name="action">Work line to receive each of the objects generated from the xml node.</param>
        public void XmlToObjects(TextReader reader, Action<object> action)
        {
            // Both arguments are checked up front, before the reader is wrapped.
            if (reader == null) throw new ArgumentNullException("reader");
            if (action == null) throw new ArgumentNullException("action");
            using (var xmlReader = new XmlTextReader(reader))
            {
                // Same as the string overload: external references in the document are never
                // resolved.
                xmlReader.XmlResolver = null;
                XmlToObjects(xmlReader, action);
            }
        }
    }
}
