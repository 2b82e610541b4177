/*
 * Converts quest tasks. The element is first parsed as an advanceable objective by AdvanceableXml,
 * and then the task's own id, amount and skip_price attributes are read from the same element.
 * Writing reverses this: the objective converter builds the element, which is then renamed to Task
 * and given the task attributes.
 */
#region

using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Game.Jobs;
using Brineria.Xml;
using UnityEngine;
using XLinq = System.Xml.Linq;

#endregion

namespace Brineria.Game.Xml
{
	public class StaticQuestTaskEntityXml : Brineria.Xml.XConverter<StaticQuestTaskEntity>
	{
		protected static StaticQuestTaskEntityXml defaultConverter;

		public XConverter<AdvanceableBase> advanceableConverter;

		public static StaticQuestTaskEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new StaticQuestTaskEntityXml()); }
		}

		public StaticQuestTaskEntityXml() : this(XLinq::XName.Get("Task"))
		{
		}

		public XName xId = XLinq::XName.Get("id");
		public XName xSkipPrice = XLinq::XName.Get("skip_price");
		public XName xMaxSteps = XLinq::XName.Get("amount");

		public StaticQuestTaskEntityXml(XLinq::XName name) : base(name)
		{
			advanceableConverter = AdvanceableXml.Default;
		}

		public override StaticQuestTaskEntity ToObject(XElement xml)
		{
			AdvanceableBase advanceableObject = advanceableConverter.ToObject(xml);

			// An objective that cannot be parsed is logged and yields null, which
			// StaticQuestEntityXml then skips.
			if (advanceableObject == null)
			{
				Debug.LogError(string.Format("can't parse task {0}", xml));
				return null;
			}

			// The id is required, because the non-nullable int cast throws when the attribute is
			// missing. MaxSteps defaults to 1 and SkipPrice to 0.
			var result = new StaticQuestTaskEntity((int) xml.Attribute(xId))
			{
				Objective = advanceableObject,
				MaxSteps = (int?) xml.Attribute(xMaxSteps) ?? 1,
				SkipPrice = (int?) xml.Attribute(xSkipPrice) ?? 0
			};

			return result;
		}

		public override XElement ToXml(StaticQuestTaskEntity value)
		{
			XElement element = advanceableConverter.ToXml(value.Objective);

			if (element == null)
				return null;

			// The element is renamed because the objective converter names it after itself.
			element.Name = XName;

			// SetAttributeValue replaces any id the objective already wrote, whereas the following
			// Adds throw if amount or skip_price already exists.
			element.SetAttributeValue(xId, value.ID);
			element.Add(new XAttribute(xMaxSteps, value.MaxSteps));
			element.Add(new XAttribute(xSkipPrice, value.SkipPrice));

			return element;
		}
	}
}
