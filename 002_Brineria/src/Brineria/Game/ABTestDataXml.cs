using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Game.Controllers;
using Brineria.Xml;

namespace Brineria.Game
{
	/// <summary>
	/// Saves the A/B tests a player was last put in: name, group, control flag and attributes.
	/// Actions are not saved; a loaded test has an empty action list and empty attributes when none
	/// were saved.
	/// </summary>
	public class ABTestDataXml : XConverter<ABTestData>
	{
		static readonly XName xName = "name";
		static readonly XName xGroup = "group";
		static readonly XName xControl = "control";
		static readonly XName xAttribute = "Attribute";
		static readonly XName xKey = "key";
		static readonly XName xValue = "value";

		static ABTestDataXml defaultConverter;
		public static ABTestDataXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ABTestDataXml()); }
		}

		public ABTestDataXml() : base("ABTest") { }

		public override ABTestData ToObject(XElement xml)
		{
			var data = new ABTestData
			{
				name = (string)xml.Attribute(xName),
				groupName = (string)xml.Attribute(xGroup),
				inControlGroup = (bool?)xml.Attribute(xControl) ?? false,
				actions = new BRARIMEX.Collections.DynamicArray<ABTestAction>(),
				attributes = new Dictionary<string, string>(),
			};
			foreach (var a in xml.Elements(xAttribute))
			{
				data.attributes[(string)a.Attribute(xKey)] = (string)a.Attribute(xValue) ?? "";
			}
			return data;
		}

		public override XElement ToXml(ABTestData value)
		{
			var xml = new XElement(XName,
				new XAttribute(xName, value.name ?? ""),
				new XAttribute(xGroup, value.groupName ?? ""),
				new XAttribute(xControl, value.inControlGroup));
			if (value.attributes != null)
			{
				foreach (var entry in value.attributes)
				{
					xml.Add(new XElement(xAttribute, new XAttribute(xKey, entry.Key), new XAttribute(xValue, entry.Value ?? "")));
				}
			}
			return xml;
		}
	}
}
