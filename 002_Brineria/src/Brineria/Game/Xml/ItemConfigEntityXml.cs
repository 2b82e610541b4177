using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class ItemConfigEntityXml : XConverter<ItemConfigEntity>
    {
        #region Public Static Variables

        /// <summary>The &apos;ID&apos; attribute in the element.</summary>
        public XName xID = "id";

        /// <summary>The &apos;storage&apos; attribute in the element.</summary>
        public XName xStorage = "storage";

        /// <summary>The &apos;name&apos; attribute in the element.</summary>
        public XName xName = "name";

        /// <summary>The &apos;sell&apos; attribute in the element.</summary>
        public XName xSell = "sell";

        /// <summary>The &apos;buy&apos; attribute in the element.</summary>
        public XName xBuy = "buy";

        /// <summary>The &apos;min_sale_count&apos; attribute in the element.</summary>
        public XName xMinSaleCount = "min_sale_count";

        /// <summary>The &apos;max_sale_count&apos; attribute in the element.</summary>
        public XName xMaxSaleCount = "max_sale_count";
        
        /// <summary>The &apos;village_gen&apos; attribute in the element.</summary>
        public XName xVillageGen = "village_gen";
                
        /// <summary>The &apos;world_gen&apos; attribute in the element.</summary>
        public XName xWorldGen = "world_gen";

        #endregion
        #region Public Instance Variables

        /// <summary>A converter for sale count in range [Min,Max].</summary>
        public RangeInt32Xml saleCountXml;

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemConfigEntityXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public ItemConfigEntityXml(string name) : base(name)
        {
            // The sale count defaults to exactly one, min and max, when the attributes are absent.
            saleCountXml = new RangeInt32Xml
            {
                xMin = xMinSaleCount,
                xMax = xMaxSaleCount,
                defaultMin = 1,
                defaultMax = 1
            };
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemConfigEntityXml"/> class.</summary>
        public ItemConfigEntityXml() : this("Item")
        {
        }

        #endregion

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static ItemConfigEntityXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static ItemConfigEntityXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ItemConfigEntityXml());
            }
        }

        #endregion
        #region Public Methods

        /// <summary>Converts the specified element into the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override ItemConfigEntity ToObject(XElement xml)
        {
            // Every flag defaults to false and storage to 0 when its attribute is absent.
            ItemConfigEntity result = new ItemConfigEntity();

            // A missing id gives 0, which ItemXml also treats as a fallback config.
            result.ID = xml.Attribute(xID).AsInt() ?? 0;
            // A missing name becomes "N/A" rather than null, so display code always has text.
            result.name = (string)xml.Attribute(xName) ?? "N/A";
            result.storage = xml.Attribute(xStorage).AsInt() ?? 0;
            // The bool casts accept only XML boolean forms such as "true", "false", "1" or "0";
            // anything else throws FormatException.
            result.buy = (bool?)xml.Attribute(xBuy) ?? false;
            result.sell = (bool?)xml.Attribute(xSell) ?? false;
            {
                result.saleCount = saleCountXml.ToObject(xml);
            }

            result.villageGen = (bool?)xml.Attribute(xVillageGen) ?? false;
            result.worldGen   = (bool?)xml.Attribute(xWorldGen) ?? false;

            return result;
        }
        #endregion
    }
}
