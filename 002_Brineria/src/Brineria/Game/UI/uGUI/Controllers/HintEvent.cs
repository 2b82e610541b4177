using Brineria.Game.UI.uGUI.Windows.Craft;

namespace Brineria.Game.UI.uGUI.Controllers
{
	public class HintEvent
	{
		public IHintable target;
	}
}
