using Brineria.Game;
using Brineria.Xml;
using System;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
    /// <summary>A xml converter for <see cref="ItemTradeItemEntity"/>.</summary>
    public class ItemTradeItemEntityXml : XConverter<ItemTradeItemEntity>
    {
        #region Public Static Variables

        /// <summary>The &quot;id&quot; attribute in the element.</summary>
        public XName xID = "id";

        /// <summary>The &quot;item_ids&quot; attribute in the element.</summary>
        public XName xTrades = "item_ids";

        /// <summary>The &quot;PriceItem&quot; attribute in the element.</summary>
        public XName xPriceItem = "PriceItem";

        /// <summary>The &apos;bonus&apos; attribute in the element.</summary>
        public XName xBonus = "bonus";

        /// <summary>The &apos;buy&apos; attribute in the element.</summary>
        public XName xBuy = "buy";


        #endregion
        #region Public Instance Variables

        /// <summary>A converter for quantity in range [Min,Max].</summary>
        public RangeInt32Xml countParser;

        /// <summary>The Price Item.</summary>
        public GameEntityXml priceItemConverter;

        /// <summary>A converter for reputation level in range [Min,Max].</summary>
        public RangeInt32Xml reputationParser;

        #endregion

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static ItemTradeItemEntityXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static ItemTradeItemEntityXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ItemTradeItemEntityXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemTradeItemEntityXml"/> class.</summary>
        public ItemTradeItemEntityXml() : this("Item")
        {
        }

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemTradeItemEntityXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public ItemTradeItemEntityXml(string name) : base(name)
        {
            // No defaults are set here, so absent count and reputation bounds fall back to
            // RangeInt32Xml's own.
            countParser = new RangeInt32Xml
            {
                xMin = "min_count",
                xMax = "max_count"
            };

            reputationParser = new RangeInt32Xml
            {
                xMin = "min_trader_reputation_level",
                xMax = "max_trader_reputation_level"
            };
            priceItemConverter = new GameEntityXml("PriceItem")
            {
                xType = "entity",
                xID = "object_id"
            };
        }

        #endregion

        #region Methods
        /// <summary>Converts the specified element to the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override ItemTradeItemEntity ToObject(XElement xml)
        {
            ItemTradeItemEntity result = new ItemTradeItemEntity();
            result.ID = xml.Attribute(xID).AsInt() ?? 0;
            result.bonus = xml.Attribute(xBonus).AsInt() ?? 0;
            result.count = countParser.ToObject(xml);
            // ItemTradeType
            {
                // buy="1" maps to trade type 0 and any other value or absence maps to 1; the cast
                // depends on that enum ordering.
                ItemTradeType type = (ItemTradeType)(((int?)xml.Attribute(xBuy) ?? 0) == 1 ? 0 : 1);
                result.type = type;
            }
            // Only the first PriceItem child is used.
            result.priceItem = new GameEntityCount(priceItemConverter.ToFirstObject(xml));

            // Item ids are separated by ';', not ','; tokens that are not integers are dropped by
            // TryInt32.
            TextPiece text = (TextPiece)((string)xml.Attribute(xTrades) ?? string.Empty);
            result.items = new DynamicArray<int>();
            text.ParseCSV(";", TextPiece.TryInt32, result.items);
            result.reputation = reputationParser.ToObject(xml);
            return result;
        }
        #endregion
    }
}
