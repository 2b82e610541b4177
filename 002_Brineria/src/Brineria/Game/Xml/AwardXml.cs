/*
 * Reads and writes award data: the xp, dollars and people attributes, plus child reward transfers
 * handled by a nested converter for elements named Reward. On reading, a positive item_id
 * attribute becomes one more reward placed first in the list.
 */
using System;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	using Brineria.Xml;


	public class AwardXml : XConverter<AwardEntity>
	{
		protected static AwardXml defaultConverter;

		public GameEntityTransferXml rewardItem;





		public AwardXml() : this("MC_Award")
		{
		}

		public AwardXml(string name) : base(name)
		{
			rewardItem = new GameEntityTransferXml("Reward");

		}

		public static AwardXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new AwardXml()); }
		}

		public override AwardEntity ToObject(XElement xml) {
			// Missing numeric attributes read as 0. RewardItems falls back to an empty array when
			// the nested converter returns null.
			var r = new AwardEntity {
				Xp = (int?)xml.Attribute(XP) ?? 0,
				Money = (int?)xml.Attribute(Money) ?? 0,
				People = (int?)xml.Attribute(People) ?? 0,
				RewardItems = this.rewardItem.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<GameEntityTransfer>()
			};
			var itemId = (int?) xml.Attribute(ItemID);
			// An item_id that is missing, 0 or negative adds nothing. item_id 12 inserts a player
			// transfer of one item 12 at index 0. ToXml writes no item_id, so that item goes out
			// with the other RewardItems.
			if (itemId!=null && itemId.Value>0) {
				r.RewardItems.Insert(0, GameEntityTransfer.Player(GameEntity.Item(itemId.Value), 1));
			}
			return r;
			
		}

		public override XElement ToXml(AwardEntity value) {
			var xml = new XElement(XName,
				new XAttribute(XP, value.Xp),
				new XAttribute(Money, value.Money),
				new XAttribute(People, value.People)
			);
			this.rewardItem.SerializeStructTo(xml, value.RewardItems);

			return xml;
		}

		public const string XP = "xp";

		public const string Money = "dollars";

		public const string People = "people";

		public const string ItemID = "item_id";
	}
}
