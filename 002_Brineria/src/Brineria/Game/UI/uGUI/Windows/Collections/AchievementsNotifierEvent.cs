/*
 * Declares the OPEN_ACHIEVEMENT event, which carries an AchievementEntity and is emitted when the
 * player claims from the achievement widget.
 */
using Brineria.MVCS;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public struct AchievementsNotifierEvent
    {
        private static readonly IEventScope route = EventScopeFactory.OfType(typeof(AchievementsNotifierEvent));
        public static readonly EventTemplate<AchievementEntity> OPEN_ACHIEVEMENT = (EventTemplate<AchievementEntity>)route.Require("/open-achievement");
    }
}
