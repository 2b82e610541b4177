/*
 * Carries the hintable whose hint should be shown or hidden.
 */
using Brineria.Game.UI.uGUI.Windows.Craft;

namespace Brineria.Game.UI.uGUI.Controllers
{
	public struct HintEvent
	{
		public IHintable target;
	}
}
