/*
 * Loads outfit texture entities from the document's root through the shared converter into a list
 * that persists across reloads, being emptied rather than replaced.
 */
using System.Collections.Generic;
using Brineria.Xml;
using Brineria.Game.AI;

namespace Brineria.Game.Xml
{
    public class OutfitTextureEntityXFile : XFile
    {
        public OutfitTextureEntityXFile()
        {
        }

        public List<OutfitTextureEntity> outfitTextureEntities;

        public override bool Load()
        {
            if(outfitTextureEntities != null)
                outfitTextureEntities.Clear();
            else
                outfitTextureEntities = new List<OutfitTextureEntity>();

            var converter = OutfitTextureEntityXml.Default;
            converter.ToObjects(document.Root, outfitTextureEntities);

            return true;
        }

        /// <summary>
        /// Nothing is written; false tells the caller no save took place.
        /// </summary>
        public override bool Save()
        {
            return false;
        }
    }
}
