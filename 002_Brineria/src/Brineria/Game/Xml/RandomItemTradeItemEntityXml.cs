/*
 * Reads randomized trade item definitions and integer or float ranges from XML; every ToXml here
 * throws NotSupportedException. RandomItemTradeItemEntityXml takes each field from attributes of
 * one element, passing the tier and count ranges to two RangeInt32Xml instances and the price
 * entity to a GameEntityXml. The range converters read a min and max pair, fall back to their
 * configured defaults and can call FixMaxValue after reading.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;

using BRARIMEX;
using Brineria;

namespace Brineria.Game.Xml
{
	public class RandomItemTradeItemEntityXml  : XConverter<RandomItemTradeItemEntity>
	{
		/// <summary>
		/// Only this constructor sets up the range and price converters; an instance built through
		/// the name-taking constructor has them null until they are assigned.
		/// </summary>
		public RandomItemTradeItemEntityXml() : this("RandomItem") {
			tierConverter = new RangeInt32Xml(){
				xMin = "min_tier",
				xMax = "max_tier",
				fixMaxValue = true,
			};
			countParser = new RangeInt32Xml(){
				xMin = "min_count",
				xMax = "max_count",
			};

			priceItemConverter       = new GameEntityXml("PriceItem");
			priceItemConverter.xType = "entity";
			priceItemConverter.xID   = "object_id";
		}

		public     XName       xID  = "id";
		public 	   XName       xLevelRange  = "level_range";
		public 	   XName       xResourceTypeId  = "type";
		public 	   XName       xBonus  = "bonus";
		public 	   XName       xBuy  = "buy";

		public	   RangeInt32Xml				tierConverter;
		public	   RangeInt32Xml				countParser;
		public     GameEntityXml				priceItemConverter;

		public RandomItemTradeItemEntityXml(string name) : base(name) {}

		protected static RandomItemTradeItemEntityXml defaultConverter;
		public static   RandomItemTradeItemEntityXml Default {
			get {
				return defaultConverter ?? (defaultConverter = new RandomItemTradeItemEntityXml());
			}
		}

		public override RandomItemTradeItemEntity ToObject(XElement xml)
		{
			RandomItemTradeItemEntity entity = new RandomItemTradeItemEntity();
			entity.ID = xml.Attribute(xID).AsInt() ?? 0;
			entity.bonus = xml.Attribute(xBonus).AsInt() ?? 0;
			entity.count = countParser.ToObject(xml);
			// Only a buy value of exactly 1 gives Buy; a missing attribute, 0 or any other number
			// gives Sell.
			entity.type = ((int?)xml.Attribute(xBuy) ?? 0) == 1 ? ItemTradeType.Buy : ItemTradeType.Sell;
			entity.priceItem = new GameEntityCount(priceItemConverter.ToFirstObject(xml));
			entity.levelRange = xml.Attribute(xLevelRange).AsInt() ?? 0;
			entity.resourceTypeId = xml.Attribute(xResourceTypeId).AsInt() ?? 0;

			entity.tier = tierConverter.ToObject(xml);
			return entity;
		}

		public override XElement ToXml(RandomItemTradeItemEntity value)
		{
			throw new NotSupportedException();
		}
	}


    public class RangeFloatXml : XConverter<RangeFloat>
    {
		public	float	defaultMin;
		public	float	defaultMax;
		public	bool fixMaxValue;

	    public RangeFloatXml() : this("BoundedValue") { }

	    #region Meta data
		public     XName       xMin  = "min";
		public     XName       xMax  = "max";
		#endregion

		public RangeFloatXml(string name) : base(name) {}

	    public override RangeFloat ToObject(XElement xml)
	    {
			// A missing min or max attribute takes defaultMin or defaultMax, which stay 0 unless
			// the owner sets them.
			RangeFloat t = new RangeFloat() {
				min = xml.Attribute(xMin).AsFloat() ?? defaultMin,
				max = xml.Attribute(xMax).AsFloat() ?? defaultMax,
			};
			if(fixMaxValue) {
				t.FixMaxValue();
			}
			return t;

	    }

	    public override XElement ToXml(RangeFloat value)
	    {
	        throw new NotSupportedException();
	    }
    }

    public class RangeInt32Xml : XConverter<RangeInt32>
    {
		public	int	defaultMin;
		public	int	defaultMax;
		public	bool fixMaxValue;

	    public RangeInt32Xml() : this("BoundedValue") { }

	    #region Meta data
		public      XName       xMin  = "min";
		public      XName       xMax  = "max";
		#endregion

		public RangeInt32Xml(string name) : base(name) {}

	    public override RangeInt32 ToObject(XElement xml)
	    {
			// SaleEntityXml sets both defaults to 1, so an element with neither attribute gives
			// the range 1..1.
			RangeInt32 t = new RangeInt32() {
				min = xml.Attribute(xMin).AsInt() ?? defaultMin,
				max = xml.Attribute(xMax).AsInt() ?? defaultMax,
			};

			// The tier converter turns this step on; the count converter does not.
			if(fixMaxValue) {
				t.FixMaxValue();
			}
			return t;
	    }

	    public override XElement ToXml(RangeInt32 value)
	    {
	        throw new NotSupportedException();
	    }
    }
}
