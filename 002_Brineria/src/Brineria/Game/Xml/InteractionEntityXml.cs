using Brineria.Game.AI;
using Brineria.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
    public class InteractionEntityXml : XConverter<InteractionEntity>
    {
        #region Static
        protected static InteractionEntityXml def;
        #endregion

        /// <summary>The &apos;ID&apos; attribute in the element.</summary>
        public XName ID = "id";

        /// <summary>The &apos;secondary key&apos; attribute in the element.</summary>
        public XName SecondaryKey = "name";

        /// <summary>The &apos;animation&apos; attribute in the element.</summary>
        public XName Animation = "animation";

        /// <summary>The &apos;professional ID&apos; attribute in the element.</summary>
        public XName ProfessionalID = "prof";

        /// <summary>The &apos;male costume ID&apos; attribute in the element.</summary>
        public XName MaleCostumeID = "maleCostume";

        /// <summary>The &apos;female costume ID&apos; attribute in the element.</summary>
        public XName FemaleCostumeID = "femaleCostume";

        /// <summary>The &apos;complete effect&apos; attribute in the element.</summary>
        public XName xCompleteEffect = "completeEffect";

        /// <summary>The &apos;Items&apos; attribute in the element.</summary>
        public XName Items = "items";
        /// <summary>
        /// Newer item format whose entries map a bone name to an item id; when present it takes
        /// precedence over 'items'.
        /// </summary>
        public XName ItemsNew = "items_n";

        /// <summary>The &apos;Items&apos; separator.</summary>
        public char itemsSeparator = ',';
        #region Protected

        /// <summary>The &quot;tags&quot; attribute in the element.</summary>
        private XName xTags = "tags";

        /// <summary>The tag separator.</summary>
        public char TAG_SEPARATOR = ' ';

        #endregion

        #region Constructors

        public InteractionEntityXml(XName name) : base(name)
        {


        }

        public InteractionEntityXml() : this("Interaction")
        {


        }
        #endregion
        #region Properties
        public static InteractionEntityXml Default
        {
            get { return def ?? (def = new InteractionEntityXml()); }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Converts the specified element into the corresponding entity.
        /// </summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override InteractionEntity ToObject(XElement xml)
        {
            InteractionEntity entity = new InteractionEntity();
            {
                // parse ID, secondaryKey, animation, tags
                entity.ID = (int?)xml.Attribute(ID) ?? 0;
                entity.secondaryKey = (string)xml.Attribute(SecondaryKey);
                entity.animation = (string)xml.Attribute(Animation);
                entity.professionalID = (int?)xml.Attribute(ProfessionalID) ?? 0;
                entity.maleSuitTextureID = (int?)xml.Attribute(MaleCostumeID) ?? 0;
                entity.femaleSuitTextureID = (int?)xml.Attribute(FemaleCostumeID) ?? 0;
                entity.completeEffect = (string)xml.Attribute(xCompleteEffect) ?? string.Empty;
            }
            // A missing tags attribute is treated as empty, so no tags are added.
            entity.tags += XmlFormat.Split((string)xml.Attribute(xTags) ?? string.Empty, TAG_SEPARATOR);

            // Entity status
            entity.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
            {
                // parse items
                string itemsCsv = (string)xml.Attribute(ItemsNew);
                // The new format is read first; the legacy 'items' attribute is consulted only
                // when 'items_n' is absent or empty.
                if (!BRARIMEX.TextUtils.IsNullOrEmpty(itemsCsv))
                {
                    List<string> items = XmlFormat.Split(itemsCsv, itemsSeparator);
                    for (int i = 0; i < items.Count; i++)
                    {
                        string[] tokens = items[i].Split('=');
                        // Malformed entries are skipped silently; each kept entry adds to both
                        // lists so that items[i] pairs with attachBones[i].
                        if (tokens.Length != 2) continue;
                        string boneString = tokens[0];
                        string itemIDString = tokens[1];

                        int itemId;
                        {
                            if (BRARIMEX.TextUtils.IsNullOrEmpty(boneString) || !int.TryParse(itemIDString, out itemId)) continue;
                        }
                        // The lists are created only when a valid entry exists, so an entity
                        // without items keeps them null.
                        if (null == entity.attachBones) entity.attachBones = new List<string>();
                        if (null == entity.items) entity.items = new List<int>();

                        entity.items.Add(itemId);
                        entity.attachBones.Add(boneString);
                    }
                }
                else
                {
                    itemsCsv = (string)xml.Attribute(Items);
                    if (!BRARIMEX.TextUtils.IsNullOrEmpty(itemsCsv))
                    {
                        List<string> items = XmlFormat.Split(itemsCsv, itemsSeparator);
                        for (int i = 0; i < items.Count; i++)
                        {
                            string[] tokens = items[i].Split('=');
                            if (tokens.Length != 2) continue;
                            string boneString = tokens[0];
                            string itemIDString = tokens[1];
                            // In the legacy format the bone is a number, converted to a position
                            // name through PeopleItemPosition.
                            int bone; if (!BRARIMEX.TextUtils.IsNullOrEmpty(boneString) && int.TryParse(boneString, out bone))
                            {
                                int itemId;
                                {
                                    if (!int.TryParse(itemIDString, out itemId)) continue;
                                }
                                if (null == entity.items) entity.items = new List<int>();
                                if (null == entity.attachBones) entity.attachBones = new List<string>();

                                entity.items.Add(itemId);
                                entity.attachBones.Add(PeopleItemPosition.FromInt(bone));
                            }
                        }
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Converts the specified entity into the corresponding element.
        /// </summary>
        /// <param name="value">The entity.</param>
        /// <returns>An element parsed from the specified entity.</returns>
        public override XElement ToXml(InteractionEntity value)
        {
            // Serialization is not supported; this always returns null.
            return null;
        }
        #endregion
    }
}
