/*
 * Reads NPC data from the document's root as creature entities, using the NPC converter, into a
 * list that is cleared and reused on each load; Save returns false.
 */
using System.Collections.Generic;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class NpcEntitiesXFile : XFile
    {
        public NpcEntitiesXFile() : base ()
        {
        }

        public List<CreatureEntity> npcEntities;

        public override bool Load()
        {
            if(npcEntities != null)
                npcEntities.Clear();
            else
                npcEntities = new List<CreatureEntity>();

            var converter = NpcEntityXml.Default;
            converter.ToObjects(document.Root, npcEntities);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
