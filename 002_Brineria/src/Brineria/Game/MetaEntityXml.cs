/*
 * Converts meta entities to and from an element named Meta by default, storing id, property and
 * value as attributes. Default returns one shared instance, built on first access.
 */
using System.Xml.Linq;

namespace Brineria.Game
{
	/// <summary>
	/// Meta entity converter from and to xml
	/// </summary>
	public class MetaEntityXml : Brineria.Xml.XConverter<MetaEntity>
	{
		protected static MetaEntityXml defaultConverter;

		public MetaEntityXml() : this("Meta") {}
		public MetaEntityXml(XName name) : base(name){}
		public static MetaEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new MetaEntityXml()); }
		}
		private XName xId = "id";
		private XName xProperty = "property";
		private XName xValue = "value";

		#region -- CRUD --

		public override MetaEntity ToObject(XElement xml)
		{
			// id is cast straight to int, so a missing id attribute throws. A missing property or
			// value attribute becomes null instead.
			var metaEntity = new MetaEntity
			{
				ID = (int) xml.Attribute(xId),
				property = (string) xml.Attribute(xProperty),
				value = (string) xml.Attribute(xValue),
			};
			return metaEntity;
		}

		public override XElement ToXml(MetaEntity value)
		{
			var element = new XElement(XName,
				new XAttribute(xId, value.ID),
				new XAttribute(xProperty, value.property),
				new XAttribute(xValue, value.value)
			);

			return element;
		}
		#endregion

	}

}
