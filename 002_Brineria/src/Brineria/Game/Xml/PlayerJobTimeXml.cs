/*
 * Stores a job spawn timer as a JobTime element with the next spawn time in whole seconds, the job
 * entity id and the time generator index. Missing values read back as 0 seconds, id 0 and index
 * -1.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PlayerJobTimeXml : Brineria.Xml.XConverter<Brineria.Game.Jobs.PlayerJobTime>
    {
        public PlayerJobTimeXml() : this("JobTime") { }
        public XName xJobEntityID = "job";
        public XName xNext = "next";
        public XName xGenerator = "generator";

        public PlayerJobTimeXml(string name) : base(name) { }

        protected static PlayerJobTimeXml defaultConverter;
        public static PlayerJobTimeXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new PlayerJobTimeXml()); }
        }

        public override Brineria.Game.Jobs.PlayerJobTime ToObject(XElement xml)
        {
            var retVal = new Brineria.Game.Jobs.PlayerJobTime();
            retVal.spawnNext = GameTime.FromSeconds((int?)xml.Attribute(xNext) ?? 0);
            // -1 is used whenever AsInt returns null for the generator attribute.
            retVal.TimeGeneratorIndex = xml.Attribute(xGenerator).AsInt() ?? -1;
            retVal.JobEntityID = xml.Attribute(xJobEntityID).AsInt() ?? 0;
            return retVal;
        }
        public override XElement ToXml(Brineria.Game.Jobs.PlayerJobTime value)
        {
            var xml = new XElement(XName,
                    new XAttribute(xNext, (int)value.spawnNext.TotalSeconds),
                    new XAttribute(xJobEntityID, value.JobEntity != null ? value.JobEntity.ID : value.JobEntityID),
                    new XAttribute(xGenerator, value.TimeGeneratorIndex));
            return xml;
        }
    }
}
