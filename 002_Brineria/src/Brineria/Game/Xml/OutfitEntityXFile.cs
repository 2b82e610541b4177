/*
 * Reads outfit entities from the document's root into a list; each Load constructs a new outfit
 * converter rather than using a shared one, and Save returns false without writing.
 */
using System.Collections.Generic;
using Brineria.Xml;
using Brineria.Game.AI;

namespace Brineria.Game.Xml
{
    public class OutfitEntityXFile : XFile
    {
        public OutfitEntityXFile()
        {
        }

        public List<OutfitEntity> outfitEntitities;

        public override bool Load()
        {
            if(outfitEntitities != null)
                outfitEntitities.Clear();
            else
                outfitEntitities = new List<OutfitEntity>();

            var converter = new OutfitEntityXml();
            converter.ToObjects(document.Root, outfitEntitities);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
