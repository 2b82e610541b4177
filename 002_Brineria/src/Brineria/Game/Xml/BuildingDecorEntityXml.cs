/*
 * Converts a decor entry between an element, named Decor by default, with id and name attributes
 * and a BuildingDecorEntity. A missing id reads as -1 and a missing name as null. Writing needs a
 * non-null decorName, because XAttribute does not accept a null value.
 */
namespace Brineria.Game.Xml
{
	using System.Xml.Linq;

	using Brineria.Xml;

	public class BuildingDecorEntityXml : XConverter<BuildingDecorEntity>
	{
		public BuildingDecorEntityXml() : this("Decor")
		{
		}

		public BuildingDecorEntityXml(string name) : base(name)
		{
		}

		protected static BuildingDecorEntityXml defaultConverter;

		public static BuildingDecorEntityXml Default
		{
			get
			{
				return defaultConverter ?? (defaultConverter = new BuildingDecorEntityXml());
			}
		}

		public override BuildingDecorEntity ToObject(XElement xml) 
		{
			var decorEntity = 
				new BuildingDecorEntity
				{
					ID = (int?)xml.Attribute(ID) ?? -1,
					decorName = (string)xml.Attribute(Name)
				};

			return decorEntity;
		}

		public override XElement ToXml(BuildingDecorEntity value) 
		{
			return new XElement(
				this.XName,
				new XAttribute(ID, value.ID),
				new XAttribute(Name, value.decorName));
		}

		public const string ID = "id";

		public const string Name = "name";
	}
}
