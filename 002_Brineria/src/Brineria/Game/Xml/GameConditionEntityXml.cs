/*
 * Reads and writes game conditions as elements that carry four attributes: entity holds a numeric
 * condition code, objectid an id, value an amount, and tags a space-separated tag list. Reading
 * checks the code, then the private GameConditionEntity switch picks the factory for the matching
 * condition class and attaches the tags. ToXml goes the other way: it tests the value against each
 * condition class in turn, collects a code, id and amount, and builds the element.
 * CMSConditionType holds the codes both directions share.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
    public class GameConditionEntityXml : XConverter<IGameConditionEntity>
    {
        protected static GameConditionEntityXml defaultConverter;

        public XName xEntity = "entity";
        public XName xEntityId = "objectid";
        public XName xValue = "value";

        public GameConditionEntityXml(XName name) : base(name)
        {
        }

        public GameConditionEntityXml() : this("Condition")
        {
        }

        /// <summary>
        /// One shared converter, created on first read and reused after.
        /// </summary>
        public static GameConditionEntityXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new GameConditionEntityXml()); }
        }

        public override IGameConditionEntity ToObject(XElement xml)
        {

            // Without a readable entity code the condition can't be typed, so the element is
            // logged and null is returned.
            int? conditionType = xml.Attribute(xEntity).AsInt();
            if (conditionType == null)
            {
                Debug.LogError(string.Format("condition expected {0}", xml));
                return null;
            }
            // A missing objectid or value reads as 0, and a missing tags attribute as an empty tag
            // list.
            int id = xml.Attribute(xEntityId).AsInt() ?? 0;
            int value = xml.Attribute(xValue).AsInt() ?? 0;
            ObjectWithTags tags = ObjectWithTags.Parse((string) xml.Attribute("tags") ?? string.Empty, ' ');
            // A null from the switch means the code matched no supported case, so the element is
            // logged as unsupported.
            var oret = GameConditionEntity(conditionType.Value, id, value, tags);
            if (oret != null)
                return oret;
            Debug.LogError(string.Format("unsupported condition: {0}", xml));
            return null;


        }

        /// <summary>
        /// Maps a numeric code to a condition built by that class's factory method and stamps the
        /// parsed tags on it. Codes with no case return null. Item-based codes wrap id in
        /// GameEntity.Item. Codes that need only an amount or only an id ignore the other number.
        /// </summary>
        private static IGameConditionEntity GameConditionEntity(int conditionType, int id, int value, ObjectWithTags tags)
        {


            switch ((CMSConditionType) (byte)conditionType)
            {
                case CMSConditionType.ConstructionExist:
                    var oretB = BuildingCondition.Exist(id, value);
                    oretB.tags = tags;
                    return oretB;
                case CMSConditionType.ConstructionOpen:
                    var oretA = BuildingCondition.Open(id, value);
                    oretA.tags = tags;
                    return oretA;
                case CMSConditionType.QuestComplete:
                    var oretC = StaticQuestCondition.Complete(id);
                    oretC.tags = tags;
                    return oretC;
                case CMSConditionType.TerritoryOpen:
                    var oretD = CityCondition.TerritoryOpen(id);
                    oretD.tags = tags;
                    return oretD;

                case CMSConditionType.PlayerLevel:
                    // PlayerLevel is accepted only with objectid 0, which is what ToXml writes;
                    // any other id breaks out to the null return. Example: entity=12 objectid=0
                    // value=5 gives a level-5 condition, while objectid=3 is rejected as
                    // unsupported.
                    if (id == 0)
                    {
                        var oretE = PlayerCondition.Level(value);
                        oretE.tags = tags;
                        return oretE;
                    }
                    break;
                // PlayerHasCity takes the city from objectid, not from value.
                case CMSConditionType.PlayerHasCity:
                    var oretF = PlayerCondition.City(id);
                    oretF.tags = tags;
                    return oretF;


                case CMSConditionType.ProfLevel:
                    var oretG = StaffCondition.ProfLevel(id, value);
                    oretG.tags = tags;
                    return oretG;

                case CMSConditionType.PlayerHasItem:
                    var oretH = InventoryCondition.HasItem(GameEntity.Item(id), value);
                    oretH.tags = tags;
                    return oretH;
                case CMSConditionType.StorageLowCapacity:
                    var oretI = InventoryCondition.LowCapacity(GameEntity.Item(id), value);
                    oretI.tags = tags;
                    return oretI;
                case CMSConditionType.PlayerHasSellingItem:
                    var oretJ = InventoryCondition.PlayerHasSellingItem(GameEntity.Item(id), value);
                    oretJ.tags = tags;
                    return oretJ;

                case CMSConditionType.PlayerSession:
                    var oretK = PlayerCondition.Session(value);
                    oretK.tags = tags;
                    return oretK;
                case CMSConditionType.PlayerHasPayments:
                    var oretL = PlayerCondition.HasPayments(value);
                    oretL.tags = tags;
                    return oretL;

                    
            }
            return null;
        }

        /// <summary>
        /// The value is tested against each condition class with as. typeHack stays null unless a
        /// branch names a code, and a null code makes the method return null with no element. An
        /// enum value that none of a branch's cases covers throws ArgumentOutOfRangeException.
        /// </summary>
        public override XElement ToXml(IGameConditionEntity value)
        {
            int typeId = 0;
            int? intVal = null;

            CMSConditionType? typeHack = null;


            // Example: an Exist building condition for entity 42 with count 3 yields a Condition
            // element with objectid="42" entity="8" value="3".
            BuildingCondition bc = value as BuildingCondition;
            if (bc != null)
            {
                typeId = bc.BuildingEntityId;
                intVal = bc.Count;
                switch (bc.ConditionType)
                {
                    case BuildingConditionType.Exist:
                        typeHack = CMSConditionType.ConstructionExist;
                        break;
                    case BuildingConditionType.Open:
                        typeHack = CMSConditionType.ConstructionOpen;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            StaticQuestCondition sq = value as StaticQuestCondition;
            if (sq != null)
            {
                typeId = sq.QuestEntityId;
                switch (sq.ConditionType)
                {
                    // An Active quest condition gets no code, so it is not written and ToXml
                    // returns null.
                    case QuestConditionType.Active:
                        break;
                    case QuestConditionType.Complete:
                        typeHack = CMSConditionType.QuestComplete;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            CityCondition cond = value as CityCondition;
            if (cond != null)
            {
                typeId = cond.Id;
                switch (cond.ConditionType)
                {
                    case CityConditionType.TerritoryOpen:
                        typeHack = CMSConditionType.TerritoryOpen;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            PlayerCondition p = value as PlayerCondition;
            if (p != null)
            {
                // PlayerLevel writes objectid 0, which ToObject requires. PlayerHasCity writes its
                // value into objectid and sets no amount.
                typeId = 0;
                switch (p.ConditionType)
                {
                    case PlayerConditionType.Level:
                        typeHack = CMSConditionType.PlayerLevel;
                        intVal = p.Value;
                        break;
                    case PlayerConditionType.City:
                        typeHack = CMSConditionType.PlayerHasCity;
                        typeId = p.Value;
                        break;
                    // XP, Money and Coins conditions get no code and produce null.
                    case PlayerConditionType.XP:
                        break;
                    case PlayerConditionType.Money:
                        break;
                    case PlayerConditionType.Coins:
                        break;
                    case PlayerConditionType.Session:
                        typeHack = CMSConditionType.PlayerSession;
                        intVal = p.Value;
                        break;
                    case PlayerConditionType.HasPayments:
                        typeHack = CMSConditionType.PlayerHasPayments;
                        intVal = p.Value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            StaffCondition sc = value as StaffCondition;
            // Staff conditions of any other type get no code here.
            if (sc != null && sc.ConditionType == StaffConditionType.ProfLevel)
            {
                typeHack = CMSConditionType.ProfLevel;
                typeId = sc.Id;
                intVal = sc.Count;
            }

            // Inventory conditions write the item id, the count and the matching code.
            InventoryCondition ic = value as InventoryCondition;
            if (ic != null)
            {
                switch (ic.ConditionType)
                {
                    // Only ic.Entity.ID goes into objectid; the entity's type is not written, and
                    // reading rebuilds the item with GameEntity.Item.
                    case InventoryConditionType.HasItem:
                        typeHack = CMSConditionType.PlayerHasItem;
                        typeId = ic.Entity.ID;
                        intVal = ic.Count;
                        break;
                    case InventoryConditionType.LowCapacity:
                        typeHack = CMSConditionType.StorageLowCapacity;
                        typeId = ic.Entity.ID;
                        intVal = ic.Count;
                        break;
                    case InventoryConditionType.HasSellingItem:
                        typeHack = CMSConditionType.PlayerHasSellingItem;
                        typeId = ic.Entity.ID;
                        intVal = ic.Count;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (typeHack == null) return null;
            var xret = new XElement(XName,
                new XAttribute(xEntityId, typeId),
                new XAttribute(xEntity, (int) typeHack.Value));
            // value is written only when a branch set an amount, so quest, city and PlayerHasCity
            // elements carry none. On reading, its absence becomes 0.
            if (intVal != null)
                xret.Add(new XAttribute(xValue, intVal.Value));
            // Tags are written space-separated, as they are read.
            var tags = value.Tags as ObjectWithTags;
            // Tags are written only when Tags is an ObjectWithTags holding at least one tag.
            if (tags != null && tags.Count > 0)
                xret.Add(new XAttribute("tags", tags.ToCSV(' ')));
            return xret;

        }

        /// <summary>
        /// Numeric codes stored in the entity attribute. The reading switch and the writing
        /// branches must agree on them, and a code with no member here is unsupported.
        /// </summary>
        private enum CMSConditionType : byte
        {
            ConstructionExist = 8,
            ConstructionOpen = 9,

            QuestComplete = 10,

            TerritoryOpen = 11,

            PlayerLevel = 12,
            PlayerHasCity = 13,

            ProfLevel = 14,


            PlayerHasItem = 15,
            StorageLowCapacity = 16,
            PlayerHasSellingItem = 17,


            PlayerSession = 18,
           PlayerHasPayments = 19,
        }
    }
}
