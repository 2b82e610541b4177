/*
 * Writes the collection type, which is "pet" or null, and adds collection_pet_name only when
 * GetPet hands back a pet entity.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class CollectionTokenizer : Tokenizer<ItemCollectionEntity>
    {
        public override void Tokenize(ITokenizationContext context, ItemCollectionEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.COLLECTION_TYPE] = GameTokens.GetCollectionType(value);

            GameEntity pet;
            if (value.GetPet(out pet))
                tokens[GameTokens.COLLECTION_PET_NAME] = pet.GetName();
        }
    }
}
