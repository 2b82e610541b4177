/*
 * Converts a road cell to and from an element holding its x and y coordinates and an integer
 * material code. The attribute names live in Meta so the reader and the writer use the same ones.
 */
using System;
using CityBuilder.Roads;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class RoadXml : XConverter<RoadEntity>
	{
		public RoadXml(string name) : base(name)
		{

		}

		public RoadXml() : this("Roads")
		{

		}
		protected static RoadXml defaultConverter;
		public static   RoadXml Default
		{
			get {
				return defaultConverter ?? (defaultConverter = new RoadXml());
			}
		}

		/// <summary>
		/// A missing coordinate reads as -1, and a missing material reads as Dirt.
		/// </summary>
		public override RoadEntity ToObject(XElement xml)
		{
			// Material is stored as the enum's integer value, and a code with no named member is
			// still cast through unchanged.
			return new RoadEntity(
				(int?)xml.Attribute(Meta.X) ?? -1,
				(int?)xml.Attribute(Meta.Y) ?? -1
			)
			{
				MaterialType = (RoadMaterialType)((int?)xml.Attribute(Meta.Material)    ?? (int)RoadMaterialType.Dirt)
			};
		}

		public override XElement ToXml(RoadEntity value)
		{
			return new XElement(XName,
				new XAttribute(Meta.X   , value.RoadCell.X),
				new XAttribute(Meta.Y   , value.RoadCell.Y),
				new XAttribute(Meta.Material, (int)value.MaterialType)
			);
		}

		public static class Meta {
			public const string X        = "x";
			public const string Y        = "y";
			public const string Material = "Material";
		}
	}
}
