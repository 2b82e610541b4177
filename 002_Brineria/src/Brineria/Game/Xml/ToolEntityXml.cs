/*
 * Reads a tool definition. It takes the id, a numeric type cast to ToolType, the tool's own game
 * entity from the entity and objectid attributes, and the status from "s". It then builds the list
 * of allowed entities from the Item children, using the same attribute names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class ToolEntityXml : Brineria.Xml.XConverter<ToolEntity>
	{
		/// <summary>
		/// Backs Default, which creates the instance on first access and shares it afterwards.
		/// </summary>
		protected static ToolEntityXml mono;


		public XName xType = "type";
		public XName xID = "id";
		public XName xEntityType = "entity";
		public XName xEntityId = "objectid";

		public ToolEntityXml() : this("Tool")
		{
		}

		public ToolEntityXml(XName name) : base(name)
		{
		}

		public static ToolEntityXml Default
		{
			get
			{
				if (mono == null)
				{
					mono = new ToolEntityXml();
				}

				return mono;
			}
		}

		public override ToolEntity ToObject(XElement xml)
		{
			var result = new ToolEntity()
			{
				ID = xml.Attribute(xID).AsInt() ?? 0,
				type = (ToolType)(xml.Attribute(xType).AsInt() ?? 0),
				item = XmlFormat.ToGameEntity(xml, xEntityType, xEntityId),
				allowedItems = new List<GameEntity>()
			};

			result.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");

			// Only direct Item children are read. If there are none, allowedItems stays an empty
			// list, never null.
			var items = xml.Elements("Item");
			foreach (var it in items)
			{
				result.allowedItems.Add(XmlFormat.ToGameEntity(it, xEntityType, xEntityId));
			} 

			return result;
		}
	}
}
