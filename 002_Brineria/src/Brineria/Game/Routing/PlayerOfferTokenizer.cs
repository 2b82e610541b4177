/*
 * Marks an offer as expiring exactly when it has a cooldown timer and writes its time left, or -1
 * when there is no timer. It then lets the context tokenize the offer entity, whose keys are added
 * afterwards.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerOfferTokenizer : Tokenizer<PlayerOffer>
    {
        public PlayerOfferTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerOffer value, IRouteValues tokens)
        {
            PlayerGameContract timer = value.CooldownTimer;
            tokens[GameTokens.EXPIRING] = new PackValue(!(timer == null));
            tokens[GameTokens.TIME_LEFT] = new PackValue(timer != null ? timer.TimeLeft : -1);
            context.Tokenize(value.Entity, tokens);
        }
    }
}
