/*
 * Reads mission entities from d_mission elements, mapping short attribute names to reward, price,
 * level and time fields.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// Mission element xml operations
	/// </summary>
	public class MissionXml : XConverter<MissionEntity>
	{
		protected static MissionXml defaultConverter;

		public MissionXml() : this("d_mission") {}
		public MissionXml(string name) : base(name) {}

		public static MissionXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new MissionXml()); }
		}

		public override MissionEntity ToObject(XElement xml)
		{
			// Each attribute defaults to 0 when absent, while a present value that is not an
			// integer makes the int? cast throw. For r_d="200" with no r_xp, MoneyEarn is 200 and
			// XpEarn is 0.
			var mission = new MissionEntity()
			{
				rewardCb = ((int?)xml.Attribute("r_cb") ?? default(int)),
				MoneyEarn = ((int?)xml.Attribute("r_d") ?? default(int)),
				XpEarn = ((int?)xml.Attribute("r_xp") ?? default(int)),
				CoinsPrice = ((int?)xml.Attribute("p_cb") ?? default(int)),
				MoneyPrice = ((int?)xml.Attribute("p_d") ?? default(int)),
				costXp = ((int?)xml.Attribute("p_xp") ?? default(int)),
				level = ((int?)xml.Attribute("level") ?? default(int)),
				Time = ((int?)xml.Attribute("time") ?? default(int))
            };
			return mission;
		}
	}
}
