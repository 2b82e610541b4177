/*
 * Declares OPEN_ACHIEVEMENT, carrying an AchievementEntity, in an event scope keyed by this
 * struct's type. AchievementsNotifier emits it when its widget is clicked.
 */
using Brineria.Game;
using Brineria.MVCS;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public struct AchievementsNotifierEvent
	{
		private static readonly IEventScope route = EventScopeFactory.OfType(typeof(AchievementsNotifierEvent), null);
		public static readonly EventTemplate<AchievementEntity> OPEN_ACHIEVEMENT = (EventTemplate<AchievementEntity>)route.Require("/open-achievement");
	}
}
