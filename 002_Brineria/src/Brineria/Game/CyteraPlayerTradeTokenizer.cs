/*
 * Fills trade tokens in one of three ways. World trades describe the reward. Village trades and
 * trades on a trader who does not live here add difficulty and time details. All other trades
 * describe only the price.
 */
using Brineria.Game;
using Brineria.Game.Analytics;
using Brineria.Game.Routing;
using Brineria.Game.Trades;
using Brineria.MVCS.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
    public class CyteraPlayerTradeTokenizer : Tokenizer<PlayerTrade>
    {
        public override void Tokenize(ITokenizationContext context, PlayerTrade value, IRouteValues tokens)
        {
            // The second test reads IsVillageTrade || (OnTrader && !LivesHere), because && binds
            // tighter. GetTraderData is called only for trades on a trader.
            if (value.IsWorldTrade)
            {
                tokens[CyteraTokens.ACTION] = GameTokenFormat.NameOnly.FormatReward(value);
                tokens[CyteraTokens.TYPE] = GameTokenFormat.QuantityOnly.FormatReward(value);
            }
            else if (value.IsVillageTrade || value.OnTrader && !value.GetTraderData().Presence.LivesHere)
            {
                tokens[CyteraTokens.TYPE] = GameTokenFormat.NameOnly.Format(value.Price);
                tokens[CyteraTokens.MESSAGE] = $"difficultyV0_{value.difficulty}|{GameTokenFormat.Full.Format(value.Price)}";
                // CONTEXT joins the difficulty name and value.time divided by 60 with "|".
                tokens[CyteraTokens.CONTEXT] = $"{PlayerTradeTokenizer.DifficultyName(value.type)}|{value.time / 60}";
            }
            else
            {
                tokens[CyteraTokens.TYPE] = GameTokenFormat.NameOnly.Format(value.Price);
                tokens[CyteraTokens.MESSAGE] = GameTokenFormat.Full.Format(value.Price);
            }
        }
    }
}
