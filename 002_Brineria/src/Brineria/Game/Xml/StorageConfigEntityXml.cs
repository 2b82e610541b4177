/*
 * Reads a storage configuration from one element. The id and type attributes default to 0, and the
 * same element is passed to StorageLevelsEntityXml, which collects its Level children. Only the
 * reading direction is overridden here.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class StorageConfigEntityXml : Brineria.Xml.XConverter<StorageConfigEntity>
	{
		protected static StorageConfigEntityXml defaultConverter;

		public static StorageConfigEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new StorageConfigEntityXml()); }
		}

		public StorageConfigEntityXml() : this("Storage")
		{
		}

		public XName xID = "id";
		public XName xType = "type";

		public StorageConfigEntityXml(string name) : base(name)
		{
		}

		public override StorageConfigEntity ToObject(XElement xml)
		{
			var result = new StorageConfigEntity();

			result.ID = xml.Attribute(xID).AsInt() ?? 0;
			result.type = xml.Attribute(xType).AsInt() ?? 0; 
			// The same element is passed on, so the Level children must sit directly under it.
			result.levels = StorageLevelsEntityXml.Default.ToObject(xml);

			return result;
		}
	}
}
