/*
 * Base tokenizer for the Cytera analytics events, plus the route keys they use. Inject wires the
 * game service and a user-ID service from the context. TokenizeDefaults then adds user ID, player
 * ID, level and tutorial tokens to the defaults, skipping any whose source is missing.
 * CyteraTokens holds the shared key names and action strings used by the derived tokenizers.
 */
using Brineria.Game;
using Brineria.Game.Analytics;
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game
{
    public class CyteraTokenizer : EventTokenizationContext, IInjectable
    {
        protected GameService game;
        protected SwrveService swrve;

        public void Inject(IContext context)
        {
            context.AutoWire(ref game);
            context.AutoWire(ref swrve);
        }

        /// <summary>
        /// Each group is optional. Without the second service the user ID is left out. Without a
        /// game or a player, the player ID, level and tutorial tokens are all left out.
        /// </summary>
        protected override void TokenizeDefaults(IRouteValues tokens)
        {
            base.TokenizeDefaults(tokens);
            if (swrve != null)
            {
                string userId = swrve.UserID;
                tokens[CyteraTokens.SWRVE_ID] = userId;
            }
            if (game != null)
            {
                Player player = game.Player;
                if (player != null)
                {
                    tokens[CyteraTokens.PLAYER_ID] = player.OfflineID;
                    tokens[CyteraTokens.LEVEL] = player.Level;
                    // True once the player is no longer in the primary tutorial.
                    tokens[GameTokens.TUTORIAL] = !player.Tutorial.IsPrimaryTutorial();
                }
            }
        }
    }

    public static class CyteraTokens
    {
        public static readonly RouteKey METHOD = (RouteKey)"method";
        public static readonly RouteKey CONTEXT = (RouteKey)"context";
        public static readonly RouteKey ACTION = (RouteKey)"action";
        public static readonly RouteKey LEVEL = (RouteKey)"level";
        public static readonly RouteKey SUBTYPE = (RouteKey)"subtype";
        public static readonly RouteKey TYPE = (RouteKey)"type";
        public static readonly RouteKey MESSAGE = (RouteKey)"message";
        public static readonly RouteKey AMOUNT = (RouteKey)"amount";
        public static readonly RouteKey PLAYER_ID = (RouteKey)"player_id";
        public static readonly RouteKey SWRVE_ID = (RouteKey)"swrve_id";

        public static readonly RouteKey ITEM = (RouteKey)"item";
        public static readonly RouteKey ITEM_ID = (RouteKey)"item_id";
        public static readonly RouteKey ITEM_COUNT = (RouteKey)"item_count";
        public static readonly RouteKey AMOUNT_PAID = (RouteKey)"amount_paid";
        public static readonly RouteKey CURRENCY = (RouteKey)"currency";
        public static readonly RouteKey BALANCE = (RouteKey)"balance";

        public static readonly RouteKey LOCALE = (RouteKey)"locale";

        public const string BUY = "buy";
        public const string FTUE = "ftue";
        public const string EARN = "earn";
        public const string SPEND = "spend";
        public const string GAME_ACTION = "game_action";
        public const string IN_APP_CURRENCY_ACTION = "in_app_currency_action";
        public static readonly RouteKey PEARL_PACK_SIZE_PARAM = (RouteKey)"size";
        /// <summary>
        /// Static fields initialize in textual order, so this field must stay after
        /// PEARL_PACK_SIZE_PARAM. The doubled braces are literal, so the key is "pearl_pack_{" +
        /// the parameter's string form + "}".
        /// </summary>
        public static readonly RouteKey PEARL_PACK_SIZE = (RouteKey)$"pearl_pack_{{{(string)PEARL_PACK_SIZE_PARAM}}}";
    }
}
