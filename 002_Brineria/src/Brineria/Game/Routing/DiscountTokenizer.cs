/*
 * Writes a discount's ID, its bonus and its type, with the type turned into a fixed label.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class DiscountTokenizer : Tokenizer<DiscountEntity>
    {
        public override void Tokenize(ITokenizationContext context, DiscountEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.DISCOUNT_ID] = value.ID;
            tokens[GameTokens.DISCOUNT_BONUS] = value.bonus;
            tokens[GameTokens.DISCOUNT_TYPE] = GetDiscountType(value);
        }

        /// <summary>
        /// Coins gives "jade" and FactorySlots gives "craftSlot"; any other DiscountType value
        /// gives "unknown" rather than throwing.
        /// </summary>
        private string GetDiscountType(DiscountEntity value)
        {
            switch (value.type)
            {
                case DiscountType.Coins:
                    return "jade";

                case DiscountType.FactorySlots:
                    return "craftSlot";

                default:
                    return "unknown";
            }
        }
    }
}
