/*
 * Reads level-up configuration entries from Level elements, taking an id, a level number and a
 * list of reward items that the loop marks strict. Default returns one shared instance, built on
 * first access.
 */
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// Level up configuraiton for each levelup state
	/// </summary>
	public class LevelUpConfigEntityXml : XConverter<LevelUpConfigEntity>
	{
		protected static LevelUpConfigEntityXml defaultConverter;

		public LevelUpConfigEntityXml() : this("Level") {}

		public LevelUpConfigEntityXml(string name) : base(name)
		{
			// Reward items use their own converter for Item children, with the item id attribute
			// renamed to object_id for this format.
			var rewardItemXml = new ProbableRewardItemXml("Item");
			probableRewardItemXml = rewardItemXml;
			rewardItemXml.rewardItemConverter.xItemID = "object_id";

		}
		public static LevelUpConfigEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new LevelUpConfigEntityXml()); }
		}
		
		public XName xID = "id";
		public XName xLevel = "level";

		
		public XConverter<Jobs.ProbableRewardItem> probableRewardItemXml;
		

		#region -- func --

		public override LevelUpConfigEntity ToObject(XElement xml)
		{
			var cfg = new LevelUpConfigEntity
			{
				ID = xml.Attribute(xID).AsInt() ?? default(int),
				level = xml.Attribute(xLevel).AsInt() ?? default(int),
				reward = probableRewardItemXml.ToDynamicArray(xml)
			};

			// Only the first size slots of the backing array are visited, and the loop sets strict
			// to true on each item it reads from them.
			if (cfg.reward != null)
			{
				for (int i = 0; i < cfg.reward.size; i++)
				{
					Jobs.ProbableRewardItem reward = cfg.reward.array[i];
					reward.strict = true;
				}
			}

            return cfg;
		}
        #endregion

    }
}
