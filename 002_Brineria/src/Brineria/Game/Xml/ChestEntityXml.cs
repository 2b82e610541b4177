/*
 * Read-only XML converters for chests and chest balance data. ChestEntityXml reads a chest's own
 * attributes, then passes its Reward child to the random-item, fixed-item and visible-item
 * converters, so one Reward element feeds three lists. ItemChestRewardXml and
 * RandomItemChestRewardXml each parse one reward entry with its count, level bounds, group and
 * always-drop flag. ChestsConfigXml collects four entity chance lists from a balance element.
 * Every ToXml throws NotSupportedException, and each Default instance is built on first access and
 * then reused.
 */
using System;
using System.Xml.Linq;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
	public class ChestEntityXml : XConverter<ChestEntity>
	{
		protected static ChestEntityXml defaultConverter;
		/// <summary>
		/// The slot range comes from the min_item_slot and max_item_slot attributes on the chest
		/// element itself, not from a child.
		/// </summary>
		public XConverter<RangeInt32> countConverter;

		public ChestEntityXml()
			: this("Chest")
		{
		}

		public XName xID = "id";
		public XName xItemId = "item_id";
		public XName xUnlockTime = "unlock_time";
		public XName xReward = "Reward";
		public XName xMinCoinsReward = "min_coins";
		public XName xMaxCoinsReward = "max_coins";
		public XName xMinMoneyReward = "min_money";
		public XName xMaxMoneyReward = "max_money";
		public XName xAltarDecor = "altar_decor_id";
		public XName xView3d = "view_3d";
		private GameEntityCountXml visibleRewardXml;

		public ChestEntityXml(string name)
			: base(name)
		{
			countConverter = new RangeInt32Xml() {xMin = "min_item_slot", xMax = "max_item_slot"};
			// Visible items are VisibleItem children of the Reward element: type is in entity, id
			// in objectid and count in count. An entry without a type falls back to defaultType.
			visibleRewardXml = new GameEntityCountXml("VisibleItem") {xType = "entity", xID = "objectid", xCount = "count", defaultType = 5};
		}

		public static ChestEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ChestEntityXml()); }
		}

		public override ChestEntity ToObject(XElement xml)
		{
			var chest = new ChestEntity();
			chest.ID = xml.Attribute(xID).AsInt() ?? 0;
			chest.itemId = xml.Attribute(xItemId).AsInt() ?? 0;
			chest.altarDecorId = xml.Attribute(xAltarDecor).AsInt() ?? 0;
			chest.unlockTime = xml.Attribute(xUnlockTime).AsInt() ?? 0;
			chest.slotsCount = countConverter.ToObject(xml);
			// A missing view_3d attribute is parsed as an empty string rather than null.
			chest.view3D = AssetUri.Parse((string)xml.Attribute(xView3d) ?? string.Empty);

			// Without a Reward child, reward and visibleReward are left as the new ChestEntity
			// holds them.
			XElement xRewards = xml.Element(xReward);
			if (xRewards != null)
			{
				// The list is created only if the new chest does not already hold one, so both
				// AddRange calls append to the same list.
				if (chest.reward == null)
				{
					chest.reward = new DynamicArray<BaseChestReward>();
				}
				// Random-item entries (Item children) are appended before fixed-item entries
				// (RewardItem children), so reward keeps that order.
				chest.reward.AddRange((System.Collections.ICollection)RandomItemChestRewardXml.Default.ToDynamicArray(xRewards));
				chest.reward.AddRange((System.Collections.ICollection)ItemChestRewardXml.Default.ToDynamicArray(xRewards));
				// The visible list falls back to an empty array when ToDynamicArray yields null.
				chest.visibleReward = visibleRewardXml.ToDynamicArray(xRewards) ?? new DynamicArray<GameEntityCount>();
			}
			return chest;
		}

		public override XElement ToXml(ChestEntity value)
		{
			throw new NotSupportedException();
		}
	}

	public class ItemChestRewardXml : XConverter<ItemChestReward>
	{
		protected static ItemChestRewardXml defaultConverter;
		public XConverter<ProbableRewardItem> probableRewardItem;
		public RangeInt32Xml countConverter;
		public RangeInt32Xml levelBoundsConverter;

		public ItemChestRewardXml()
			: this("RewardItem")
		{
		}

		public XName xID = "id";
		public XName xGroup = "group";
		public XName xStrict = "always_drop";

		public ItemChestRewardXml(string name)
			: base(name)
		{
			// The probable reward is parsed from the same element, under this converter's element
			// name. One RewardItem element therefore yields both the item and its count, level
			// bounds, group and always-drop flag.
			probableRewardItem = new ProbableRewardItemXml(name);
			countConverter = new RangeInt32Xml {xMin = "min_count", xMax = "max_count"};
			levelBoundsConverter = new RangeInt32Xml {xMin = "min_level", xMax = "max_level"};
		}

		public static ItemChestRewardXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ItemChestRewardXml()); }
		}

		public override ItemChestReward ToObject(XElement xml)
		{
			var itemReward = new ItemChestReward();
			itemReward.probableReward = probableRewardItem.ToObject(xml);
			itemReward.count = countConverter.ToObject(xml);
			itemReward.levelBounds = levelBoundsConverter.ToObject(xml);
			// group defaults to 0 and always_drop (strict) defaults to false when the attribute is
			// missing.
			itemReward.group = xml.Attribute(xGroup).AsInt() ?? 0;
			itemReward.strict = xml.Attribute(xStrict).AsBool() ?? false;
			return itemReward;
		}

		public override XElement ToXml(ItemChestReward value)
		{
			throw new NotSupportedException();
		}
	}

	public class RandomItemChestRewardXml : XConverter<RandomItemChestReward>
	{
		protected static RandomItemChestRewardXml defaultConverter;
		public XConverter<RangeInt32> tierConverter;
		public RangeInt32Xml countConverter;
		public RangeInt32Xml levelBoundsConverter;

		public RandomItemChestRewardXml()
			: this("Item")
		{
		}

		public XName xCount = "count";
		public XName xLevelRange = "level_range";
		public XName xProbability = "probability";
		public XName xResourceTypeId = "type";
		public XName xGroup = "group";
		public XName xStrict = "always_drop";

		public RandomItemChestRewardXml(string name)
			: base(name)
		{
			// Tier and level bounds are built with fixMaxValue set, while count is not.
			tierConverter = new RangeInt32Xml {xMin = "min_tier", xMax = "max_tier", fixMaxValue = true};
			countConverter = new RangeInt32Xml {xMin = "min_count", xMax = "max_count"};
			levelBoundsConverter = new RangeInt32Xml {xMin = "min_level", xMax = "max_level", fixMaxValue = true};
		}

		public static RandomItemChestRewardXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new RandomItemChestRewardXml()); }
		}

		public override RandomItemChestReward ToObject(XElement xml)
		{
			var reward = new RandomItemChestReward();
			reward.count = countConverter.ToObject(xml);
			// level_range is a single integer, read apart from the min_level/max_level bounds
			// below.
			reward.levelRange = xml.Attribute(xLevelRange).AsInt() ?? 0;
			// probability is read as an integer into Chance, and a missing attribute means 0.
			reward.Chance = xml.Attribute(xProbability).AsInt() ?? 0;
			reward.resourceTypeId = xml.Attribute(xResourceTypeId).AsInt() ?? 0;
			reward.tier = tierConverter.ToObject(xml);
			reward.levelBounds = levelBoundsConverter.ToObject(xml);
			reward.group = xml.Attribute(xGroup).AsInt() ?? 0;
			reward.strict = xml.Attribute(xStrict).AsBool() ?? false;
			return reward;
		}

		public override XElement ToXml(RandomItemChestReward value)
		{
			throw new NotSupportedException();
		}
	}

	public class ChestsConfigXml : XConverter<ChestsConfig>
	{
		protected static ChestsConfigXml defaultConverter;
		/// <summary>
		/// Four entity lists are read from the balance element. Expansion and tool rewards use the
		/// converter's own chance attribute, while both collection lists take their chance from
		/// weight.
		/// </summary>
		public GameEntityChanceXml expansionsXml;
		public GameEntityChanceXml toolsXml;
		public GameEntityChanceXml collectionItemsXml;
		public GameEntityChanceXml collectionChargeItemsXml;

		public ChestsConfigXml()
			: this("ChestBalance")
		{
		}

		public ChestsConfigXml(string name)
			: base(name)
		{
			expansionsXml = new GameEntityChanceXml("expansion_items_reward");
			toolsXml = new GameEntityChanceXml("tool_items_reward");
			collectionItemsXml = new GameEntityChanceXml("collections_items_reward") {xChance = "weight"};
			collectionChargeItemsXml = new GameEntityChanceXml("collections_charge_items_reward") { xChance = "weight" };
		}

		public static ChestsConfigXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new ChestsConfigXml()); }
		}

		public override ChestsConfig ToObject(XElement xml)
		{
			var balance = new ChestsConfig();
			// Each list falls back to an empty array when ToDynamicArray yields null, and
			// TrimExcess is then called on it.
			balance.expansionsRewardChance = expansionsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
			balance.expansionsRewardChance.TrimExcess();
			balance.toolsRewardChance = toolsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
			balance.toolsRewardChance.TrimExcess();
			balance.collectionItemsChance = collectionItemsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
			balance.collectionItemsChance.TrimExcess();
			balance.collectionChargeItemsChance = collectionChargeItemsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
			balance.collectionChargeItemsChance.TrimExcess();
			return balance;
		}

		public override XElement ToXml(ChestsConfig value)
		{
			throw new NotSupportedException();
		}
	}
}
