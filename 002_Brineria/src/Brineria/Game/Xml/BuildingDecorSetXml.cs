/*
 * Converts a named decor set between an element, named DecorSet by default, and a
 * BuildingDecorSet. The set's decor names are stored as one comma-separated attribute and split
 * back into a list when read.
 */
namespace Brineria.Game.Xml
{
	using System.Linq;
	using System.Xml.Linq;

	using Brineria.Xml;
	using Brineria.Game;

	public class BuildingDecorSetXml : XConverter<BuildingDecorSet>
	{
		protected static BuildingDecorSetXml defaultConverter;
		protected XName xName = "name";
		protected XName xDecors = "decors";
		protected XName xId = "id";

		public BuildingDecorSetXml(string name):base(name)
		{
		}

		public BuildingDecorSetXml() : this("DecorSet")
		{
		}
		public static BuildingDecorSetXml Default
		{
			get
			{
				return defaultConverter ?? (defaultConverter = new BuildingDecorSetXml());
			}
		}

		public override BuildingDecorSet ToObject(XElement xml) 
		{
			// The decors attribute must be present, because Split runs on the cast string. "a,b"
			// gives two names, and an empty string gives one empty name.
			return 
				new BuildingDecorSet 
				{ 
					ID = (int?) xml.Attribute(this.xId) ?? 0,
					name = (string) xml.Attribute(this.xName),
					decorNames = ((string)xml.Attribute(this.xDecors)).Split(',').ToList()
				};
		}
		
		public override XElement ToXml(BuildingDecorSet value) 
		{
			var winnerWayList = new XmlFormat.Joiner(",");
			foreach(var point in value.decorNames) {
				winnerWayList.Write(point);
			}

			var xml = new XElement(
				XName,
				new XAttribute(this.xName, value.name),
				new XAttribute(this.xDecors, winnerWayList.Flush()));

			// id is written only when it is positive. Reading an element without id gives 0, so a
			// set with id 0 comes back the same.
			if(value.ID > 0) {
				xml.Add(new XAttribute(this.xId, value.ID));
			}

			return xml;
		}
	}
}
