/*
 * Fills a list of pet entities from the document's root with the shared pet converter, clearing
 * any earlier list first; Save returns false.
 */
using System.Collections.Generic;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PetEntityXFile : XFile
    {
        public PetEntityXFile() : base ()
        {
        }

        public List<PetEntity> pets;

        public override bool Load()
        {
            if(pets != null)
                pets.Clear();
            else
                pets = new List<PetEntity>();

            var converter = PetEntityXml.Default;
            converter.ToObjects(document.Root, pets);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
