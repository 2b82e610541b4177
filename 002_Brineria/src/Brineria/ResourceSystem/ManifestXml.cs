/*
 * Reads and writes a manifest as XML: a Manifest root element holding one Resource element per
 * record, with every field stored as an attribute. Serialize walks the manifest's dictionary and
 * writes each record through WriteFileInfoAttributes plus its refs list. Deserialize scans for
 * Resource elements, fills a new record through the ReadResourceInfoAttribute and
 * ReadFileInfoAttribute dispatch, and files it under its key attribute. Zero numbers, an empty
 * type and an invalid hash are left out on write, so they come back as defaults on read.
 */
using System;
using System.Xml;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using NameKey = BRARIMEX.NameKey32;

namespace Brineria.ResourceSystem
{
    public class ManifestXml : ManifestCodec
    {
        /// <summary>
        /// Shared instance; it has no fields of its own.
        /// </summary>
        public static ManifestXml Default = new ManifestXml();

        protected const string MANIFEST_OBJECT                      = "Manifest";
        protected const string RESOURCE_OBJECT                      = "Resource";

        protected const string URI_PROPERTY                         = "uri";
        protected const string TYPE_PROPERTY                        = "type";
        protected const string CRC32_PROPERTY                       = "crc";
        protected const string SIZE_PROPERTY                        = "sz";
        protected const string KEY_PROPERTY                         = "key";
        protected const string VERSION_PROPERTY                     = "ver";
        protected const string REFS_PROPERTY                        = "refs"; // references, separated by ;
        protected const string HASH_PROPERTY                        = "hash";

        public ManifestXml()
            : base()
        {

        }

        /// <summary>
        /// Disposing the XmlTextWriter also closes the output stream. Always returns 0.
        /// </summary>
        public override int Serialize(Manifest manifest, System.IO.Stream output)
        {
            using (var writer = new XmlTextWriter(output, System.Text.Encoding.UTF8))
            {
                writer.Formatting = System.Xml.Formatting.Indented;

                writer.WriteStartDocument();

                writer.WriteStartElement(MANIFEST_OBJECT);

                // Element order follows the dictionary's enumeration, not key order.
                var enumerator = manifest.content.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this.WriteManifestResource(writer, enumerator.Current.Value);
                }

                writer.WriteEndElement();

                writer.WriteEndDocument();
            }

            return 0;
        }

