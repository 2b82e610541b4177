/*
 * Converts a player's trade state to and from a Trades element. Village and world trades go into
 * child elements through the shared PlayerTradeXml and WorldTradeXml converters. The refresh timer
 * id, the balance scale, the quest-linked trade ids and the forced-trade difficulties are stored
 * as attributes, with both lists joined by ';'.
 */
using System;
using System.Xml.Linq;

using Brineria.Xml;
using Brineria.Game.Trades;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
	public class PlayerTradesXml : XConverter<PlayerTrades>
	{
		public XConverter<PlayerTrade> playerTradeXml;
		public XConverter<WorldTrade> worldTradeXml;

		public PlayerTradesXml() : this("Trades") {}

		public     XName            xWorldTradesRefreshTimerID = "wtRefreshID";
		public     XName            xVillageTrades             = "VillageTrades";
		public     XName            xWorldTrades               = "WorldTrades";

		public     XName            xIndex                     = "index";
		public     XName            xTradeIds                  = "trades";
		public     XName            xForcedTrades              = "forced";
		private    XName            xDifficultyScale           = "balance";

		public PlayerTradesXml(string name) : base(name)
		{
			playerTradeXml = PlayerTradeXml    . Default;
			worldTradeXml  = WorldTradeXml     . Default;
		}

		protected static PlayerTradesXml defaultConverter;
		public static   PlayerTradesXml Default
		{
			get {
				return defaultConverter ?? (defaultConverter = new PlayerTradesXml());
			}
		}

		public override PlayerTrades ToObject(XElement xml)
		{
			// A null element gives an empty PlayerTrades instead of failing.
			if (xml == null) {
				return new PlayerTrades(null);
			}

			PlayerTrades o = new PlayerTrades(null);
			o.SetWorldTradesRefreshTimerID((int?)xml.Attribute(xWorldTradesRefreshTimerID) ?? 0);

			XElement tradesXml = xml.Element(xVillageTrades);
			if (tradesXml != null)
			{
				// Child trades are added to collections the new object already holds, and a
				// missing section adds nothing.
				playerTradeXml.ToObjects(tradesXml, o.VillageTrades);
			}

			tradesXml = xml.Element(xWorldTrades);
			if (tradesXml != null)
			{
				worldTradeXml.ToObjects(tradesXml, o.WorldTrades);
			}

			o.tradeIds     = new DynamicArray<int>();
			// Quest-linked trade ids are kept only in this id list; they are not turned back into
			// village trade objects.
			XmlFormat.Split<int>((string)xml.Attribute(xTradeIds) ?? string.Empty, ';', int  .TryParse, o.tradeIds);

			o.forcedTradesDifficulty = new DynamicArray<float>();
			XmlFormat.Split<float>((string)xml.Attribute(xForcedTrades) ?? string.Empty, ';', float.TryParse, o.forcedTradesDifficulty);

			o.DifficultyScale        = (xml.Attribute(xDifficultyScale).AsFloat() ?? 0f);

			return o;
		}

		public override XElement ToXml(PlayerTrades value)
		{
            XElement xml = new XElement(XName);
			// A null value still gives a bare Trades element with no attributes or children.
			if (value == null) {
				return xml;
			}

			xml.Add(new XAttribute(xWorldTradesRefreshTimerID, value.WorldTradesRefreshTimerID));

			xml.Add(new XAttribute(xDifficultyScale,           value.DifficultyScale));

			XElement tradesXml;
			xml.Add(tradesXml = new XElement(xVillageTrades));
			DynamicArray<PlayerTrade> villageTrades = value.ActiveVillageTrades;
			// A pooled list is borrowed for the quest ids and must be given back with Return, but
			// only after ToCSV has read it.
			DynamicArray<int> questIdTrades =  DynamicArray<int>.Lazy.Get();
			for (int i =0; i < villageTrades.size; i++) {
				PlayerTrade trade = villageTrades.array[i];

	            if (trade == null) {
	                continue;
	            }

				// A trade on a quest is saved only as its quest data ID. For example, three trades
				// with one on quest 12 give two VillageTrades children and trades="12".
				if (trade.OnQuest) {
					questIdTrades.Add(trade.GetQuestData().ID);
				}
				else {
					tradesXml.Add(playerTradeXml.ToXml(trade));
				}
			}

			xml.Add(tradesXml = new XElement(xWorldTrades));
			xml.Add(new XAttribute(xTradeIds, (XmlFormat.ToCSV(questIdTrades, ';') ?? string.Empty)));
			xml.Add(new XAttribute(xForcedTrades, (XmlFormat.ToCSV(value.forcedTradesDifficulty, ';') ?? string.Empty)));
			DynamicArray<int>.Lazy.Return(ref questIdTrades);
            // World trades are written into the WorldTrades element that was already attached
            // above.
            worldTradeXml.SerializeTo(tradesXml, value.ActiveWorldTrades);

			return xml;
		}
	}
}
