/*
 * A fixed group of AchievementProgressView pips, each bound to a bool that marks one level as
 * reached.
 */
using BRARIMEX;
using Brineria.UI;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.Achievements.Elements
{
	public class AchievementProgressDataGroup : ConstDataGroup<AchievementProgressView, bool>
	{
	}
}
