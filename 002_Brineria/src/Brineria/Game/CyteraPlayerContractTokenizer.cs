/*
 * Writes a contract's price twice: the name-only format into ACTION and the quantity-only format
 * into TYPE.
 */
using UnityEngine;
using Brineria.MVCS.Routing;
using Brineria.Game.Routing;

namespace Brineria.Game
{
    public class CyteraPlayerContractTokenizer : Tokenizer<PlayerContract>
    {
        public override void Tokenize(ITokenizationContext context, PlayerContract value, IRouteValues tokens)
        {
            tokens[CyteraTokens.ACTION] = GameTokenFormat.NameOnly.FormatPrice(value);
            tokens[CyteraTokens.TYPE] = GameTokenFormat.QuantityOnly.FormatPrice(value);
        }
    }
}
