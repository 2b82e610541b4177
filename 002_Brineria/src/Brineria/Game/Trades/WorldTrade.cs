/*
 * A single generated trader: who they are, the list of offers they hold, and the player they are
 * shown to. It also declares the event template raised when a world trade is started.
 */
using Brineria.MVCS;
using BRARIMEX.Collections;
using Brineria.Game.Jobs;
using UnityEngine;

namespace Brineria.Game.Trades
{
    public class WorldTrade
    {
        /// <summary>
        /// Routes for this type live under the world-buy path. GIVEN resolves its "/start" entry
        /// once, when the class is first used.
        /// </summary>
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(WorldTrade), "game/player/trade/world-buy");
        
        public static readonly EventTemplate<WorldTrade> GIVEN = (EventTemplate<WorldTrade>)routes.Require("/start");

        public PlayerInfo playerInfo;
        /// <summary>
        /// Created together with the object, so Trades is never null, even before any offer is
        /// added.
        /// </summary>
        public DynamicArray<PlayerTrade> Trades = new DynamicArray<PlayerTrade>();

        public Player Player { get; protected set; }
        
        public override string ToString()
        {
            var sb = StringBuilderPool.Lazy.Get();
            
            sb.Append("World$: ");
            sb.Append(playerInfo);
            sb.AppendLine();
            
            sb.AppendLine("Trades:");
            for (int i = 0; i < Trades.size; i++)
            {
                var trade = Trades.array[i];
                sb.AppendLine(trade.ToString());
            }
            
            return StringBuilderPool.Lazy.GetTextBeforeReturn(sb);
        }

        /// <summary>
        /// Pushes the player into every current offer. Offers added later do not get it until
        /// SetPlayer is called again.
        /// </summary>
        public void SetPlayer(Player value)
        {
            Player = value;
            
            for (int i = 0; i < Trades.size; i++)
            {
                var trade = Trades.array[i];
                trade.Player = value;
            }
        }
    }
}
