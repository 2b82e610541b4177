using Brineria.Game;
using Brineria.Xml;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
    public class ItemCountXml : XConverter<ItemCount>
    {
        public const string ID = "id";
        public const string Count = "amount";

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static ItemCountXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static ItemCountXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ItemCountXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemCountXml"/> class.</summary>
        public ItemCountXml() : this("MC_CollItem")
        {
        }

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemCountXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public ItemCountXml(string name) : base(name)
        {
        }

        #endregion

        #region Methods
        /// <summary>Converts the specified element to the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override ItemCount ToObject(XElement xml)
        {
            int itemID = (int?)xml.Attribute(ID) ?? 0;

            // Entries with a missing, zero or negative id are discarded by returning null.
            if (itemID <= 0)
            {
                return null;
            }

            ItemCount result = new ItemCount(itemID);
            // A missing amount gives a count of 0 rather than rejecting the entry.
            result.Count = (int?)xml.Attribute(Count) ?? 0;
            return result;
        }

        /// <summary>
        /// Converts the specified entity into its corresponding element.
        /// </summary>
        /// <param name="value">The entity.</param>
        /// <returns>An element parsed from the specified entity.</returns>
        public override XElement ToXml(ItemCount value)
        {
            // Writes the same id and amount attributes that ToObject reads.
            return new XElement
            (
                XName,
                new XAttribute(ID, value.ItemID),
                new XAttribute(Count, value.Count)
            );
        }
        #endregion
    }
}
