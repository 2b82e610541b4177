/*
 * Reads wildlife drop tables from XML into a WildLifeConfig. Child elements named item_1, item_2
 * and so on each form one group. Every element in a group is read by itemChanceXml into a
 * GameEntityChance using its count, chance and id attributes.
 */
using Brineria.Xml;
using System;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;


#pragma warning disable 1591 // populated by  LinkerSupportAttribute

namespace Brineria.Game.Xml
{
    [LinkerSupport("WildlifeDrop", LinkerSupportBaseType.Class, typeof(WildLifeConfigXml))]
    public class WildLifeConfigXml : XConverter<WildLifeConfig>
    {
        protected static WildLifeConfigXml defaultConverter;

        private GameEntityChanceXml itemChanceXml;

        public XName xID = "id";

        public WildLifeConfigXml() : this("WildlifeDrop")
        {
        }

        public WildLifeConfigXml(string name) : base(name)
        {
            // The nested initializer sets xID on the gameEntityXml object that GameEntityChanceXml
            // already holds instead of assigning a new one. That object must therefore exist once
            // the constructor has run.
            itemChanceXml = new GameEntityChanceXml()
            {
                xCount = "count",
                xChance = "chance",
                gameEntityXml =
                {
                    xID = "id"
                }
            };
        }

        public static WildLifeConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new WildLifeConfigXml()); }
        }

        public override WildLifeConfig ToObject(XElement xml)
        {
            var retVal = new WildLifeConfig();

            retVal.items = new DynamicArray<WildLifeItemConfig>();
            string itemName = "item_";
            int wildLifeItemConfigCounter = 1;
            // Groups are read by consecutive number, and reading stops at the first number with no
            // elements. For example, item_1, item_2 and item_4 give two groups, and item_4 is
            // never read. Several elements with the same name join one group.
            while (true)
            {
                var xCollection = xml.Elements(itemName + wildLifeItemConfigCounter++);
                WildLifeItemConfig wildLifeItemConfig = new WildLifeItemConfig();
                wildLifeItemConfig.items = new DynamicArray<GameEntityChance>();
                foreach (var gameEntityChance in xCollection)
                {
                    wildLifeItemConfig.items.Add(itemChanceXml.ToObject(gameEntityChance));
                }

                // An empty group ends the loop instead of being added, so every stored group has
                // at least one item.
                if (wildLifeItemConfig.items.size <= 0)
                {
                    break;
                }
                retVal.items.Add(wildLifeItemConfig);

                // The counter was already incremented when the tag name was built, so subtracting
                // one gives the group's own number, for example 2 for item_2.
                wildLifeItemConfig.ID = wildLifeItemConfigCounter - 1;
                wildLifeItemConfig.items.TrimExcess();
            }
            retVal.items.TrimExcess();
            return retVal;
        }

        public override XElement ToXml(WildLifeConfig value)
        {
            throw new NotImplementedException();
        }
    }
}
