/*
 * Converts a reward entry that may be granted by chance. A GameEntityTransferXml reads the
 * delivered item from the element's own entity attributes, and optional probability and strict
 * flags sit beside it.
 */
using System;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Xml;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class ProbableRewardItemXml : XConverter<ProbableRewardItem>
	{
		public ProbableRewardItemXml() : this("Item") {}

		public ProbableRewardItemXml(XName name) : base(name)
		{
			rewardItemConverter       = new GameEntityTransferXml("Item");
			rewardItemConverter.xItemID = "objectid";
			rewardItemConverter.xItemType = "entity";
			rewardItemConverter.xCount = "count";
		}

		#region meta

		public     XName       Probability  = "probability";
		public     XName       Strict       = "strict";
		private    XName       xReceiverType	= "receiverType";
		public     XName       xReceiverId	= "receiverId";

		#endregion

		protected static ProbableRewardItemXml defaultConverter;
		public static   ProbableRewardItemXml Default
		{
			get {
				return defaultConverter ?? (defaultConverter = new ProbableRewardItemXml());
			}
		}

		public     GameEntityTransferXml      rewardItemConverter;

		public override ProbableRewardItem ToObject(XElement xml)
		{
			return new ProbableRewardItem(){
				delivery        = rewardItemConverter.ToObject(xml),
				probability     = xml.Attribute(Probability).AsFloat() ?? 0f,
				strict          = (bool?)xml.Attribute(Strict)          ?? false
			};
		}

		public override XElement ToXml(ProbableRewardItem value)
		{
			// The delivery converter builds the element and its attributes; renaming it lets the
			// probability and strict flags join that same element.
			XElement xml = rewardItemConverter.ToXml(value.delivery);
			xml.Name = XName;

			// A probability of 0 or below is left out and reads back as 0.
			if (value.probability > 0) {
				xml.Add(        new XAttribute(Probability, value.probability));
			}

			if (value.strict) {
				// Only true is written, as 1. The reader's bool? cast accepts "1" as true, and a
				// missing attribute reads as false.
				xml.Add(new XAttribute(Strict,      value.strict ? 1 : 0));
			}

			return xml;
		}
	}
}
