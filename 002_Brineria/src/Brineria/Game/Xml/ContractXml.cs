/*
 * Reads a contract element, named d_delivery by default, into a ContractEntity. The id comes from
 * the mid attribute and the missions come from child elements parsed by the shared MissionXml
 * converter.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using Brineria.Xml;
using Brineria.Game;

namespace Brineria.Game.Xml
{
    public class ContractXml : XConverter<Brineria.Game.ContractEntity>
    {
        public const string ID = "mid";
        protected static ContractXml defaultConverter;
        public ContractXml()
            : this("d_delivery")
        {

        }
        public ContractXml(string name)
            : base(name)
        {

        }
        public static ContractXml Default { get { return defaultConverter ?? (defaultConverter = new ContractXml()); } }

        public override ContractEntity ToObject(XElement xml)
        {
            ContractEntity entity = new ContractEntity();
            // A missing mid attribute gives -1. A null mission list is replaced with an empty one,
            // so Missions is never null after this method.
            entity.ID = (int?)xml.Attribute(ID) ?? -1;
            entity.Missions = MissionXml.Default.ToObjectList<MissionEntity>(xml) ?? new List<MissionEntity>(0);
            return entity;
        }


    }
}
