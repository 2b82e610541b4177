using Brineria.Analytics;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game.Analytics
{
    public class AnalyticsEvents
    {
        /// <summary>
        /// Triggered in analytics at the player's status update
        /// </summary>
        public static readonly EventTemplate<Player> PLAYER_STATUS_UPDATE_INVOKE = (EventTemplate<Player>)new EventID("analytics/player/update/invoke");
    }
}
