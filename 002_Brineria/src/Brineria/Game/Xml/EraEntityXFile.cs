/*
 * Loads era entities from the document's root into a list through the shared era converter, and on
 * save builds a fresh document rooted at MC_Eras.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class EraEntityXFile : XFile
    {
        public EraEntityXFile()
        {
        }

        public List<EraEntity> eraEntities;
        public XDocument xml;

        public override bool Load()
        {
            // Emptying an existing list instead of replacing it means callers holding it see the
            // reloaded entries.
            if(eraEntities != null)
                eraEntities.Clear();
            else
                eraEntities = new List<EraEntity>();

            var converter = EraEntityXml.Default;
            converter.ToObjects(document.Root, eraEntities);

            return true;
        }

        public override bool Save()
        {
            // The result goes into the xml field, not into document.
            xml = new XDocument(new XElement("MC_Eras"));
            EraEntityXml.Default.SerializeTo(xml, eraEntities);
            return true;
        }
    }
}
