/*
 * Converts jobs between XML and a list of job entities, reading from the root of Document and, on
 * save, replacing Document with a new one rooted at Jobs; LoadAll and SaveAll run a short-lived
 * instance for a string-to-list or list-to-document round trip.
 */
using Brineria.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using Brineria.Game.Jobs;

namespace Brineria.Game.Xml
{
    public class JobEntityXFile : XFile
    {
        public JobEntityXFile()
        {
        }

        public List<JobEntity> jobEntities;

        public override bool Load()
        {
            if(jobEntities != null)
                jobEntities.Clear();
            else
                jobEntities = new List<JobEntity>();

            var converter = JobEntityXml.Default;
            converter.ToObjects(document.Root, jobEntities);

            return true;
        }

        public override bool Save()
        {
            Document = new XDocument(new XElement("Jobs"));
            // The entities are serialized under the new Jobs root element.
            JobEntityXml.Default.SerializeTo(Document.Root, jobEntities);
            return true;
        }

        public static List<JobEntity> LoadAll(string xml)
        {
            using(var xfile = new JobEntityXFile())
            {
                xfile.Document = XDocument.Parse(xml);
                xfile.Load();
                return xfile.jobEntities;
            }
        }

        public static XDocument SaveAll(List<JobEntity> list)
        {
            using(var xfile = new JobEntityXFile())
            {
                xfile.jobEntities = list;
                xfile.Save();
                // Save returns true unconditionally, so the document is returned without checking
                // a status.
                return xfile.Document;
            }
        }
    }
}
