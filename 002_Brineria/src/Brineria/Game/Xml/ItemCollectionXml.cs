using Brineria.Game;
using Brineria.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
    /// <summary>A xml converter for <see cref="ItemCollectionEntity"/>.</summary>
    public class ItemCollectionXml : XConverter<ItemCollectionEntity>
    {
        #region Public Static Variables

        /// <summary>The &apos;id&apos; attribute in the element.</summary>
        public const string ID = "id";

        /// <summary>The &apos;name&apos; attribute in the element.</summary>
        public const string Name = "name";

        /// <summary>The &quot;tags&quot; attribute in the element.</summary>
        public const string Tags = "tags";
        
        /// <summary>The &quot;sort_id&quot; attribute in the element.</summary>
        public const string SortID = "sort_id";
        #endregion
        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static ItemCollectionXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static ItemCollectionXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ItemCollectionXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemCollectionXml"/> class.</summary>
        public ItemCollectionXml() : this("MC_Coll")
        {
        }
        #endregion

        #region Public Instance Variables

        /// <summary>The &apos;exchange count&apos; attribute in the element.</summary>
        public XName xMaxExchangeCount = "exchange_count";

        /// <summary>The &apos;MC_CollItem&apos; child element converter.</summary>
        public XConverter<ItemCount> itemCountXml = new ItemCountXml();

        /// <summary>The &apos;Award&apos; child element converter.</summary>
        public XConverter<AwardEntity> awardXml = new AwardXml();

        /// <summary>The &apos;Price_item&apos; child element converter.</summary>
        public XConverter<GameEntityCount> chargeItemConverter;

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemCollectionXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public ItemCollectionXml(string name) : base(name)
        {
            // Price items are read from 'Price_item' children with objectid, entity and count
            // attributes.
            chargeItemConverter = new GameEntityCountXml("Price_item")
            {
                xID = "objectid",
                xType = "entity",
                xCount = "count"
            };
        }

        #endregion

        #region Methods
        /// <summary>Converts the specified xml element into the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override ItemCollectionEntity ToObject(XElement xml)
        {
            // A missing id gives collection 0.
            ItemCollectionEntity entity = new ItemCollectionEntity((int?)xml.Attribute(ID) ?? 0);
            entity.Name = (string)xml.Attribute(Name);
            // Child elements with a non-positive id come back null from ItemCountXml; a missing
            // list becomes an empty list.
            entity.Items = itemCountXml.ToObjectList(xml) ?? new List<ItemCount>(0);
            // A missing Award element passes null to the award converter.
            entity.Award = awardXml.ToObject(xml.Element(awardXml.XName));
            // Collections without sort_id sort after all collections that have one.
            entity.SortIndex = (int?) xml.Attribute(SortID) ?? int.MaxValue;
            entity.ChargeItems = chargeItemConverter.ToDynamicArray(xml) ?? new DynamicArray<GameEntityCount>();
            // A missing exchange_count gives 0.
            entity.MaxExchangeCount = xml.Attribute(xMaxExchangeCount).AsInt() ?? 0;
			entity.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
            // The tags attribute may be absent, so this relies on Split accepting null.
            entity.Tags.AddRange( XmlFormat.Split((string)xml.Attribute(Tags) ,' '));
            return entity;
        }

        /// <summary>Converts the specified entity into the corresponding element.</summary>
        /// <param name="value">The entity.</param>
        /// <returns>An element parsed from the specified entity.</returns>
        public override XElement ToXml(ItemCollectionEntity value)
        {
            XElement xml = new XElement
            (
                XName,
                new XAttribute(ID, value.ID),
                value.Name != null ? new XAttribute(Name, value.Name) : null,
                new XAttribute(Tags, TagUtility.Try(value.Tags).ToCSV(' ') ?? string.Empty),
                new XAttribute(SortID, value.SortIndex),
                new XAttribute(xMaxExchangeCount, value.MaxExchangeCount)
            );
            itemCountXml.SerializeTo(xml, value.Items);
            awardXml.SerializeTo(xml, value.Award);
            for (int i = 0; i < value.ChargeItems.size; i++)
            {
                GameEntityCount chargeItem = value.ChargeItems.array[i];
                // Empty or non-positive price items are dropped, so they do not survive a round
                // trip.
                if (!chargeItem.IsEmpty && chargeItem.count>0)
                {
                    xml.Add(chargeItemConverter.ToXml(chargeItem));
                }
            }
            return xml;
        }
        #endregion
    }
}
