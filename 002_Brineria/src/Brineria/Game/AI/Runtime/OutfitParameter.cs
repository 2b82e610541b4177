/*
 * Serializable outfit data: the textures and the items to apply together.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game.AI.Runtime
{
    [Serializable]
    public class OutfitParameter
    {
        public List<OutfitTexture> outfitTextures;

        public List<PeopleItemEntity> items;

    }
}
