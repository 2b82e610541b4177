/*
 * Loads offer entities from the document's root into a list; the public converter is set to the
 * shared offer converter in the constructor, so a caller may replace it before Load, and Save
 * returns false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class OfferEntityXFile : XFile
    {
        public OfferEntityXFile() : base ()
        {
            converter = OfferEntityXml.Default;
        }

        public List<OfferEntity> offerEntities;
        public XDocument xml;
        public XConverter<OfferEntity> converter;

        public override bool Load()
        {
            if(offerEntities != null)
                offerEntities.Clear();
            else
                offerEntities = new List<OfferEntity>();

            converter.ToObjects(document.Root, offerEntities);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
