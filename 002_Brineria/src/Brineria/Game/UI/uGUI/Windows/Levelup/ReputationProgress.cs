/*
 * Filled progress bar with links to the current-level and next-level label groups, which the
 * levelup subclass writes.
 */
using Brineria.Game.UI.Symbols;
using Project.Game.UI.uGUI.Elements;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
	public class ReputationProgress : FilledProgressBar
	{
        public ButtonLinks CurrentLevel => RequireLinks<ButtonLinks>("current-level");
        public ButtonLinks NextLevel => RequireLinks<ButtonLinks>("next-level");
    }
}
