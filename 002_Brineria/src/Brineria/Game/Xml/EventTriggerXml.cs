/*
 * Reads a Trigger element's four integer attributes into an EventTrigger, casting two of them to
 * the TriggerType and EventTriggerAction enums.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
	public class EventTriggerXml : XConverter<EventTrigger>
	{
		protected static EventTriggerXml defaultConverter;

		public XName xID = "id";
		public XName xRefID = "ref_id";
		public XName xTriggerType = "trigger_type";
		public XName xAction = "type";

		public EventTriggerXml() : this("Trigger")
		{
		}

		public EventTriggerXml(string name) : base(name)
		{
		}

		public static EventTriggerXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new EventTriggerXml()); }
		}

		public override EventTrigger ToObject(XElement xml)
		{
			var obj = new EventTrigger();
			obj.ID = xml.Attribute(xID).AsInt() ?? 0;
			obj.refID = xml.Attribute(xRefID).AsInt() ?? 0;
			// The attribute trigger_type fills type, while the attribute named type fills action.
			// Any missing value becomes 0 before the cast.
			obj.type = (TriggerType)(xml.Attribute(xTriggerType).AsInt() ?? 0);
			obj.action = (EventTriggerAction)(xml.Attribute(xAction).AsInt() ?? 0);
			return obj;
		}
	}
}
