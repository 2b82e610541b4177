/*
 * Converts objects to and from XML text or streams through IXmlConverter implementations, passing
 * the shared XmlSerializer to each. ISerializeable objects are first packed into a pack object and
 * then written by PackConverter. Reading runs the other way: it fills a PackDictionary from
 * PackDictionary.Get and unpacks it into the target. Both converters are public static fields read
 * on every call, so replacing one changes all later conversions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Brineria.Game.Xml;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public static class XmlUtils
	{
		/// <summary>
		/// Produces indented output with CRLF line breaks and also replaces line breaks inside
		/// content. CloseOutput false leaves the underlying writer open when the XmlWriter is
		/// disposed.
		/// </summary>
		private static readonly XmlWriterSettings xmlSettings = new XmlWriterSettings()
		{
			Indent = true,
			NewLineChars = "\r\n",
			Encoding = Encoding.UTF8,
			NewLineHandling = NewLineHandling.Replace,
			CloseOutput = false
		};
		
		public static IXmlSerialzier XmlSerializer = new XmlSerialzier();
		public static IXmlConverter<IPackObject> PackConverter = new PackXmlConverter();
		
		
		public static string ToXml<T>(this IXmlConverter<T> converter, T value, string root = "Root", XmlWriterSettings settings = null)
		{
			if(settings == null)
			{
				settings = xmlSettings;
			}
            
			using (StringWriter writer = new StringWriter())
			{
				using (XmlWriter xml = XmlWriter.Create(writer, settings))
				{
					// The converter writes only the content, so this call supplies the single root
					// element, and a null root also falls back to "Root".
					xml.WriteStartElement(root ?? "Root");
                    
					converter.WriteXml(xml, value, XmlSerializer);
                    
					xml.WriteEndElement();
				}
                
				// Read after the inner using has disposed the XmlWriter, which flushes its
				// remaining output into the StringWriter first.
				return writer.ToString();
			}
		}
		
		public static string ToXml(this ISerializeable instnace, string root = "Root", XmlWriterSettings settings = null)
		{
			using (IPackObject pack = PackFactory.Get())
			{
				PackUtils.Pack(instnace, pack);
				return PackConverter.ToXml(pack, root, settings);
			}
		}
		
		public static void FromXml(this IDeserializable instance, string xml)
		{
			using (PackDictionary pack = PackDictionary.Get())
			{
				PackConverter.FromXml(xml, pack);
				PackUtils.Unpack(instance, pack);
			}
		}
		
		public static T FromXml<T>(string xml, T instance = default(T))
		{
			using (PackDictionary pack = PackDictionary.Get())
			{
				PackConverter.FromXml(xml, pack);
				return PackUtils.Unpack<T>(pack, instance);
			}
		}
		
		public static object FromXml(Stream stream, Type objectType)
		{
			using (PackDictionary pack = PackDictionary.Get())
			{
				using (XmlReader reader = XmlReader.Create(stream))
				{
					// MoveToContent skips any declaration, comments and whitespace, so the
					// converter starts on the root element.
					reader.MoveToContent();
					
					PackConverter.ReadXml(reader, pack, XmlSerializer);
					return PackUtils.Unpack(pack, objectType);
				}
			}
		}
		
		public static T FromXml<T>(this IXmlConverter<T> converter, string xml, T instance = default(T))
		{
			using (StringReader stringReader = new StringReader(xml))
			{
				using (XmlReader reader = XmlReader.Create(stringReader))
				{
					reader.MoveToContent();
					
					return converter.ReadXml(reader, instance, XmlSerializer);
				}
			}
		}
		
		public static T FromXml<T>(this IXmlConverter<T> converter, Stream stream, T instance = default(T))
		{
			using (XmlReader reader = XmlReader.Create(stream))
			{
				reader.MoveToContent();
				
				return converter.ReadXml(reader, instance, XmlSerializer);
			}
		}
	}
}
