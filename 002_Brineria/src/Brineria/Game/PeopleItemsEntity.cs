/*
 * Holds the catalogue of items that can be put on NPCs. Items are loaded from and written to XML,
 * each with a name, id, prefab, pose, slot and tags. Lookups find an item's pose by name, an item
 * by id, or a random tagged item for a slot and gender. Each item also registers its prefab path
 * under people_items in a resource tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brineria.Game.Xml;
using Brineria.ResourceSystem;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class PeopleItemsEntity
    {
        public const string XName = "PeopleItems";

        public List<PeopleItemEntity> items;

        public float randomItemChance = 0.3f;

        /// <summary>
        /// Returns the pose of the first item with this name, or 0 when the list is not loaded or
        /// nothing matches.
        /// </summary>
        public int GetItemPose(string itemName)
        {
            if (items == null) return 0;

            var item = items.Find(i => i.name == itemName);

            return item == null ? 0 : item.pose;
        }

        /// <summary>
        /// Turns the gender enum name into an upper-case tag; a member named Female, for example,
        /// becomes the tag FEMALE. It then picks randomly among items in the given slot that carry
        /// both the random-item tag and that gender tag. Requires items to be loaded.
        /// </summary>
        public PeopleItemEntity GetItemEntity(NpcGender gender, string position)
        {
            var genderTag = (Tag)gender.ToString().ToUpper();

            var itemsList = items.FindAll(i => i.slot == position && i.HasTag(GameTags.RANDOM_PEOPLE_ITEM) && i.HasTag(genderTag));

            return itemsList.GetRandom();
        }

        /// <summary>
        /// Writes a PeopleItems root with one child element per item, in list order.
        /// </summary>
        public XDocument Serialize()
        {
            var doc = new XDocument(new XElement(XName));

            var root = doc.Root;

            foreach (var item in items)
            {
                root.Add(item.Serialize());
            }

            return doc;
        }

        /// <summary>
        /// On a parse failure it returns and keeps the previous list. Otherwise it replaces the
        /// list with the Item children of the root, ignoring any other elements.
        /// </summary>
        public void Deserialize(string data)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(data);
            }
            catch
            {
                return;
            }

            XElement root = doc.Root;

            items = new List<PeopleItemEntity>();

            foreach (XElement el in root.Elements("Item"))
            {
                var item = PeopleItemEntity.Deserialize(el);

                items.Add(item);
            }
        }

        /// <summary>
        /// Null when no item has the id.
        /// </summary>
        public PeopleItemEntity GetItemById(int itemId)
        {
            return items.FirstOrDefault(x => x.id == itemId);
        }


    }

    [Serializable]
    public class PeopleItemEntity : IHaveEntityStatus, IHaveTags, IRequireResources
    {
        public const string XName = "Item";

        private const string nameXName = "name";

        private const string prefabXName = "prefabName";

        private const string poseXName = "pose";

        private const string slotXName = "slot";

        private const string tagsXName = "tags";

        private const string idXName = "id";

        public string name;

        public int id;

        public string prefab;

        public int pose;

        public string slot;

        public ObjectWithTags tags;

        #region Implementation of IHaveEntityStatus

        public EntityStatus EntityStatus { get; set; }

        #endregion

        #region Implementation of IHaveTags

        public IObjectWithTags Tags
        {
            get { return tags; }
        }

        #endregion

        /// <summary>
        /// The status is not written.
        /// </summary>
        public XElement Serialize()
        {
            // Tags are written as one space-separated attribute, which matches the separator
            // Deserialize parses.
            return
                new XElement(XName,
                    new XAttribute(nameXName, name),
                    new XAttribute(idXName, id),
                    new XAttribute(prefabXName, prefab),
                    new XAttribute(poseXName, pose),
                    new XAttribute(slotXName, slot),
                    new XAttribute(tagsXName, TagUtility.Try(tags).ToCSV(' '))
                );
        }

        /// <summary>
        /// The pose and id attributes are converted to int and throw if absent, while the string
        /// attributes become null. Status is read from the key s, which Serialize never writes, so
        /// a serialize/deserialize round trip does not carry status.
        /// </summary>
        public static PeopleItemEntity Deserialize(XElement xml)
        {
            var entity = new PeopleItemEntity()
            {
                name = (string)xml.Attribute(nameXName),
                prefab = (string)xml.Attribute(prefabXName),
                pose = (int)xml.Attribute(poseXName),
                slot = (string)xml.Attribute(slotXName),
                id = (int)xml.Attribute(idXName),
                tags = ObjectWithTags.Parse((string)xml.Attribute(tagsXName), ' ')
            };

            entity.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");

            return entity;
        }

        #region Implementation of IRequireResources

        /// <summary>
        /// Joins the people_items folder with the parsed prefab path.
        /// </summary>
        public AssetUri GetPrefabPath()
        {
            return new AssetUri("people_items") + AssetUri.Parse(prefab);
        }

        /// <summary>
        /// Adds a child node for this item and records its prefab path there.
        /// </summary>
        public void WriteResourceTree(ResourceNode node)
        {
            node = node.CreateNode(this);
            node.WritePath(GetPrefabPath());
        }

        #endregion
    }
}
