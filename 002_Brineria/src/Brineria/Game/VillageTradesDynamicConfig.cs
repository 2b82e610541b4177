/*
 * Holds the balance numbers for village trades and fills them from a serialized pack in
 * Deserialize. Plain numbers and range bounds are read with Ref, each range split into separate
 * Min and Max keys. The two lists and the two bonus maps are replaced only when their key is
 * present, and bonus maps are keyed by trade-type name. Fields keep their initial values until
 * Deserialize assigns them.
 */
using System.Collections.Generic;
using Brineria.Game.Trades;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// Server-tunable balance of village trades; each value is read from the key of its own name.
	/// </summary>
	public class VillageTradesDynamicConfig : IDeserializable
	{
		/// <summary>
		/// The tier, time and item-count maxima and the super-fast scale start at 1; the other
		/// numbers start at 0.
		/// </summary>
		public float villageDifficultyTierMax = 1f;
		public float villageDifficultyTierWeight;
		public float villageDifficultyTimeMax = 1f;
		public float villageDifficultyTimeWeight;
		public float villageDifficultyQtWeight;
		public float villageDifficultyItemsCountWeight;
		public float villageDifficultyItemsCountMax = 1f;
		public float villageForcedDifficultyScale;
		public int villageForcedMaxCount;
		public int villageSubItemsLimit;
		public float villageSuperFastItemsScale = 1f;
		public float villageSuperFastProbability;
		public RangeFloat balanceScale;
		public float xpRewardTime;
		public float moneyRewardTime;
		/// <summary>
		/// Starts as the range 1 to 1 until the Min and Max keys are read.
		/// </summary>
		public RangeFloat rewardScale = new RangeFloat(1f, 1f);
		public Dictionary<PlayerTradeType, float> rewardBonus = new Dictionary<PlayerTradeType, float>();
		public DynamicArray<float> tierWeight = new DynamicArray<float>();
		public DynamicArray<int> VillageItemInTrades = new DynamicArray<int>();
		public Dictionary<PlayerTradeType, float> visitRewardBonus = new Dictionary<PlayerTradeType, float>();

		public void Deserialize(IPackReadOnly info, ISerializationContext context)
		{
			info.Ref("villageDifficultyTierMax", ref villageDifficultyTierMax);
			info.Ref("villageDifficultyTierWeight", ref villageDifficultyTierWeight);
			info.Ref("villageDifficultyTimeMax", ref villageDifficultyTimeMax);
			info.Ref("villageDifficultyTimeWeight", ref villageDifficultyTimeWeight);
			info.Ref("villageDifficultyQtWeight", ref villageDifficultyQtWeight);
			info.Ref("villageDifficultyItemsCountWeight", ref villageDifficultyItemsCountWeight);
			info.Ref("villageDifficultyItemsCountMax", ref villageDifficultyItemsCountMax);
			info.Ref("villageForcedDifficultyScale", ref villageForcedDifficultyScale);
			info.Ref("villageForcedMaxCount", ref villageForcedMaxCount);
			info.Ref("villageSubItemsLimit", ref villageSubItemsLimit);
			info.Ref("villageSuperFastItemsScale", ref villageSuperFastItemsScale);
			info.Ref("villageSuperFastProbability", ref villageSuperFastProbability);
			// A range is stored as two keys, so min and max are read independently of each other.
			info.Ref("balanceScaleMin", ref balanceScale.min);
			info.Ref("balanceScaleMax", ref balanceScale.max);
			info.Ref("xpRewardTime", ref xpRewardTime);
			info.Ref("moneyRewardTime", ref moneyRewardTime);
			info.Ref("rewardScaleMin", ref rewardScale.min);
			info.Ref("rewardScaleMax", ref rewardScale.max);

			PackValue value;
			// Cleared before unpacking so a repeated Deserialize replaces the list instead of
			// appending to it; an absent key keeps the old list.
			if (info.Get("tierWeight", out value))
			{
				tierWeight.Clear();
				context.UnpackList(value, tierWeight);
			}
			if (info.Get("VillageItemInTrades", out value))
			{
				VillageItemInTrades.Clear();
				context.UnpackList(value, VillageItemInTrades);
			}
			// Both maps go through ReadBonus, so the same parsing rules hold for visit and regular
			// rewards.
			if (info.Get("visitRewardBonus", out value))
				ReadBonus(value, context, visitRewardBonus);
			if (info.Get("rewardBonus", out value))
				ReadBonus(value, context, rewardBonus);
		}

		/// <summary>
		/// Reads a bonus per trade type, keyed by the type's name.
		/// </summary>
		static void ReadBonus(PackValue value, ISerializationContext context, Dictionary<PlayerTradeType, float> result)
		{
			// Unpacked into a string-keyed map first, because the pack names each trade type as
			// text.
			var bonus = new Dictionary<string, float>();
			context.UnpackDictionary(value, bonus);
			// The target is cleared only after the new pairs are unpacked, and only when the key
			// was present at all.
			result.Clear();
			foreach (var pair in bonus)
			{
				PlayerTradeType type;
				// Names match case-insensitively and names that do not parse are dropped;
				// Enum.TryParse also accepts numeric strings such as "2".
				if (System.Enum.TryParse(pair.Key, true, out type))
					result[type] = pair.Value;
			}
		}
	}
}
