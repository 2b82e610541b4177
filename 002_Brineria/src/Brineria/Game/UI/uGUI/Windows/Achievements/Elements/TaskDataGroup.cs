/*
 * Lists AchievementTaskItem rows bound to AchievementsData, with pointer events set to bubble
 * routing.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Achievements.Elements
{
	public class TaskDataGroup : DataGroup<AchievementTaskItem, AchievementsData>
	{
		protected override void OnInitialize()
		{
			base.OnInitialize();

			EventListener.EventRoute = EventRouting.Bubble;
		}
	}
}
