/*
 * Builds a FlowEntity from a Flow element. Four fixed attributes fill its id, name, flow type and
 * action, and NotFlatPackObjectXml turns the same element into its keyValuePairs.
 */
using System;
using System.Xml.Linq;
using Assets.Project.Game.Entity;
using Brineria.Xml;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.Game.Xml
{
	public class FlowEntityXml : XConverter<FlowEntity>
	{
		protected static FlowEntityXml mono;
		public XName ID = "data_id";
		public XName Name = "name";
		public XName Type = "type";
		public XName Action = "action";

		public FlowEntityXml(XName name) : base(name)
		{
		}

		public FlowEntityXml() : this("Flow")
		{
		}

		public static FlowEntityXml Default
		{
			get { return mono ?? (mono = new FlowEntityXml()); }
		}

		public override FlowEntity ToObject(XElement xml)
		{
			var obj = new FlowEntity();
			obj.id = (int?)xml.Attribute(ID) ?? 0;
			obj.name = (string)xml.Attribute(Name);
			// A missing data_id or type reads as 0. Name and action stay null when absent.
			obj.flowType = (FlowType)((int?)xml.Attribute(Type) ?? 0);
			obj.action = (string)xml.Attribute(Action);

			// A new converter is made on each call, under this converter's own element name.
			var converter = new NotFlatPackObjectXml(XName);
			var parms = converter.ToObject(xml);
			obj.keyValuePairs = parms;
			return obj;
		}
	}
}