        /// <summary>
        /// Adds to the manifest without clearing it, and a record whose key is already present
        /// replaces the old one. Always returns 0.
        /// </summary>
        public override int Deserialize(Manifest manifest, System.IO.Stream input)
        {
            using (var reader = new XmlTextReader(input))
            {
                // DTDs are rejected and no external resources are resolved while reading.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                reader.MoveToContent();
                while (reader.Read())
                {
                    // Matches by node name only, at any depth. Attributes missing from a Resource
                    // keep their defaults; for example, a missing key attribute files the record
                    // under key 0.
                    var name = reader.Name;
                    switch (name)
                    {
                        case RESOURCE_OBJECT:
                            var resource = new ManifestResourceInfo();
                            this.ReadResourceInfoAttributes(reader, resource);
                            manifest.content[resource.key] = resource;
                            break;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// References go out as one attribute in RefsAsCSV's default ';' form, and the attribute is
        /// left out when the record has none.
        /// </summary>
        protected void WriteManifestResource(XmlWriter writer, ManifestResourceInfo info)
        {
            writer.WriteStartElement(RESOURCE_OBJECT);
            this.WriteFileInfoAttributes(writer, info);

            var refs = info.RefsAsCSV();
            if (refs != null)
            {
                writer.WriteAttributeString(REFS_PROPERTY, refs);
            }

            writer.WriteEndElement();
        }

        protected void WriteFileInfoAttributes(XmlWriter writer, ManifestFileInfo info)
        {
            // Unlike the optional fields below, the key is written even when it is zero.
            writer.WriteStartAttribute(KEY_PROPERTY);
            writer.WriteValue(info.key);
            writer.WriteEndAttribute();

            writer.WriteAttributeString(URI_PROPERTY, info.uri.AsText(true, true, true));

            // An unnamed type is left out, and on read the field keeps its default.
            if (string.IsNullOrEmpty(info.type) == false)
            {
                writer.WriteAttributeString(TYPE_PROPERTY, info.type);
            }

            if (info.version != 0)
            {
                writer.WriteStartAttribute(VERSION_PROPERTY);
                writer.WriteValue(info.version);
                writer.WriteEndAttribute();
            }

            if (info.crc32 != 0)
            {
                writer.WriteStartAttribute(CRC32_PROPERTY);
                writer.WriteValue(info.crc32);
                writer.WriteEndAttribute();
            }

            if (info.size != 0)
            {
                writer.WriteStartAttribute(SIZE_PROPERTY);
                writer.WriteValue(info.size);
                writer.WriteEndAttribute();
            }

            if (info.hash.IsValid)
            {
                writer.WriteStartAttribute(HASH_PROPERTY);
                // The hash is stored in text form and parsed back with Hash128.Parse on read.
                writer.WriteValue(info.hash.ToString());
                writer.WriteEndAttribute();
            }
        }

        protected void ReadFileInfoAttributes(XmlReader reader, ManifestFileInfo info)
        {
            while (reader.MoveToNextAttribute())
            {
                var property = reader.Name;
                this.ReadFileInfoAttribute(reader, property, info);
            }
        }

        protected void ReadResourceInfoAttributes(XmlReader reader, ManifestResourceInfo info)
        {
            while (reader.MoveToNextAttribute())
            {
                var property = reader.Name;
                this.ReadResourceInfoAttribute(reader, property, info);
            }
        }

        /// <summary>
        /// Handles refs here and passes every other attribute to ReadFileInfoAttribute. The calling
        /// loop ignores the returned flag, so unknown attributes are skipped.
        /// </summary>
        protected bool ReadResourceInfoAttribute(XmlReader reader, string property, ManifestResourceInfo info)
        {
            switch(property)
            {
                case REFS_PROPERTY:
                    {
                        // Example: "5;9" splits into two pieces, giving refs [5, 9]. Each piece is
                        // parsed as a 64-bit integer and then cast to uint.
                        var refContents = reader.ReadContentAsString();
                        var refCSV = new TextPiece(refContents);
                        var refUris = DynamicArray<TextPiece>.Lazy.Get();
                        refCSV.Split(";", refUris);
                        if(refUris.size > 0)
                        {
                            // Sized to the piece count before the keys are appended.
                            info.refs = new DynamicArray<uint>(refUris.size);

                            for(int n = 0; n < refUris.size; n++)
                            {
                                info.refs.AddUnsafe((uint)refUris.array[n].AsInt64());
                            }
                        }
                        // The pooled piece list goes back to its pool once the keys are copied
                        // out.
                        DynamicArray<TextPiece>.Lazy.Return(refUris);
                    }
                    return true;
                default:
                    return this.ReadFileInfoAttribute(reader, property, info);
            };
        }

        /// <summary>
        /// Numeric fields are read as 64-bit values and cast to uint, so values written from uint
        /// come back unchanged. An unknown name returns false and leaves info untouched.
        /// </summary>
        protected bool ReadFileInfoAttribute(XmlReader reader, string property, ManifestFileInfo info)
        {
            switch (property)
            {
                case KEY_PROPERTY:
                    info.key = (uint)reader.ReadContentAsLong();
                    return true;
                case URI_PROPERTY:
                    // Parses the text that AsText(true, true, true) produced on write.
                    info.uri = AssetUri.Parse(reader.ReadContentAsString());
                    return true;
                case TYPE_PROPERTY:
                    info.type = reader.ReadContentAsString();
                    return true;
                case VERSION_PROPERTY:
                    info.version = (uint)reader.ReadContentAsLong();
                    return true;
                case CRC32_PROPERTY:
                    info.crc32 = (uint)reader.ReadContentAsLong();
                    return true;
                case SIZE_PROPERTY:
                    info.size = (uint)reader.ReadContentAsLong();
                    return true;
                case HASH_PROPERTY:
                    info.hash = (UnityHash128)UnityEngine.Hash128.Parse(reader.ReadContentAsString());
                    return true;
                default:
                    return false;
            }
        }
    }
}
