/*
 * Writes a discount's cooldown time left, using -1 when there is no cooldown timer, and the number
 * of times the player has completed it, taken from the statistics fetched with the second argument
 * true. It then hands the discount entity to the context, whose keys are added last.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerDiscountTokenizer : Tokenizer<PlayerDiscount>
    {
        public PlayerDiscountTokenizer()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerDiscount value, IRouteValues tokens)
        {
            PlayerGameContract timer = value.CooldownTimer;
            tokens[GameTokens.TIME_LEFT] = new PackValue(timer != null ? timer.TimeLeft : -1);
            tokens[GameTokens.COUNT] = new PackValue(timer != null ? timer.TimeLeft : -1);
            
            PlayerDiscountStatistics stat = value.Player.Discounts.GetStatistics(value, true);
            tokens[GameTokens.DISCOUNT_APPLIED_COUNT] = new PackValue(stat.completeCount);
           
            context.Tokenize(value.Entity, tokens); 
        }
    }
}
