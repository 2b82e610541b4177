/*
 * Reads meta entities from the document's root into a list with the shared meta converter, offers
 * no saving, and drops the list when disposed.
 */
using System.Collections.Generic;

using Brineria.Xml;


namespace Brineria.Game.Xml
{
    public class MetasXFile : XFile
    {
        public List<MetaEntity> metas;

        public MetasXFile() : base ()
        {
        }

        public override bool Load()
        {
            if(metas != null) metas.Clear();
            else metas = new List<MetaEntity>();

            var converter = MetaEntityXml.Default;
            converter.ToObjects(document.Root, metas);

            return true;
        }

        public override bool Save()
        {
            return false;
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);

            if (disposing) {
                // After disposal metas is null, so a later Load would create a new list.
                metas = null;
            }
        }
    }
}
