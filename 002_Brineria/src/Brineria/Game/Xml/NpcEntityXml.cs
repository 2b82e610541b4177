/*
 * Reads an NPC definition from XML attributes into a CreatureEntity. The gender, character id and
 * subtype are gathered into a CreatureClassifier whose creature type is always Human.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class NpcEntityXml : XConverter<CreatureEntity>
    {
        protected static NpcEntityXml defaultConverter;

        public XName XCreatureName = "name";
        public XName xId = "id";
        public XName xOutfitEntityID = "outfitID";
        public XName xRandomizable = "randomize";
        public XName xCharacterType  = "characterType";
        public XName xGender = "gender";
        public XName xCharacterID = "characterID";
        public XName XSpawnName  = "spawn_name";
        public XName xTags = "metaObjectID";

        public NpcEntityXml(XName name) : base(name)
        {
        }

        public NpcEntityXml():this("Creature")
        {
        }

        public static NpcEntityXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new NpcEntityXml());
            }
        }

        public override CreatureEntity ToObject(XElement xml)
        {
            var creatureEntity = new CreatureEntity();
            // characterID, id and outfitID are read with non-nullable casts, so the element must
            // have them: a missing one makes the cast throw instead of defaulting. characterType
            // falls back to subtype 0, and randomize falls back to false.
            var classifier = new CreatureClassifier
            {
                gender = this.GetGender((int?)xml.Attribute(xGender)),
                identifierID = (int)xml.Attribute(xCharacterID),
                creatureSubtype = (CreatureSubtype)((int?)xml.Attribute(xCharacterType) ?? 0),
                creatureType = CreatureType.Human
            };
            creatureEntity.creatureClassifier = classifier;
            // name and spawn_name stay null when absent.
            creatureEntity.name = (string)xml.Attribute(XCreatureName);
            creatureEntity.uniqueID = (int) xml.Attribute(xId);
            creatureEntity.outfitEntityID = (int) xml.Attribute(xOutfitEntityID);
            creatureEntity.randomizable = (bool?)xml.Attribute(xRandomizable) ?? false;
            creatureEntity.spawnName = (string)xml.Attribute(XSpawnName);

            return creatureEntity;
        }

        private NpcGender GetGender(int? value)
        {
            // No attribute gives None, 0 gives Female, 1 gives Male, and any other number, such as
            // 2 or -1, gives Random.
            if (!value.HasValue) { return NpcGender.None; }

            switch (value.Value)
            {
                case 0:
                    return NpcGender.Female;
                case 1:
                    return NpcGender.Male;
                default:
                    return NpcGender.Random;
            }
        }
    }
}
