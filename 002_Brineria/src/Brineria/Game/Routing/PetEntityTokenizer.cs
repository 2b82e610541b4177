/*
 * Fills route tokens from pet data. A pet entity contributes its name, rarity and nature as
 * strings. A player's pet first has its entity tokenized through the context and then adds its
 * proficiency level and offset XP.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class PetEntityTokenizer: Tokenizer<PetEntity>
    {
        public PetEntityTokenizer()
        {
        }

        public override void Tokenize(ITokenizationContext context, PetEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.NAME] = value.Name;
            tokens[GameTokens.PET_RARITY] = value.rarity.ToString();
            tokens[GameTokens.PET_NATURE] = value.nature.ToString();
        }
    }

    public class PlayerPetTokenizer : Tokenizer<PlayerPet>
    {
        public PlayerPetTokenizer()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerPet value, IRouteValues tokens)
        {
            context.Tokenize(value.PetEntity, tokens);
            tokens[GameTokens.PET_LEVEL] = value.Proficiency.Level;
            tokens[GameTokens.PET_XP] = value.Proficiency.OffsetXP;
        }
    }
}
